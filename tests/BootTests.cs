/*
 * Boots the game once and checks what boot leaves behind: the Main scene at build index 1, a
 * single kept SoundController, music playing, and the opening info text.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class BootTests
{
    [Fact]
    public void BootLoadsMainKeepingTheSoundControllerWithMusicAndInfo()
    {
        Game.Start();
        Assert.Equal("Main", SceneManager.GetActiveScene().name);
        Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
        SoundController sound = Assert.Single(Object.FindObjectsOfType<SoundController>());
        Assert.Same(sound, SoundController.theInstance);
        Assert.Contains(sound.theSource, Object.FindObjectsOfType<AudioSource>());
        Assert.True(MusicController.theController.theSource.isPlaying);
        Assert.Equal("music", MusicController.theController.theSource.clip.name);
        Assert.Equal("Lives: 10\nTurrets: 3\nWaves: 1/6", Object.FindObjectsOfType<GameController>()[0].infoDisplay.GetComponent<TextMesh>().text);
    }
}
