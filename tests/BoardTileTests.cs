using System.Reflection;
using UnityEngine;
using UnityEngine.Tilemaps;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class BoardTileTests
{
    static Sprite sprite(string name) => new Sprite { name = name };

    static void set(object target, string field, object value) =>
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);

    [Fact]
    public void CorruptionDrawsOverHighlightOverBlessingOverPure()
    {
        Engine.RegisterScenes();
        GameObject camera = new GameObject("camera") { tag = "MainCamera" };
        camera.AddComponent<Camera>();
        GameObject inactive = new GameObject("controller");
        inactive.SetActive(false);
        GameObject board = new GameObject("board");
        Tilemap tilemap = board.AddComponent<Tilemap>();
        GridInformation grid = board.AddComponent<GridInformation>();
        BackgroundTile ground = ScriptableObject.CreateInstance<BackgroundTile>();
        foreach (string name in new[] { "pureSprite", "corruptedSprite", "blessedSprite", "highlightSprite1", "highlightSprite2" })
            set(ground, name, sprite(name));
        set(ground, "displayHighlight", true);
        for (int x = 0; x < 3; x++)
            for (int y = 0; y < 2; y++)
                tilemap.SetTile(new Vector3Int(x, y, 0), ground);
        TileSelector selector = board.AddComponent<TileSelector>();
        selector.gameController = inactive.AddComponent<GameController>();
        Engine.RunFrame();

        Vector3Int cell = new Vector3Int(1, 1, 0);
        string drawn() { tilemap.RefreshTile(cell); return tilemap.GetSprite(cell).name; }
        Assert.Equal("pureSprite", drawn());
        grid.SetPositionProperty(cell, BackgroundTile.BLESSED, 1);
        Assert.Equal("blessedSprite", drawn());
        grid.SetPositionProperty(cell, BackgroundTile.HIGHLIGHT, 1);
        Assert.Equal("highlightSprite1", drawn());
        grid.SetPositionProperty(cell, BackgroundTile.HIGHLIGHT, 2);
        Assert.Equal("highlightSprite2", drawn());
        grid.SetPositionProperty(cell, BackgroundTile.CORRUPTED, 1);
        Assert.Equal("corruptedSprite", drawn());
    }
}
