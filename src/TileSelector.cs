using UnityEngine;
using UnityEngine.Tilemaps;
using UnityEngine.EventSystems;

/// <summary>
/// Needs a Tilemap and a GridInformation on the same object. HIGHLIGHT 0 clears a cell, 1 marks the
/// hovered cell as placeable, and 2 marks the overlay lines and the "not ok" cursor.
/// </summary>
public class TileSelector : MonoBehaviour
{//Used to detect mouse position on the tilemap

    //Tilemap being used
    public Tilemap tilemap;
    //Turret Prefab
    public GameObject turret;
    //Energy prefab which goes to the corrupted tile
    public GameObject energy;

    //How to render a tile
    public Tile normalTile;
    public Tile mouseOnTile;

    //Ray from camera
    Ray ray;
    //Position of the mouse on the grid
    Vector3Int mousePosOnGrid;
    //Previous position of the mouse on the grid
    Vector3Int previousMousePosOnGrid;

    GridInformation gridInformation;

    public GameController gameController;
    public bool displayPlacementOverlay = true;
    //Called when the mouse passes over this object
    public void OnMouseOver()
    {
        //Do nothing if the grid position of the mouse hasn't changed
        if (previousMousePosOnGrid != mousePosOnGrid)
        {
            //Check to see if the previous position of the mouse had a tile to use
            if (tilemap.HasTile(previousMousePosOnGrid))
            {
                TileBase previousTileBase = tilemap.GetTile(previousMousePosOnGrid);
                if(previousTileBase is BackgroundTile)
                {
                    BackgroundTile previousTile = (BackgroundTile)previousTileBase;
                    //Check if the tile is a road tile. If it isn't the move on
                    if(!previousTile.isRoadTile)
                    {
                        // The overlay was drawn along the same eight rays, so writing 0 along them
                        // removes it before the new cell is drawn.
                        gridInformation.SetPositionProperty(previousMousePosOnGrid, BackgroundTile.HIGHLIGHT, 0);
                        if(displayPlacementOverlay)
                        {
                            for(int x = -1; x <= 1; x++)
                            {
                                for(int y = -1; y <= 1; y++)
                                {
                                    if(x == 0 && y == 0)
                                        continue;

                                    cascadeProperty(previousMousePosOnGrid, x, y, BackgroundTile.HIGHLIGHT, 0);
                                }
                            }
                        }

                        tilemap.RefreshTile(previousMousePosOnGrid);
                    }
                }

            }
            // Updated only after the old cell is cleared. From here on previous equals current,
            // and OnMouseUp relies on that.
            previousMousePosOnGrid = mousePosOnGrid;        
        }

        //Check to see if the new grid position has a tile to use
        if (tilemap.HasTile(mousePosOnGrid))
        {
            TileBase currTileBase = tilemap.GetTile(mousePosOnGrid);
            if(currTileBase is BackgroundTile)
            {
                BackgroundTile currTile = (BackgroundTile)currTileBase;
                //Check if the tile is a road tile. If it isn't the move on
                if(!currTile.isRoadTile
                    && gridInformation.GetPositionProperty(mousePosOnGrid, BackgroundTile.CORRUPTED, 0) == 0)
                {
                    // The overlay traces the eight lines that placing a unit here would corrupt,
                    // each running to the first missing tile.
                    if(hasTurretsAvailable()) //show an "ok" cursor
                    {
                        gridInformation.SetPositionProperty(mousePosOnGrid, BackgroundTile.HIGHLIGHT, 1);
                        if(displayPlacementOverlay)
                        {
                            for(int x = -1; x <= 1; x++)
                            {
                                for(int y = -1; y <= 1; y++)
                                {
                                    if(x == 0 && y == 0)
                                        continue;

                                    cascadeProperty(mousePosOnGrid, x, y, BackgroundTile.HIGHLIGHT, 2);
                                }
                            }
                        }
                    }
                    else //show a 'not ok' cursor
                    {
                        // When no units are left, only the hovered cell is marked and no overlay
                        // is drawn.
                        gridInformation.SetPositionProperty(mousePosOnGrid, BackgroundTile.HIGHLIGHT, 2);
                    }
                    tilemap.RefreshTile(mousePosOnGrid);
                }
            }
        }
    }

