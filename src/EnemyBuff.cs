/*
 * Blessed-tile trigger zone for enemies. An enemy entering it is healed once per run by half its
 * max health through a negative takeDamage. It then gets bonusArmor as extra resistance until it
 * leaves or the zone is destroyed.
 */
using System.Collections.Generic;
using UnityEngine;

public class EnemyBuff : MonoBehaviour
{
    public float percentageHealthRestoration;
    public float bonusArmor;

    private List<Enemy> currentlyBuffedEnemies;
    // Start is called before the first frame update
    void Start()
    {
        currentlyBuffedEnemies = new List<Enemy>();
    }

	private void OnTriggerEnter2D(Collider2D other)
    {
        Enemy e = other.gameObject.GetComponent<Enemy>();
        if (e != null)
        {
            // blessed is reset only by Enemy.setup, so the heal happens once per spawn, however
            // many blessed tiles the enemy crosses.
            if (!e.blessed)
            {
                e.blessed = true;
                e.takeDamage(e.maxHealth * -0.5f);
            }
            // The bonus is overwritten, not added, so overlapping zones do not stack. Leaving any
            // zone sets it back to 0.
            e.bonusResistance = bonusArmor;
            currentlyBuffedEnemies.Add(e);
        }
    }

    private void OnTriggerExit2D(Collider2D other)
    {
        Enemy e = other.gameObject.GetComponent<Enemy>();
        if (e != null)
        {
            e.bonusResistance = 0;
            currentlyBuffedEnemies.Remove(e);
        }
    }


    void OnDestroy()
    {
        for (int i = 0; i < currentlyBuffedEnemies.Count; i++)
        {
            currentlyBuffedEnemies[i].bonusResistance = 0;
        }
    }
}
