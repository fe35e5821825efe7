// Stand-in for the game engine: the engine's own components and assets. None of them draws or
// plays anything; they hold what a renderer or a speaker would use.
using System;
using System.Linq;

namespace UnityEngine
{
    public struct Material
    {
        public Color color;
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material material = new Material { color = new Color(1, 1, 1, 1) };
    }

    public class TextMesh : Component
    {
        public string text;
        public Color color = new Color(1, 1, 1, 1);
    }

    /// <summary>A named blank placeholder for art.</summary>
    public class Sprite : Object
    {
    }

    public class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, length = (float)lengthSamples / frequency };
    }

    /// <summary>Plays from Play until Stop.</summary>
    public class AudioSource : Component
    {
        public AudioClip clip;
        public float volume = 1;
        public bool isPlaying { get; private set; }

        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }

    /// <summary>Centred on its object's position plus offset.</summary>
    public abstract class Collider2D : Component
    {
        public Vector2 offset;
        internal Vector2 centre => transform.position + (Vector3)offset;
        internal bool Contains(Vector2 point) => DistanceTo(point) == 0;
        /// <summary>How far the point is outside this collider; 0 inside.</summary>
        internal abstract float DistanceTo(Vector2 point);

        internal bool Overlaps(Collider2D other)
        {
            if (this is BoxCollider2D a && other is BoxCollider2D b)
                return MathF.Abs(a.centre.x - b.centre.x) * 2 < a.size.x + b.size.x
                    && MathF.Abs(a.centre.y - b.centre.y) * 2 < a.size.y + b.size.y;
            if (other is CircleCollider2D circle)
                return DistanceTo(circle.centre) < circle.radius;
            return other.Overlaps(this);
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);

        internal override float DistanceTo(Vector2 point)
        {
            float dx = MathF.Max(MathF.Abs(point.x - centre.x) - size.x / 2, 0);
            float dy = MathF.Max(MathF.Abs(point.y - centre.y) - size.y / 2, 0);
            return MathF.Sqrt(dx * dx + dy * dy);
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;

        internal override float DistanceTo(Vector2 point) =>
            MathF.Max(MathF.Sqrt((point.x - centre.x) * (point.x - centre.x) + (point.y - centre.y) * (point.y - centre.y)) - radius, 0);
    }

    /// <summary>Looks along z; screen and world are one to one.</summary>
    public class Camera : Component
    {
        public static Camera main => GameObject.FindGameObjectsWithTag("MainCamera").Select(o => o.GetComponent<Camera>()).FirstOrDefault(c => c != null);

        public Ray ScreenPointToRay(Vector3 position) => new Ray { origin = position };
    }
}