    //When mouse exits, make sure to change previous tile back to normal
    void OnMouseExit()
    {
        // Unlike OnMouseOver, this clears the cell even if it is a road tile.
        if(tilemap.HasTile(previousMousePosOnGrid))
        { 
            gridInformation.SetPositionProperty(previousMousePosOnGrid, BackgroundTile.HIGHLIGHT, 0);
            if(displayPlacementOverlay)
            {
                for(int x = -1; x <= 1; x++)
                {
                    for(int y = -1; y <= 1; y++)
                    {
                        if(x == 0 && y == 0)
                            continue;

                        cascadeProperty(previousMousePosOnGrid, x, y, BackgroundTile.HIGHLIGHT, 0);
                    }
                }
            }
            tilemap.RefreshTile(previousMousePosOnGrid);
        }
    }

    public void OnMouseUp()
    {
        // Uses the previous position because OnMouseOver has already set it to the cell under the
        // cursor.
        if(hasTurretsAvailable())
        {
            if(tilemap.HasTile(previousMousePosOnGrid)) 
            {
                // This direct cast assumes every tile on this map is a BackgroundTile.
                BackgroundTile background = (BackgroundTile)tilemap.GetTile(previousMousePosOnGrid);
                Vector3 worldPos = tilemap.GetCellCenterWorld(previousMousePosOnGrid);

                if(gridInformation.GetPositionProperty(previousMousePosOnGrid, BackgroundTile.CORRUPTED, 0) == 0
                && !background.isRoadTile)
                {
                    Debug.Log("turret creation OK");

                    // Corrupting the placed cell itself makes it fail the CORRUPTED check if it is
                    // clicked again.
                    incrementCorruption(previousMousePosOnGrid);
                    int corrDepth = 0;
                    for(int x = -1; x <= 1; x++) {
                        for(int y = -1; y <= 1; y++) {
                            if(x == 0 && y == 0)
                                continue;
                            corrDepth += cascadeCorrupt(worldPos, previousMousePosOnGrid, x, y);
                        }
                    }

                    if(gameController.tryPlaceTurret()) //decrements turrets available
                    {
                        Vector3 turretPos = tilemap.GetCellCenterWorld(previousMousePosOnGrid);
                        Instantiate(turret,turretPos,Quaternion.identity);
                    }
                }
                else
                {
                    Debug.Log("Turret creation FAIL");
                    Debug.Log("Corruption: " + gridInformation.GetPositionProperty(previousMousePosOnGrid, BackgroundTile.CORRUPTED, 0) + ", !Road tile: " + !background.isRoadTile);
                }
                tilemap.RefreshTile(previousMousePosOnGrid);
            }
        }
    }

    /// <summary>
    /// Walks one direction until it reaches a cell with no tile. Road tiles are not skipped. Each
    /// cell reached gets one more CORRUPTED, even if already corrupted. Returns the number of cells
    /// walked; with three tiles before the edge it returns 3.
    /// </summary>
    int cascadeCorrupt(Vector3 initialPosition, Vector3Int nextPosition, int xChange, int yChange)
    {
        nextPosition = new Vector3Int(nextPosition.x + xChange, nextPosition.y + yChange, nextPosition.z);
        if(tilemap.HasTile(nextPosition))
        {
            // Energy starts only from cells that were clean before this placement and flies back
            // toward the placed cell.
            if(gridInformation.GetPositionProperty(nextPosition, BackgroundTile.CORRUPTED, 0) == 0)
            {
                Vector3 targetLocation = tilemap.GetCellCenterWorld(nextPosition);
                targetLocation.z = -1f; //want them drawn above backgroun but not _too_ high (so Turret icon can pop up)
                GameObject corruptPower = Instantiate(energy,targetLocation, Quaternion.identity);
                corruptPower.GetComponent<MoveAndDestroy>().setDestination(initialPosition);
            }
            // Also clears BLESSED on every cell along the line.
            incrementCorruption(nextPosition);
            tilemap.RefreshTile(nextPosition);
            return cascadeCorrupt(initialPosition, nextPosition, xChange, yChange) + 1; //keep incrementing
        }
        return 0; //no tile to corrupt
    }

