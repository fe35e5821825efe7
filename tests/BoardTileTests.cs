/*
 * Checks which state BackgroundTile draws when several are set on one cell, re-reading the sprite
 * after each grid property change. The assembly attribute stops the tests from running in
 * parallel, because every test shares static game state such as Engine and the singleton
 * instances.
 */
using UnityEngine;
using UnityEngine.Tilemaps;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class BoardTileTests
{
    [Fact]
    public void CorruptionDrawsOverHighlightOverBlessingOverPure()
    {
        Game.Start();
        Tilemap tilemap = Object.FindObjectsOfType<Tilemap>()[0];
        GridInformation grid = tilemap.gameObject.GetComponent<GridInformation>();
        Vector3Int cell = new Vector3Int(6, 7, 0);
        // The cell is refreshed before each read, so the sprite reflects the property just set.
        string drawn() { tilemap.RefreshTile(cell); return tilemap.GetSprite(cell).name; }

        Assert.Equal("pure", drawn());
        grid.SetPositionProperty(cell, BackgroundTile.BLESSED, 1);
        Assert.Equal("blessed", drawn());
        grid.SetPositionProperty(cell, BackgroundTile.HIGHLIGHT, 1);
        Assert.Equal("highlight1", drawn());
        grid.SetPositionProperty(cell, BackgroundTile.HIGHLIGHT, 2);
        Assert.Equal("highlight2", drawn());
        grid.SetPositionProperty(cell, BackgroundTile.CORRUPTED, 1);
        Assert.Equal("corrupted", drawn());
    }
}
