/*
 * Marks tiles as corrupted through the grid information when the scene awakes. Each listed spot is
 * marked first. Then, if randomCorruptions is positive, a random sample is taken from the
 * background cells in the tilemap's compressed bounds that are neither road tiles nor already
 * corrupted.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Tilemaps;

public class InitialCorruption : MonoBehaviour
{
    public List<Vector3Int> initialSpots;
    public int randomCorruptions;
    public GridInformation gridInformation;
    public Tilemap tilemap;

    void Awake()
    {
        for(int i = 0; i < initialSpots.Count; i++)
        {
            gridInformation.SetPositionProperty(initialSpots[i], BackgroundTile.CORRUPTED, 1);
        }

        if(randomCorruptions > 0)
        {
            List<Vector3Int> allPositions = new List<Vector3Int>();

            // Compressing first shrinks cellBounds to the cells that hold tiles, so the scan
            // covers no empty border.
            tilemap.CompressBounds();
            BoundsInt bounds = tilemap.cellBounds;

            Vector3Int initPos = bounds.position;
            for(int x = 0; x < bounds.size.x; x++)
            {
                for(int y = 0; y < bounds.size.y; y++)
                {
                    Vector3Int target = new Vector3Int(initPos.x + x, initPos.y + y, initPos.z);
                    TileBase tile = tilemap.GetTile(target);
                    // Spots set from initialSpots above already read as corrupted here, so they
                    // cannot be picked again.
                    if(tile is BackgroundTile
                        && gridInformation.GetPositionProperty(target, BackgroundTile.CORRUPTED, 0) == 0)
                    {//must be backgroundtile that's not road, and not corrupted
                        BackgroundTile b = (BackgroundTile)tile;
                        if(!b.isRoadTile)
                        {
                            allPositions.Add(target);
                        }
                    }
                }
            }

            //Fisher-Yates shuffle with positions
            int n = allPositions.Count;
            while(n > 1)
            {
                n--;
                // Random.Range with int arguments excludes its maximum, so k falls in 0..n. With 4
                // positions, n steps 3, 2, 1, and each slot swaps with one at or below it.
                int k = Random.Range(0, n+1);
                var temp = allPositions[k];
                allPositions[k] = allPositions[n];
                allPositions[n] = temp;
            }

            // If fewer cells qualify than randomCorruptions asks for, all of them are corrupted.
            for(int i = 0; i < randomCorruptions && i < allPositions.Count; i++)
            {
                gridInformation.SetPositionProperty(allPositions[i], BackgroundTile.CORRUPTED, 1);
            }
        }
    }
}
