/*
 * Slides its object from where it stood at Start to destination over howLong seconds. It then
 * hands the object to the callback if one is set, or destroys it otherwise.
 */
using UnityEngine;

public class MoveAndDestroy : MonoBehaviour
{
    public Vector3 destination;
    public float howLong;
    float time = 0f;
    Vector3 startLocation = new Vector3(0,0,0);
    destroyCallback callback = null;

    void Start()
    {
        time = 0;
        startLocation = gameObject.transform.position;
    }

    // Update is called once per frame
    void Update()
    {
        time += Time.deltaTime;
        // On the last frame time/howLong passes 1, and Lerp clamps it, so the object ends exactly
        // on destination.
        Vector3 newPos = Vector3.Lerp(startLocation, destination, time / howLong);
        gameObject.transform.position = newPos;
        if (time >= howLong)
        {
            // With a callback set, this branch runs again every later frame until the callback
            // resets or removes the object.
            if(callback != null)
            {
                callback(gameObject);
            }
            else
            {
                Destroy(gameObject);
            }
        }
    }

    public void setDestination(Vector3 d)
    {
        destination = d;
    }

    public void setCallback(destroyCallback dcb)
    {
        callback = dcb;
    }

    /// <summary>
    /// Restarts the timer and takes the current position as the new start point.
    /// </summary>
    public void reset()
    {
        Start();
    }

    public delegate void destroyCallback(GameObject who);
}
