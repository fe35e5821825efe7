/*
 * A tilemap tile whose sprite is chosen per cell from integer properties stored in a
 * GridInformation. A nonzero CORRUPTED value wins, then HIGHLIGHT when displayHighlight is set,
 * then BLESSED, and otherwise the pure sprite is shown. The grid comes from init or the serialized
 * field, and until one is set the base tile data is used.
 */
using UnityEngine;
using UnityEngine.Tilemaps;

public class BackgroundTile : Tile 
{
    public const string CORRUPTED = "CORRUPTED";
    public const string BLESSED = "BLESSED";
    public const string HIGHLIGHT = "HIGHLIGHT";
    public bool isRoadTile;

    [SerializeField]
    private Sprite corruptedSprite;
    [SerializeField]
    private Sprite pureSprite;
    [SerializeField]
    private Sprite blessedSprite;
    [SerializeField]
    private bool displayHighlight;
    [SerializeField]
    private Sprite highlightSprite1;
    [SerializeField]
    private Sprite highlightSprite2;
    [SerializeField]
    private GridInformation gridInformation;

    public void init(GridInformation gi) {
		gridInformation = gi;
	}

    public override void RefreshTile(Vector3Int location, ITilemap tilemap) {
        base.RefreshTile(location, tilemap);
	}
 
    public override void GetTileData(Vector3Int location, ITilemap tilemap, 
                                     ref TileData tileData)
    {
		// Without a grid, the lookups in checkProperty would have nothing to read, so the tile
		// falls back to plain Tile data.
		if (gridInformation == null) {
			base.GetTileData(location, tilemap, ref tileData);
			return;
		}
 
        if (checkProperty(location, CORRUPTED))
        {
			tileData.sprite = corruptedSprite;
        } else if (displayHighlight && checkProperty(location, HIGHLIGHT))
        {
			// A HIGHLIGHT value of exactly 1 picks the first highlight sprite. Any other nonzero
			// value, such as 2 or -1, picks the second.
			if (gridInformation.GetPositionProperty(location, HIGHLIGHT, 0) == 1)
				tileData.sprite = highlightSprite1;
			else
				tileData.sprite = highlightSprite2;
        } else if (checkProperty(location, BLESSED))
        {
			tileData.sprite = blessedSprite;
        } else
        {
			tileData.sprite = pureSprite;
        }
    }

	public bool checkProperty(Vector3Int myPos, string name) {
		// A missing property reads as the default 0, so a cell counts as flagged only when its
		// stored value is nonzero.
		return gridInformation.GetPositionProperty(myPos, name, 0) != 0;
	}
}
