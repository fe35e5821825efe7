/*
 * Publishes itself through a static reference and plays clips on its object's AudioSource,
 * starting genericMusic on Awake.
 */
using UnityEngine;

public class MusicController : MonoBehaviour
{
    public AudioClip genericMusic;

    public AudioSource theSource;

    public static MusicController theController;
    // Start is called before the first frame update
    void Awake()
    {
        theController = this;
        theSource = gameObject.GetComponent<AudioSource>();
        PlayMusic(genericMusic);
    }

    public void PlayMusic(AudioClip music, float volume = 1f)
    {
        // Stopping first means every call restarts playback from the clip's beginning.
        theSource.Stop();

        theSource.clip = music;
        theSource.volume = volume;
        theSource.Play();
    }
}
