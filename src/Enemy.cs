/*
 * Path-following enemy. setWayPoints supplies a route plus a random offset for each waypoint, and
 * setup resets the enemy for a new run with a start delay. Update moves it at constant speed along
 * successive offset waypoints and calls die after the last one. takeDamage scales damage by
 * resistance and resizes a health bar. die notifies callbacks, clears them and deactivates the
 * object so a pool can reuse it.
 */
using System.Collections.Generic;
using UnityEngine;

public class Enemy : MonoBehaviour
{
    public float resistance;
    public int damage;
    public float speed;
    public float maxHealth;
	public enemyType type;
	public bool blessed;
	public float bonusResistance;

	public enum enemyType{
		RUNNER,
		FLYER,
		GIANT,
        SWARM
	}

    public Vector3[] waypoints;
    /// <summary>
    /// Offsets are added index by index in getWaypoint, so this needs at least as many entries as
    /// waypoints.
    /// </summary>
    public Vector3[] mutation;
    public int nextWaypoint;
    public float lastWaypointSwitchTime;
    private float currHealth;
    private bool reachedGoal;

    public GameObject healthBar;
	public GameObject healthBarGreen;
	public float healthBarLength;

	public delegate void enemyKilled(GameObject enemy);
	private List<enemyKilled> callbacks;

    public void setWayPoints(Vector3[] v3, Vector3[] m)
    {
        waypoints = v3;
        mutation = m;
    }

    public Vector3 getWaypoint(int i)
    {
        return waypoints[i] + mutation[i];
    }

    public void setup(float delay)
    {
        nextWaypoint = 1;
        currHealth = maxHealth;
        reachedGoal = false;
        // A future switch time makes elapsed time negative, and Lerp clamps that to 0. So the
        // enemy holds at the first waypoint for delay seconds.
        lastWaypointSwitchTime = Time.time + delay;
		healthBar.SetActive(false);
		blessed = false;
		bonusResistance = 0;
    }

	public enemyType getType()
	{
		return type;
	}

    void Awake()
    {
        callbacks = new List<enemyKilled>();
    }

    void Update()
    {
        Vector3 startPos = getWaypoint(nextWaypoint - 1);
        Vector3 endPos = getWaypoint(nextWaypoint);
        float pathLength = Vector3.Distance(startPos, endPos);
        float totalPathTime = pathLength / speed;
        float elapsedTime = Time.time - lastWaypointSwitchTime;
        // Vector2.Lerp clamps t to the range 0 to 1, so the enemy stops at endPos instead of
        // overshooting. Converting back from Vector2 sets z to 0.
        gameObject.transform.position = Vector2.Lerp(startPos, endPos, elapsedTime / totalPathTime);
        if (gameObject.transform.position.Equals(endPos))
        {
            // Finishing the last segment sets reachedGoal before die, which is how removeEnemy
            // knows to charge the player.
            if (nextWaypoint < waypoints.Length - 1)
            {
                nextWaypoint++;
                // Interpolation on the new segment restarts from now, so any overshoot in this
                // frame is dropped.
                lastWaypointSwitchTime = Time.time;
            }
            else
            {
                reachedGoal = true;
                die();
            }
        }
    }

    /// <summary>
    /// Predicts the position delay seconds ahead, used to aim bullets, looking at most one segment
    /// past the current one. For example, with a 2 s segment, 1.5 s elapsed and a delay of 1 s, 2.5
    /// &gt; 2, so it returns the point 0.5 s into the next segment.
    /// </summary>
    public Vector3 getPosition(float delay)
    {
        Vector3 startPos = getWaypoint(nextWaypoint - 1);
        Vector3 endPos = getWaypoint(nextWaypoint);
        float pathLength = Vector3.Distance(startPos, endPos);
        float totalPathTime = pathLength / speed;
        float elapsedTime = (Time.time + delay) - lastWaypointSwitchTime;
        if (totalPathTime > elapsedTime)
        {
            return Vector2.Lerp(startPos, endPos, elapsedTime / totalPathTime);
        } else if (nextWaypoint == waypoints.Length - 1) {
            // On the last segment there is no next one: the enemy stops at the goal.
            return endPos;
        } else {
            startPos = getWaypoint(nextWaypoint);
            endPos = getWaypoint(nextWaypoint + 1);
            pathLength = Vector3.Distance(startPos, endPos);
            float totalPathTime2 = pathLength / speed;
            elapsedTime = (Time.time + delay) - totalPathTime - lastWaypointSwitchTime;
			return Vector2.Lerp(startPos, endPos, elapsedTime / totalPathTime2);
        }
    }

    public void takeDamage(float amount)
    {
        // Resistance plus bonusResistance is the fraction of damage removed; 0.25 + 0.25 lets half
        // through. A negative amount heals, as EnemyBuff uses, and healing is capped at maxHealth.
        float actualAmount = amount * (1 - (resistance + bonusResistance));
        currHealth -= actualAmount;
		healthBar.SetActive(true);
		if (currHealth > maxHealth)
			currHealth = maxHealth;
        Vector3 scaleAdjust = healthBarGreen.transform.localScale;
        scaleAdjust.x = currHealth / maxHealth;
        healthBarGreen.transform.localScale = scaleAdjust;
        scaleAdjust = healthBarGreen.transform.localPosition;

        // The green bar scales about its centre, so it is shifted left by half the lost length to
        // keep its left edge fixed. For example, a length of 1 at 60% health gives scale 0.6 and
        // offset -0.2.
        scaleAdjust.x = healthBarLength * (1 - (currHealth / maxHealth)) * -0.5f;
        healthBarGreen.transform.localPosition = scaleAdjust;
        if (currHealth <= 0)
        {
            die();
        }
    }

	public float relativeDistanceToGoal()
	{
        // Adds the number of waypoints left to the fraction of the current segment still to
        // travel. For example, with 5 waypoints, nextWaypoint 3 and halfway along, the result is 2
        // + 0.5 = 2.5, and smaller means closer to the goal.
        float relativeDistance = waypoints.Length - (nextWaypoint);
        float distFromLastWaypoint = Vector3.Distance(transform.position, 
                                                      getWaypoint(nextWaypoint));
        float lengthOfFinalSegment = Vector3.Distance(getWaypoint(nextWaypoint - 1), 
                                                      getWaypoint(nextWaypoint));
		return relativeDistance + distFromLastWaypoint/lengthOfFinalSegment;
	}

	public void addCallback(enemyKilled ek)
	{
		callbacks.Add(ek);
	}

	public void removeCallback(enemyKilled ek)
	{
		callbacks.Remove(ek);
	}

    public bool getReachedGoal()
    {
        return reachedGoal;
    }

    public void die()
    {
		// Going in reverse lets a callback remove itself without skipping the others. Clearing
		// afterwards means each spawn must register again.
		for (int i = callbacks.Count - 1; i >= 0; i--)
		{
			callbacks[i](this.gameObject);
		}
		callbacks.Clear();
        gameObject.SetActive(false);
    }
}
