// Stand-in for the game engine: scene loading. The host registers the scenes (Engine.RegisterScenes).
namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex;
        public string name;
    }

    /// <summary>A load takes effect at the start of the next frame.</summary>
    public static class SceneManager
    {
        public static void LoadScene(string sceneName) => Engine.LoadScene(sceneName);
        public static void LoadScene(int sceneBuildIndex) => Engine.LoadScene(sceneBuildIndex);
        public static Scene GetActiveScene() => new Scene { buildIndex = Engine.activeScene, name = Engine.SceneName(Engine.activeScene) };
    }
}

namespace UnityEngine.EventSystems
{
    /// <summary>Stand-in for the game engine: nothing of this namespace is called; it is here so that a `using` of it compiles.</summary>
    internal static class Unused
    {
    }
}
