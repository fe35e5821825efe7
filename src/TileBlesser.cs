/*
 * Spreads a blessed flag over the tilemap, starting from the cells in its own CorruptableEntity
 * area. Each time the game controller's wave number rises, advanceBlessing tries once per point of
 * the entity's health to bless a new cell. Every newly blessed cell gets a spawned prefab, and
 * when that prefab is destroyed, unblessTile drops its cell from blessedTiles.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Tilemaps;

public class TileBlesser : MonoBehaviour
{
    public GridInformation gridInformation;
    public Tilemap tilemap;
    public GameObject blessPrefab;
    public GameController gameController;

    List<Vector3Int> blessedTiles;
    int totalFailures;
    int currWave;

    void Start()
    {
        blessedTiles = new List<Vector3Int>();
        // Starting from the current wave means only later waves cause growth.
        currWave = gameController.currentWave;
        Vector3Int[] initialBlessings = gameObject.GetComponent<CorruptableEntity>().area;

        for(int i = 0; i < initialBlessings.Length; i++)
        {
            gridInformation.SetPositionProperty(initialBlessings[i], BackgroundTile.BLESSED, 1);
            blessedTiles.Add(initialBlessings[i]);
        }
    }

    void Update()
    {
        if(currWave < gameController.currentWave)
        {
            advanceBlessing();
            // Only one wave step is handled per frame; if the wave number jumps by two, the second
            // growth runs on the next frame.
            currWave++;
        }
    }

    public void advanceBlessing()
    {
        int health = gameObject.GetComponent<CorruptableEntity>().health;
        totalFailures = 0;
        for(int i = 0; i < health; i++)
        {
            int randBlessed = Random.Range(0, blessedTiles.Count);
            Vector3Int target = blessedTiles[randBlessed];

            // Direction codes: 0 is -x, 1 is +x, 2 is +y, 3 is -y.
            int randWay = Random.Range(0, 4);
            int xChange = 0;
            int yChange = 0;

            if(randWay == 1)
            {
                xChange = 1;
            }
            else if(randWay == 0){
                xChange = -1;
            }
            else if(randWay == 2){
                yChange = 1;
            }
            else if(randWay == 3)
            {
                yChange = -1;
            }

            bool success = attemptToBless(target, xChange, yChange);

            // A failure repeats the same iteration, but the 15 retries are shared by the whole
            // call. Once the limit is reached, failures simply use up their iteration, and the
            // warning is logged on every remaining iteration, successful or not.
            if(!success && totalFailures < 15)
            {
                totalFailures++;
                i--;
            }
            else if(totalFailures >= 15)
            {//prophylactic to prevent runaway loop
                Debug.LogWarning("Hit total failures. This is loop: " + i);
            }
        }
    }

    /// <summary>
    /// Steps from location in one direction, passing over cells already blessed, and blesses the
    /// first unblessed cell if the tilemap has a tile there. For example, from (2,0) going +x past
    /// blessed (3,0) and (4,0), it blesses (5,0). It returns false when that first unblessed cell
    /// has no tile.
    /// </summary>
    public bool attemptToBless(Vector3Int location, int xChange, int yChange)
    {
        Vector3Int newLocation = new Vector3Int(location.x + xChange, location.y + yChange, location.z);
        if(gridInformation.GetPositionProperty(newLocation, BackgroundTile.BLESSED, 0) == 0)
        {//not blessed already (can't bless twice)
            if(tilemap.HasTile(newLocation))
            {//has a tile to bless
                gridInformation.SetPositionProperty(newLocation, BackgroundTile.BLESSED, 1);
                GameObject blessing = Instantiate(blessPrefab, tilemap.GetCellCenterWorld(newLocation), Quaternion.identity);
                // The area holds this single cell, which unblessTile later reads at index 0.
                blessing.GetComponent<CorruptableEntity>().area = new Vector3Int[1]{newLocation};
                blessing.GetComponent<CorruptableEntity>().addDestroyNotification(unblessTile);
                blessing.GetComponent<CorruptableEntity>().gridInformation = gridInformation;
                blessing.GetComponent<CorruptableEntity>().destroyOnDeath = true;
                blessedTiles.Add(newLocation);
                return true;
            }
            return false;
        }

        return attemptToBless(newLocation, xChange, yChange);
    }

    public void unblessTile(GameObject who)
    {
        // Removes the cell only from the list used as growth sources; the BLESSED grid property is
        // not changed here.
        blessedTiles.Remove(who.GetComponent<CorruptableEntity>().area[0]);
    }


}
