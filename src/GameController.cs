/*
 * Runs a level: spawns enemies onto randomized copies of configured paths, counts those alive and
 * advances waves. sendWave, hooked to the next-wave button, starts a wave only between waves and
 * before game over. Update ends a wave once no enemies remain, giving a turret and moving to the
 * next wave, or shows the victory screen after maxWave. Finished enemies return through
 * removeEnemy, which pools them by type and takes lives for those that reached the goal.
 * Subclasses override generateWaveContents to choose what spawns.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Tilemaps;

public class GameController : MonoBehaviour
{
	/// <summary>
	/// Wrapping each array lets Unity serialize a list of waypoint arrays, which it cannot do with
	/// nested arrays directly.
	/// </summary>
	[System.Serializable]
	public class Vector3ArrayWrapper
	{
		public Vector3[] array;
	}
	public List<Vector3ArrayWrapper> waypoints;

	/// <summary>
	/// Largest random offset, in either direction, applied to each waypoint's x and y.
	/// </summary>
	public float mutation;

	public GameObject runnerPrefab;
	public GameObject flyerPrefab;
	public GameObject giantPrefab;
    public GameObject swarmPrefab;

	/// <summary>
	/// Inactive enemies of each type, filled by removeEnemy and drained oldest first by the spawn
	/// methods.
	/// </summary>
	public List<GameObject> deadRunners;
	public List<GameObject> deadFlyers;
	public List<GameObject> deadGiants;
	public List<GameObject> deadSwarm;

	/// <summary>
	/// Raised by each spawn call and lowered in removeEnemy, so delayed enemies that have not
	/// started moving still count and keep the wave open.
	/// </summary>
	private int totalEnemiesOnScreen;
    public bool ongoingWave;
    public int playerHealth;
	public int turretsAvailable;
	public int currentWave;
	public int maxWave;

	public GameObject infoDisplay;
	public float xLeftBound;
	public float xRightBound;

	public ButtonBehavior nextWaveButton;
	private int totalTurretsOnScreen;

	public GameObject victoryPrefab;
    public GameObject defeatPrefab;
    public Vector3 victoryDefeatLocation;
	public bool gameOver;

	public GameObject entryArrow;
	public GameObject exitArrow;

	public string nextSceneName;

    // Start is called before the first frame update
	void Start()
	{
		totalTurretsOnScreen = 0;
		gameOver = false;
        deadRunners = new List<GameObject>();
        deadFlyers = new List<GameObject>();
        deadGiants = new List<GameObject>();
		deadSwarm = new List<GameObject>();
        updateInfo();
        nextWaveButton.addCallback(sendWave);
        if (xLeftBound == xRightBound)
        {
            // We can determine bounds from tilemap if they don't
            // exist yet. Assumes there's just ONE tilemap in the scene.
            GameObject[] tilemaps = GameObject.FindGameObjectsWithTag("Tilemap");
            Tilemap tilemap = tilemaps[0].GetComponent<Tilemap>();
            // CompressBounds shrinks the bounds to the painted cells, so the flyer spawn range
            // matches the visible map.
            tilemap.CompressBounds();
            Bounds bounds = tilemap.localBounds;
            xLeftBound = bounds.min.x;
            xRightBound = bounds.max.x;
		}
	}

	// Update is called once per frame
	void Update()
	{
        if (ongoingWave && totalEnemiesOnScreen == 0)
        {
            // ongoingWave stays true after the final wave, so gameOver keeps this branch from
            // building a victory screen every frame.
            if (currentWave == maxWave && !gameOver)
            {
				gameOver = true;
				GameObject winScreen = Instantiate(victoryPrefab, victoryDefeatLocation, Quaternion.identity);
				ButtonBehavior continueButton = winScreen.GetComponentInChildren<ButtonBehavior>();
				continueButton.addCallback((who) => {
					SceneManager.LoadScene(nextSceneName);
				});
			}
			else if (currentWave < maxWave)
			{
				// For example, with maxWave 3, finishing wave 2 makes currentWave 3, adds one
				// turret and reopens the button for the next wave.
				ongoingWave = false;
                currentWave++;
                turretsAvailable++;
				updateInfo();
			}
        }
	}

    void sendWave(GameObject caller)
    {
        // The arrows are hidden on any press, even one that starts no wave.
        entryArrow.SetActive(false);
        exitArrow.SetActive(false);
        if (!ongoingWave && !gameOver)
        {
            ongoingWave = true;
            generateWaveContents();
        }
    }

    virtual protected void generateWaveContents()
	{
        Debug.LogWarning("Generate wave contents base method being ran.");
        spawnRunner(0);
		spawnSwarm(0.1f);
		spawnFlyer(0.2f);
		spawnGiant(0.3f);
	}

    private Vector3[] generateMutation(int whichPath)
    {
        // One offset per waypoint, with x and y each drawn from minus mutation to plus mutation
        // and z left at 0.
        Vector3[] temp = new Vector3[waypoints[whichPath].array.Length];
        for (int i = 0; i < waypoints[whichPath].array.Length; i++)
        {
            temp[i] = new Vector3(UnityEngine.Random.Range(mutation * -1, mutation),
                                 UnityEngine.Random.Range(mutation * -1, mutation), 0);
        }
        return temp;
    }

    protected void spawnRunner(float delay)
    {
        totalEnemiesOnScreen++;
        int whichPath = chooseWaypoint();
        Vector3[] mutation = generateMutation(whichPath);
        GameObject enemy;
        // Each spawn method reuses the oldest pooled enemy when there is one. setup resets it, and
        // addCallback registers removeEnemy again because die cleared the old callbacks.
        if (deadRunners.Count > 0)
        {
            enemy = deadRunners[0];
            deadRunners.RemoveAt(0);
            enemy.SetActive(true);
        }
        else
        {
            enemy = Instantiate(runnerPrefab, new Vector3(0, 0, -3), Quaternion.identity);
        }
        enemy.GetComponent<Enemy>().setWayPoints(waypoints[whichPath].array, mutation);
        enemy.GetComponent<Enemy>().setup(delay);
        enemy.GetComponent<Enemy>().addCallback(removeEnemy);
    }

	protected void spawnFlyer(float delay)
    {
        totalEnemiesOnScreen++;
        // Flyers ignore the configured paths. They fly a straight two-point route from a random x
        // at the start height of path 0 to a random x at its end height, inside the map's x
        // bounds.
        Vector3[] mutation = new Vector3[2];
        Vector3[] val = new Vector3[2];
        val[0] = new Vector3(UnityEngine.Random.Range(xLeftBound, xRightBound),
							 waypoints[0].array[0].y, waypoints[0].array[0].z);
        val[1] = new Vector3(UnityEngine.Random.Range(xLeftBound, xRightBound),
							 waypoints[0].array[(waypoints[0].array.Length - 1)].y,
							 waypoints[0].array[(waypoints[0].array.Length - 1)].z);
		for (int i = 0; i < 2; i++)
        {
            mutation[i] = new Vector3(UnityEngine.Random.Range(this.mutation * -1, this.mutation),
                                 UnityEngine.Random.Range(this.mutation * -1, this.mutation), 0);
        }
        GameObject enemy;
        if (deadFlyers.Count > 0)
        {
            enemy = deadFlyers[0];
			deadFlyers.RemoveAt(0);
			enemy.SetActive(true);
        }
        else
        {
            enemy = Instantiate(flyerPrefab, new Vector3(0, 0, -3), Quaternion.identity);
        }
        enemy.GetComponent<Enemy>().setWayPoints(val, mutation);
        enemy.GetComponent<Enemy>().setup(delay);
        enemy.GetComponent<Enemy>().addCallback(removeEnemy);
    }

    protected void spawnGiant(float delay)
    {
        totalEnemiesOnScreen++;
        int whichPath = chooseWaypoint();
        Vector3[] mutation = generateMutation(whichPath);
        GameObject enemy;
        if (deadGiants.Count > 0)
        {
            enemy = deadGiants[0];
            deadGiants.RemoveAt(0);
            enemy.SetActive(true);
        }
        else
        {
            enemy = Instantiate(giantPrefab, new Vector3(0, 0, -3), Quaternion.identity);
        }
        enemy.GetComponent<Enemy>().setWayPoints(waypoints[whichPath].array, mutation);
        enemy.GetComponent<Enemy>().setup(delay);
        enemy.GetComponent<Enemy>().addCallback(removeEnemy);
    }

    protected void spawnSwarm(float delay)
    {
        totalEnemiesOnScreen++;
        int whichPath = chooseWaypoint();
        Vector3[] mutation = generateMutation(whichPath);
        GameObject enemy;
        if (deadSwarm.Count > 0)
        {
            enemy = deadSwarm[0];
            deadSwarm.RemoveAt(0);
            enemy.SetActive(true);
        }
        else
        {
            enemy = Instantiate(swarmPrefab, new Vector3(0, 0, -3), Quaternion.identity);
        }
        enemy.GetComponent<Enemy>().setWayPoints(waypoints[whichPath].array, mutation);
        enemy.GetComponent<Enemy>().setup(delay);
        enemy.GetComponent<Enemy>().addCallback(removeEnemy);
    }

    protected int chooseWaypoint()
    {
        // The integer overload excludes the upper bound, so any path index from 0 to Count minus 1
        // can be chosen.
        return UnityEngine.Random.Range(0, waypoints.Count);
    }

    /// <summary>
    /// Registered as each enemy's death callback. It pools the enemy by type, lowers the live count
    /// and deducts damage for enemies that reached the goal.
    /// </summary>
    public void removeEnemy(GameObject enemy)
    {
        switch (enemy.GetComponent<Enemy>().getType())
        {
			case Enemy.enemyType.RUNNER:
                deadRunners.Add(enemy);
                break;
			case Enemy.enemyType.FLYER:
                deadFlyers.Add(enemy);
                break;
			case Enemy.enemyType.GIANT:
				deadGiants.Add(enemy);
                break;
            case Enemy.enemyType.SWARM:
                deadSwarm.Add(enemy);
                break;
            default:
                Debug.LogWarning("Enemy type did not match a valid type.");
                break;
        }
        totalEnemiesOnScreen--;
        if (enemy.GetComponent<Enemy>().getReachedGoal())
        {
			playerHealth -= enemy.GetComponent<Enemy>().damage;
            updateInfo();
            // The gameOver check allows only one defeat screen. It also stops later waves and the
            // victory branch.
            if (playerHealth <= 0 && !gameOver)
            {
                gameOver = true;
                GameObject loseScreen = Instantiate(defeatPrefab, 
                                                    victoryDefeatLocation, Quaternion.identity);
                ButtonBehavior retryButton = loseScreen.GetComponentInChildren<ButtonBehavior>();
                retryButton.addCallback((who) => {
                    // Retry reloads the active scene by its build index.
                    SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
                });
            }
        }
    }

    public void updateInfo()
    {
        infoDisplay.GetComponent<TextMesh>().text = "Lives: " + playerHealth + "\nTurrets: " 
                                                    + turretsAvailable + "\nWaves: " + currentWave 
                                                    + "/" + maxWave;
    }

    /// <summary>
    /// Spends one available turret when there is one. totalTurretsOnScreen only grows here, and it
    /// drives the tutorial hints.
    /// </summary>
    public bool tryPlaceTurret()
    {
        if (turretsAvailable > 0)
        {
            turretsAvailable--;
			totalTurretsOnScreen++;
            updateInfo();
            return true;
        }
        else
        {
            return false;
        }
    }

	public int getTurretsOnScreen()
	{
        return totalTurretsOnScreen;
	}
}
