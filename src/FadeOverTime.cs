/*
 * Waits delay seconds after Start, then lowers the alpha of its renderer, and of an optional
 * follower TextMesh, by fadeRate per second. It destroys itself once the renderer's alpha reaches
 * 0. A negative delay ends the coroutine at once, so the object never fades.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FadeOverTime : MonoBehaviour
{

	public float delay;
	public float fadeRate;
	public GameObject follower;
	private bool fade;

	// Use this for initialization
	void Start()
    {
        fade = false;
		StartCoroutine(StartFading());
	}

	IEnumerator StartFading()
    {
        if (delay < 0)
            yield break;
		yield return new WaitForSeconds(delay);
		fade = true;
	}

	// Update is called once per frame
	void Update()
    {
		if (fade)
		{
			Color temp = gameObject.GetComponent<Renderer>().material.color;
            temp.a -= fadeRate * Time.deltaTime;
            gameObject.GetComponent<Renderer>().material.color = temp;
            if (follower != null)
            {
                temp = follower.GetComponent<TextMesh>().color;
				temp.a -= fadeRate * Time.deltaTime;
				follower.GetComponent<TextMesh>().color = temp;
            }
            // Only the renderer's alpha decides destruction. For example, fadeRate 0.5 from alpha
            // 1 takes about 2 seconds.
            if (gameObject.GetComponent<Renderer>().material.color.a <= 0)
                Destroy(this.gameObject);
		}
	}
}
