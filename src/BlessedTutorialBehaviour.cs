/*
 * Tutorial sign for the blessed tree. Each frame it picks a hint text from the number of turrets
 * placed and the current wave, and hides or shows itself to match. Hovering dims the sign and its
 * text to mouseOverAlpha, and leaving restores full opacity. Hover and click are also passed to a
 * TileSelector on propogater when one is set, so that object reacts as well.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class BlessedTutorialBehaviour : MonoBehaviour
{

    public GameObject textObject;
    public GameController gameController;
    public GameObject propogater;
    public float mouseOverAlpha;

    private void OnMouseOver()
    {
        // Color is a struct, so the alpha is changed on a copy that is then written back to the
        // material.
        Color holder = gameObject.GetComponent<Renderer>().material.color;
        holder.a = mouseOverAlpha;
        gameObject.GetComponent<Renderer>().material.color = holder;
		if (textObject != null)
        {
            holder = textObject.GetComponent<TextMesh>().color;
            holder.a = mouseOverAlpha;
            textObject.GetComponent<TextMesh>().color = holder;
        }
		if (propogater != null)
			propogater.GetComponent<TileSelector>().OnMouseOver();
    }

    /// <summary>
    /// Exit restores alpha 1 on both sign and text. Exit is not passed on to propogater.
    /// </summary>
    private void OnMouseExit()
    {
        Color holder = gameObject.GetComponent<Renderer>().material.color;
        holder.a = 1;
        gameObject.GetComponent<Renderer>().material.color = holder;
        if (textObject != null)
        {
            holder = textObject.GetComponent<TextMesh>().color;
            holder.a = 1;
            textObject.GetComponent<TextMesh>().color = holder;
        }
    }

	private void OnMouseUp()
    {
        if (propogater != null)
            propogater.GetComponent<TileSelector>().OnMouseUp();
    }

    public void makeInvisible()
    {
        gameObject.GetComponent<Renderer>().enabled = false;
        // The TextMesh stays enabled, so clearing its text is what hides the words. makeVisible
        // only re-enables the sign's renderer, and Update must set the text again.
        textObject.GetComponent<TextMesh>().text = string.Empty;
    }

    public void makeVisible()
    {
        gameObject.GetComponent<Renderer>().enabled = true;
    }

    // Update is called once per frame
    void Update()
    {
        // Zero, one and two placed turrets show three successive hints. More than two during wave
        // 1 hides the sign; for example, placing the third turret in wave 1 makes it disappear.
        if (gameController.getTurretsOnScreen() == 0)
        {
            textObject.GetComponent<TextMesh>().text = "Look at that tree!\nThat's a blessed tree!\n(Hint: It's not good for you)";
        } else if (gameController.getTurretsOnScreen() == 1)
        {
            textObject.GetComponent<TextMesh>().text = "You can damage it by\ntaking energy from tiles\nthat are underneath it.";
        } else if (gameController.getTurretsOnScreen() == 2)
        {
            textObject.GetComponent<TextMesh>().text = "The blessed tree will\nspread blessed tiles\nat the end of the wave,\nequal to it's health.";
        } else if (gameController.getTurretsOnScreen() > 2 && gameController.currentWave == 1)
        {
            makeInvisible();
        }

		// These wave checks run after the turret checks, so in waves 2 and 3 they decide the final
		// text and visibility for the frame. Between waves the wave-specific hint is shown, and
		// during a wave the sign is hidden.
		if (gameController.currentWave == 2)
        {
			if (!gameController.ongoingWave) {
                makeVisible();
				textObject.GetComponent<TextMesh>().text = "If a monster walks over\na blessed tile, it restores\nsome health and becomes\nresistant to damage\nwhile on that tile.";
			} else {
				makeInvisible();
			}
		}

		if (gameController.currentWave == 3)
		{
            if (!gameController.ongoingWave)
            {
                makeVisible();
                textObject.GetComponent<TextMesh>().text = "You can remove the\nblessing from tiles by\nplacing a turret that would\ndraw energy from that tile.";
            } else {
				makeInvisible();
			}
		}
	}
}
