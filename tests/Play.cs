using System.Linq;
using UnityEngine;
using UnityEngine.Tilemaps;

/// <summary>What the tests read off the scenes that the example builds, and the commands they type.</summary>
static class Play
{
    public static Tilemap tilemap => Object.FindObjectsOfType<Tilemap>()[0];
    public static GridInformation grid => tilemap.gameObject.GetComponent<GridInformation>();
    public static GameController controller => Object.FindObjectsOfType<GameController>()[0];

    public static void Do(params string[] commands)
    {
        foreach (string command in commands)
            Game.Command(command);
    }

    /// <summary>Waits a tenth of a second at a time until the condition holds, at most the given time.</summary>
    public static void WaitUntil(System.Func<bool> condition, float seconds = 60)
    {
        for (float waited = 0; waited < seconds && !condition(); waited += 0.1f)
            Game.Command("wait 0.1");
    }

    public static void Click(Vector3Int cell) => Game.Command($"click {cell.x} {cell.y}");

    public static string Sprite(Vector3Int cell) => tilemap.GetSprite(cell).name;

    public static int Property(Vector3Int cell, string name) => grid.GetPositionProperty(cell, name, 0);

    public static bool IsRoad(Vector3Int cell) => ((BackgroundTile)tilemap.GetTile(cell)).isRoadTile;

    public static Vector3Int[] Cells() =>
        Enumerable.Range(0, Scenes.width).SelectMany(x => Enumerable.Range(0, Scenes.height).Select(y => new Vector3Int(x, y, 0))).ToArray();

    /// <summary>The clean ground cells, top row first.</summary>
    public static Vector3Int[] CleanCells() =>
        Cells().Where(c => !IsRoad(c) && Property(c, BackgroundTile.CORRUPTED) == 0).OrderByDescending(c => c.y).ThenBy(c => c.x).ToArray();

    /// <summary>The cells on the eight lines from a cell to the board's edge.</summary>
    public static Vector3Int[] Lines(Vector3Int from)
    {
        int[] steps = { -1, 0, 1 };
        return steps.SelectMany(dx => steps.Where(dy => dx != 0 || dy != 0).SelectMany(dy =>
            Enumerable.Range(1, Scenes.width).Select(n => new Vector3Int(from.x + dx * n, from.y + dy * n, 0)).TakeWhile(tilemap.HasTile))).ToArray();
    }

    public static string Text(GameObject o) => o.GetComponent<TextMesh>().text;
}
