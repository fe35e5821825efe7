/*
 * Drives a tutorial panel from GameController's turret count and wave state: Update rewrites the
 * panel's text and shows or hides it every frame, while hovering fades the panel and passes hover
 * and click on to propogater's TileSelector. The checks in Update run in order with no early exit,
 * so a later block overwrites text or visibility set by an earlier one in the same frame.
 */
using UnityEngine;

public class TutorialBehaviour : MonoBehaviour
{

    public GameObject textObject;
    public GameController gameController;
    public GameObject propogater;
    public TileSelector tileSelector;
    public float mouseOverAlpha;

    /// <summary>
    /// Sets the alpha of this renderer's material and of the text to mouseOverAlpha, then forwards
    /// the hover so the TileSelector on propogater reacts as well.
    /// </summary>
    void OnMouseOver()
    {
        Color color = gameObject.GetComponent<Renderer>().material.color;
        color.a = mouseOverAlpha;
        gameObject.GetComponent<Renderer>().material.color = color;


        if (textObject != null) {
            color = textObject.GetComponent<TextMesh>().color;
            color.a = mouseOverAlpha;
            textObject.GetComponent<TextMesh>().color = color;
        }

        if (propogater != null) {
            propogater.GetComponent<TileSelector>().OnMouseOver();
        }
    }

    /// <summary>
    /// Resets both alphas to 1, fully opaque, whatever they were before the hover.
    /// </summary>
    void OnMouseExit() {
        Color color = gameObject.GetComponent<Renderer>().material.color;
        color.a = 1;
        gameObject.GetComponent<Renderer>().material.color = color;

        if (textObject != null) {
            color = textObject.GetComponent<TextMesh>().color;
            color.a = 1;
            textObject.GetComponent<TextMesh>().color = color;
        }
    }

    void OnMouseUp() {
        if (propogater != null) {
            propogater.GetComponent<TileSelector>().OnMouseUp();
        }
    }

    /// <summary>
    /// Hides the panel by disabling its renderer and clearing the text; makeVisible re-enables only
    /// the renderer, so the text reappears once Update writes it again.
    /// </summary>
    public void makeInvisible() {
        gameObject.GetComponent<Renderer>().enabled = false;
        textObject.GetComponent<TextMesh>().text = string.Empty;
    }

    public void makeVisible() {
        gameObject.GetComponent<Renderer>().enabled = true;
    }

    /// <summary>
    /// The placement overlay stays off until the first turret is placed, when Update turns it on.
    /// </summary>
    private void Start() {
        tileSelector.displayPlacementOverlay = false;
    }

    // Update is called once per frame
    void Update()
    {
        // Initial start  
        if ((gameController.getTurretsOnScreen() == 0)) {
            textObject.GetComponent<TextMesh>().text = "Welcome to Queens!\nClick anywhere to place\n a turret.";
        } else if ((gameController.getTurretsOnScreen() == 1)) {
            tileSelector.displayPlacementOverlay = true;
            textObject.GetComponent<TextMesh>().text = "Turrets take energy from\nall 8 directions to function.\nYou can't place turrets\non depleted tiles.";
        } else if ((gameController.getTurretsOnScreen() == 2)) {
            textObject.GetComponent<TextMesh>().text = "You have 1 more turret\navailable. When you're\nready, press \"Next wave\"";
        } else if ((gameController.getTurretsOnScreen() == 3) && (gameController.currentWave == 1)) {
            makeInvisible();
        }

        // During a running wave with fewer than three turrets, this overrides the first messages
        // with the number still to place: with one turret on screen it says 2 more, and the
        // overlay is switched back on.
        if (gameController.ongoingWave == true && gameController.getTurretsOnScreen() < 3) {
            textObject.GetComponent<TextMesh>().text = "You have " + (3 - gameController.getTurretsOnScreen()) + " more turrets\navailable! Go place them!";
            tileSelector.displayPlacementOverlay = true;
        } else if (gameController.ongoingWave == true) {
            makeInvisible();
        }

        // Runs after the turret checks, so for waves 2 to 6 it overwrites their result: the wave's
        // message shows between waves and the panel hides while the wave runs.
        if (gameController.currentWave == 2) {
            if (gameController.ongoingWave == false) {
                makeVisible();
                textObject.GetComponent<TextMesh>().text = "Well done!\nYou can place another\nturret each time you\nfinsih a wave";
            } else {
                makeInvisible();
            }
        }
        
        // Swarm Tutorial
        if (gameController.currentWave == 3) {
            if (gameController.ongoingWave == false) {
                makeVisible();
                textObject.GetComponent<TextMesh>().text = "Nice!\nThe next wave will contain\nswarms: fast critters with\nlow health.";
            } else {
                makeInvisible();
            }
        }

        // Giant Tutorial
        if (gameController.currentWave == 4) {
            if (gameController.ongoingWave == false) {
                makeVisible();
                textObject.GetComponent<TextMesh>().text = "Great job!\nGiants up next: Slow Titans\nwith high health. If they get\nthrough, you lose 3 lives!";
            } else {
                makeInvisible();
            }
        }

        // Flying Tutorial
        if (gameController.currentWave == 5) {
            if (gameController.ongoingWave == false) {
                makeVisible();
                textObject.GetComponent<TextMesh>().text = "Awesome tactics!\nFlyers are coming up. They\nignore the route and go\nstraight for you.";
            } else {
                makeInvisible();
            }
        }

        // Foreshadow next waves
        if (gameController.currentWave == 6) {
            if (gameController.ongoingWave == false) {
                makeVisible();
                textObject.GetComponent<TextMesh>().text = "Excellent work!\nThis last wave throws all\nmonster types at you.\nBe prepared!";
            } else {
                makeInvisible();
            }
        }

    }
}
