/*
 * Each frame until awarded, compares the game controller's turret count with howManyRequired. On
 * an exact match it spawns a tooltip prefab at location that shows the count.
 */
using UnityEngine;

public class QueenAchievement : MonoBehaviour
{
    public int howManyRequired;
    public GameObject prefab;
    public Vector3 location;

    public GameController gameController;

    bool awardGiven;

    void Start()
    {
        awardGiven = false;
    }

    void Update()
    {
        if(!awardGiven)
        {
            if(gameController.getTurretsOnScreen() == howManyRequired)
            {
                GameObject tooltip = Instantiate(prefab, location, Quaternion.identity);
                TextMesh textMesh = tooltip.GetComponentInChildren<TextMesh>();
                textMesh.text = "Achievement unlocked!\n" + howManyRequired + " Queens";
                
                // The flag makes the tooltip appear only on the first matching frame.
                awardGiven = true;
            }
        }
    }
}
