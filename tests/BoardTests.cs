/*
 * Drives the board through the Play helpers and checks the starting corruption, hover
 * highlighting, turret placement and its refusals, the achievement tooltip and the quit button.
 * Each test restarts with Game.Start. It then acts by clicks and by scripted Do commands such as
 * "hover x y", "wait s" and "click x y". Finally it reads the cells' property counts and sprite
 * names back.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Tilemaps;
using Xunit;
using static Play;

public class BoardTests
{
    [Fact]
    public void InitialCorruptionMarksTwoSpotsAndThreeRandomGroundCells()
    {
        Game.Start();
        // Exactly five cells carry corruption at start, two of them at fixed spots.
        Vector3Int[] corrupted = Cells().Where(c => Property(c, BackgroundTile.CORRUPTED) > 0).ToArray();
        Assert.Equal(5, corrupted.Length);
        Assert.Contains(new Vector3Int(1, 3, 0), corrupted);
        Assert.Contains(new Vector3Int(9, 5, 0), corrupted);
        // Road is tested first, so a road cell is expected to draw as road whatever its
        // corruption.
        foreach (Vector3Int cell in Cells())
            Assert.Equal(IsRoad(cell) ? "road" : corrupted.Contains(cell) ? "corrupted" : "pure", Sprite(cell));
    }

    [Fact]
    public void HoverHighlightsTheCellAndItsLinesAndClearsOnLeaving()
    {
        Game.Start();
        Vector3Int first = CleanCells()[0];
        Click(first);
        // The hovered cell is chosen among clean cells with at least one line still drawn pure, so
        // the second highlight has somewhere visible to show. The click just before it corrupts
        // some cells.
        Vector3Int cell = CleanCells().First(c => Lines(c).Any(l => Sprite(l) == "pure"));
        Do($"hover {cell.x} {cell.y}");
        Assert.Equal("highlight1", Sprite(cell));
        foreach (Vector3Int line in Lines(cell))
            Assert.Equal(Property(line, BackgroundTile.CORRUPTED) > 0 ? "corrupted" : IsRoad(line) ? "road" : "highlight2", Sprite(line));

        // Moving the hover away must clear the highlights, not leave the old ones behind.
        Do("hover 13 4");
        Assert.DoesNotContain(Cells(), c => Sprite(c).StartsWith("highlight"));

        Vector3Int corrupted = new Vector3Int(1, 3, 0), road = Cells().First(c => IsRoad(c) && Property(c, BackgroundTile.CORRUPTED) == 0);
        // Hovering a corrupted spot and then a clean road cell, where no turret may go, highlights
        // nothing and leaves both sprites as they were.
        Do("hover 1 3", $"hover {road.x} {road.y}");
        Assert.Equal("corrupted", Sprite(corrupted));
        Assert.Equal("road", Sprite(road));
        Assert.DoesNotContain(Cells(), c => Sprite(c).StartsWith("highlight"));

        // With no turrets left, the hovered cell itself drops to highlight2 and its lines get no
        // highlight, so exactly one highlighted cell remains.
        controller.turretsAvailable = 0;
        Do($"hover {cell.x} {cell.y}");
        Assert.Equal("highlight2", Sprite(cell));
        Assert.Single(Cells(), c => Sprite(c).StartsWith("highlight"));
    }

    [Fact]
    public void PlacingCorruptsTheLinesSendsEnergyAndPlacesATurret()
    {
        Game.Start();
        Vector3Int cell = new Vector3Int(6, 7, 0);
        // The blessing at (11, 7) is in the same row as the placed cell, so the placement can be
        // seen to remove it.
        grid.SetPositionProperty(new Vector3Int(11, 7, 0), BackgroundTile.BLESSED, 1);
        // Corruption counts along the lines are read before the click, because each should rise by
        // exactly one.
        int[] before = Lines(cell).Select(c => Property(c, BackgroundTile.CORRUPTED)).ToArray();
        Click(cell);

        Vector3 centre = tilemap.GetCellCenterWorld(cell);
        Assert.Equal(centre, Assert.Single(Object.FindObjectsOfType<TrackEnemy>()).transform.position);
        Assert.Equal(1, Property(cell, BackgroundTile.CORRUPTED));
        Assert.Equal(before.Select(n => n + 1), Lines(cell).Select(c => Property(c, BackgroundTile.CORRUPTED)));
        Assert.Equal(0, Property(new Vector3Int(11, 7, 0), BackgroundTile.BLESSED));
        // Turrets start at 3, so one placement leaves 2.
        Assert.Contains("Turrets: 2", Text(controller.infoDisplay));
        MoveAndDestroy[] energy = Object.FindObjectsOfType<MoveAndDestroy>();
        // One energy object is sent per line cell that was clean before the click, each one
        // heading to the new turret's cell centre.
        Assert.Equal(before.Count(n => n == 0), energy.Length);
        Assert.All(energy, e => Assert.Equal(centre, e.destination));

        // Energy is still in flight after 0.4 s and gone by 0.6 s, which brackets its travel time.
        Do("wait 0.4");
        Assert.NotEmpty(Object.FindObjectsOfType<MoveAndDestroy>());
        Do("wait 0.2");
        Assert.Empty(Object.FindObjectsOfType<MoveAndDestroy>());
    }

    [Fact]
    public void PlacementIsRefusedOnCorruptionRoadAndWithNoTurretsLeft()
    {
        Game.Start();
        int[] before = Cells().Select(c => Property(c, BackgroundTile.CORRUPTED)).ToArray();
        // (1, 3) is a starting corrupted spot and (0, 6) a road cell; the third click is on a
        // clean cell but with no turrets available.
        Click(new Vector3Int(1, 3, 0));
        Click(new Vector3Int(0, 6, 0));
        controller.turretsAvailable = 0;
        Click(CleanCells()[0]);

        Assert.Empty(Object.FindObjectsOfType<TrackEnemy>());
        // The whole corruption map is compared cell by cell to prove that no refused click changed
        // anything.
        Assert.Equal(before, Cells().Select(c => Property(c, BackgroundTile.CORRUPTED)));
        Assert.Equal(0, controller.getTurretsOnScreen());
    }

    [Fact]
    public void AchievementTooltipAppearsAtTheFourthTurretThenFadesAway()
    {
        Game.Start();
        QueenAchievement achievement = Object.FindObjectsOfType<QueenAchievement>()[0];
        // CleanCells()[0] is read again before each click, since every placement corrupts its own
        // cell; the tooltip must stay absent until the fourth turret.
        controller.turretsAvailable = 4;
        for (int i = 0; i < 3; i++)
            Click(CleanCells()[0]);
        Assert.Empty(Object.FindObjectsOfType<FadeOverTime>());
        Click(CleanCells()[0]);
        // The short wait gives the tooltip frames to appear.
        Do("wait 0.1");

        FadeOverTime tooltip = Assert.Single(Object.FindObjectsOfType<FadeOverTime>());
        Assert.Equal(achievement.location, tooltip.transform.position);
        Assert.StartsWith("Achievement unlocked!\n4 ", Text(tooltip.follower));
        // At 3.6 s the tooltip is partway through fading, with its text alpha matching its
        // renderer's; by 5.6 s it has been destroyed.
        Do("wait 3.5");
        Assert.InRange(tooltip.gameObject.GetComponent<Renderer>().material.color.a, 0.01f, 0.99f);
        Assert.Equal(tooltip.gameObject.GetComponent<Renderer>().material.color.a, tooltip.follower.GetComponent<TextMesh>().color.a);
        Do("wait 2");
        Assert.Empty(Object.FindObjectsOfType<FadeOverTime>());
    }

    [Fact]
    public void QuitButtonEndsTheGame()
    {
        Game.Start();
        // The quit button is clicked at (13, 0).
        Do("click 13 0");
        Assert.True(Game.quit);
    }
}
