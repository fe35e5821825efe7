/*
 * Survives scene loads, loads the Main scene, and plays one of two random firing clips. Each fire
 * request is counted in totalFirers. A new clip starts only once the previous clip's length has
 * run down, and Update replays pending firers.
 */
using UnityEngine;

public class SoundController : MonoBehaviour
{
    public AudioClip fire1;
    public AudioClip fire2;
    public float firingCooldown;
    public int totalFirers;

    public AudioSource theSource;

    public static SoundController theInstance;
    void Awake()
    {
        DontDestroyOnLoad(gameObject);
        // The source may live on another object, so that object is kept alive too.
        DontDestroyOnLoad(theSource.gameObject);
        theInstance = this;
        UnityEngine.SceneManagement.SceneManager.LoadScene("Main");
    }

    public void playFireSound()
    {
        totalFirers++;
        if(firingCooldown <= 0f)
        {
            if(Random.Range(0, 2) == 0)
            {
                theSource.clip = fire1;
                theSource.Play();
                firingCooldown = fire1.length;
            }
            else
            {
                theSource.clip = fire2;
                theSource.Play();
                firingCooldown = fire2.length;
            }
        }
    }

    public void reduceFirers()
    {
        totalFirers--;
        // When no firers remain, the sound is cut and the cooldown cleared, so the next request
        // plays at once.
        if(totalFirers <= 0)
        {
            theSource.Stop();
            firingCooldown = 0f;
        }
    }

    // Update is called once per frame
    void Update()
    {
        firingCooldown -= Time.deltaTime;
        if(totalFirers > 0 && firingCooldown <= 0f)
        {
            // Taken off here because playFireSound adds it back, which leaves the count unchanged.
            totalFirers--;
            playFireSound();
        }
    }
}
