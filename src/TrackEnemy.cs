using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the enemies inside this object's trigger and which one is nearest its goal, by the enemy's
/// own relativeDistanceToGoal.
/// </summary>
public class TrackEnemy : MonoBehaviour
{
    int closestEnemyIndex = 0;
    
    List<GameObject> enemiesInRange;

    void Awake()
    {
        enemiesInRange = new List<GameObject>();
    }

    /// <summary>
    /// Registered on each enemy entering range, so a destroyed enemy leaves the list before the
    /// index is read again.
    /// </summary>
    void OnEnemyDestroy(GameObject e) {
       enemiesInRange.Remove(e);

       recheckClosestEnemy();
    }

    private void OnTriggerEnter2D(Collider2D other) {
        if (other.gameObject.tag.Equals("Enemy")) {

            // Add this enemy to the range of enemies
            enemiesInRange.Add(other.gameObject);

            // Add this enemy to the callback function's
            other.gameObject.GetComponent<Enemy>().addCallback(OnEnemyDestroy);

        }
    }

    /// <summary>
    /// The callback is removed on exit too, so an enemy that dies after leaving range does not call
    /// back into this turret.
    /// </summary>
    private void OnTriggerExit2D(Collider2D other) {
        if (other.gameObject.tag.Equals("Enemy")) {
            enemiesInRange.Remove(other.gameObject);
            other.gameObject.GetComponent<Enemy>().removeCallback(OnEnemyDestroy);
            recheckClosestEnemy();
        }
    }

    public List<GameObject> getListOfEnemiesInRange() {
        return enemiesInRange;
    }

    /// <summary>
    /// Returns null when nothing is in range; the index is only valid after recheckClosestEnemy has
    /// run since the last list change.
    /// </summary>
    public GameObject getClosestEnemy() {

        if (enemiesInRange.Count > 0) {
            return enemiesInRange[closestEnemyIndex];
        }

        return null;
    }

    /// <summary>
    /// Lowest relativeDistanceToGoal wins; on a tie the earlier entry in the list is kept because
    /// the comparison is strict.
    /// </summary>
    public void recheckClosestEnemy() {
        if (enemiesInRange.Count > 0) {

            // Default to the item at 0
            float dist = enemiesInRange[0].GetComponent<Enemy>().relativeDistanceToGoal();
            closestEnemyIndex = 0;

            // Loop through each item to see if it's closer than the 0-index one
            for (int i = 1; i < enemiesInRange.Count; i++) {
                float enemyDist = enemiesInRange[i].GetComponent<Enemy>().relativeDistanceToGoal();

                if (dist > enemyDist) {
                    dist = enemyDist;
                    closestEnemyIndex = i;
                }
            }
        } else {
            closestEnemyIndex = 0;
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Rechecked every frame because enemies move and their distances to goal change even when
        // the list does not.
        recheckClosestEnemy();
    }
}