    /// <summary>
    /// Same straight walk as cascadeCorrupt, but it overwrites a property. A gap in the map ends
    /// the line.
    /// </summary>
    int cascadeProperty(Vector3Int nextPosition, int xChange, int yChange, string propertyName, int propertyValue)
    {
        nextPosition = new Vector3Int(nextPosition.x + xChange, nextPosition.y + yChange, nextPosition.z);
        if(tilemap.HasTile(nextPosition))
        {
            gridInformation.SetPositionProperty(nextPosition, propertyName, propertyValue);
            tilemap.RefreshTile(nextPosition);
            return cascadeProperty(nextPosition, xChange, yChange, propertyName, propertyValue) + 1; //keep incrementing
        }

        return 0; //no tile to update
    }

    /// <summary>
    /// CORRUPTED counts hits, not a flag: a cell on the lines of two placements holds 2. Any value
    /// above 0 counts as corrupted.
    /// </summary>
    public void incrementCorruption(Vector3Int position)
    {
        gridInformation.SetPositionProperty(position, BackgroundTile.CORRUPTED, gridInformation.GetPositionProperty(position, BackgroundTile.CORRUPTED, 0) + 1);
        // Corruption always wipes BLESSED on the same cell.
        gridInformation.SetPositionProperty(position, BackgroundTile.BLESSED, 0);
    }

    // Start is called before the first frame update
    void Start()
    {
        // get tilemap component
        tilemap = gameObject.GetComponent<Tilemap>();
        if (tilemap == null)
        {
            Debug.Log(gameObject.name + " does not have a Tilemap component");
        }
        mousePosOnGrid = new Vector3Int(0, 0, 0);

        // initialize BackgroundTiles
        gridInformation = gameObject.GetComponent<GridInformation>();
        // Compressing first makes GetTilesBlock return only the painted area.
        tilemap.CompressBounds();
        BoundsInt bounds = tilemap.cellBounds;
        TileBase[] allTiles = tilemap.GetTilesBlock(bounds);

        for (int x = 0; x < bounds.size.x; x++)
        {
            for (int y = 0; y < bounds.size.y; y++)
            {
                // GetTilesBlock fills the array row by row with x fastest. With a width of 10,
                // cell (3, 2) is at index 3 + 2 * 10 = 23.
                TileBase tile = allTiles[x + y * bounds.size.x];
                if (tile != null)
                {
                    if (tile is BackgroundTile)
                    {
                        ((BackgroundTile)tile).init(gridInformation);
                    }
                }
            }
        }

        // Redrawn after init so every tile renders with its grid information attached.
        tilemap.RefreshAllTiles();

        if(gameController == null)
        {
            // Falls back to the GameController on the first object tagged MainCamera; at least one
            // such object must exist.
            GameObject[] cameras = GameObject.FindGameObjectsWithTag("MainCamera");
            gameController = cameras[0].GetComponent<GameController>();
        }
    }

    bool hasTurretsAvailable()
    {
        return gameController.turretsAvailable > 0;
    }

    // Update is called once per frame
    void Update()
    {
        ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        // Taking only the ray origin's x and y assumes an orthographic camera looking along z.
        mousePosOnGrid = tilemap.WorldToCell(new Vector3(ray.origin.x, ray.origin.y, 0));
    }
}
