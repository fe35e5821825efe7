using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class BootTests
{
    [Fact]
    public void BootLoadsMainWithMusicAndInfo()
    {
        Game.Start();
        Assert.Equal("Main", SceneManager.GetActiveScene().name);
        Assert.True(MusicController.theController.theSource.isPlaying);
        Assert.Equal("music", MusicController.theController.theSource.clip.name);
        Assert.Equal("Lives: 10\nTurrets: 3\nWaves: 1/6", Object.FindObjectsOfType<GameController>()[0].infoDisplay.GetComponent<TextMesh>().text);
    }
}
