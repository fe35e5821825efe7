/*
 * Checks the two tutorial overlays against the game state: the hint that follows clicks on clean
 * ground cells and the end of a wave, the tree hint beside it, and that hovering an overlay fades
 * it while the hover and click still reach the board cell beneath. Each test starts a fresh game
 * with Game.Start and drives it only through typed commands.
 */
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;
using static Play;

public class TutorialTests
{
    [Fact]
    public void HintsFollowTheTurretsPlacedAndTheWaves()
    {
        Game.Start();
        TutorialBehaviour hint = Object.FindObjectsOfType<TutorialBehaviour>()[0];
        BlessedTutorialBehaviour treeHint = Object.FindObjectsOfType<BlessedTutorialBehaviour>()[0];
        // Texts are matched as prefixes, since the pattern is anchored only at the start; an empty
        // expectation adds "$" so the text must be empty, and then the overlay's renderer must
        // also be disabled.
        void expect(string text, string treeText)
        {
            Assert.Matches("^" + Regex.Escape(text) + (text == "" ? "$" : ""), Text(hint.textObject));
            Assert.Matches("^" + Regex.Escape(treeText) + (treeText == "" ? "$" : ""), Text(treeHint.textObject));
            Assert.Equal(text != "", hint.gameObject.GetComponent<Renderer>().enabled);
            Assert.Equal(treeText != "", treeHint.gameObject.GetComponent<Renderer>().enabled);
        }
        expect("Welcome to ", "Look at that tree!");
        Assert.False(hint.tileSelector.displayPlacementOverlay);
        // CleanCells is evaluated anew at each click, and its first entry is the leftmost clean
        // cell of the highest row that has one.
        Click(CleanCells()[0]);
        expect("Turrets take energy", "You can damage it");
        Assert.True(hint.tileSelector.displayPlacementOverlay);
        Click(CleanCells()[0]);
        expect("You have 1 more turret\navailable. When", "The blessed tree will");
        Do("click 13 6");
        // After the click at 13 6 the wording changes from "1 more turret" to "1 more turrets", so
        // the earlier expectation cannot be reused here.
        expect("You have 1 more turrets\navailable! Go place them!", "The blessed tree will");
        Click(CleanCells()[0]);
        expect("", "");

        // WaitUntil returns silently after 60 seconds, so a wave that never ends shows up as a
        // failed expect below rather than as a timeout.
        WaitUntil(() => !controller.ongoingWave);
        expect("Well done!", "If a monster walks over");
        Do("click 13 6");
        expect("", "");
    }

    [Fact]
    public void OverlaysFadeWhileHoveredAndPassHoverAndClickToTheBoard()
    {
        Game.Start();
        foreach (Vector3Int cell in new[] { new Vector3Int(1, 0, 0), new Vector3Int(10, 4, 0) })
        {
            // The cell at x 1 is paired with the tutorial hint and the other cell with the tree
            // hint.
            GameObject overlay = cell.x == 1 ? Object.FindObjectsOfType<TutorialBehaviour>()[0].gameObject : Object.FindObjectsOfType<BlessedTutorialBehaviour>()[0].gameObject;
            GameObject text = overlay.GetComponentInChildren<TextMesh>().gameObject;
            Do($"hover {cell.x} {cell.y}");
            // Hovering halves the alpha of both the overlay material and its child text, while the
            // board cell beneath still turns to "highlight1".
            Assert.Equal(0.5f, overlay.GetComponent<Renderer>().material.color.a);
            Assert.Equal(0.5f, text.GetComponent<TextMesh>().color.a);
            Assert.Equal("highlight1", Sprite(cell));
            Do("hover 13 4");
            Assert.Equal(1f, overlay.GetComponent<Renderer>().material.color.a);
            Assert.Equal(1f, text.GetComponent<TextMesh>().color.a);
        }
        Click(new Vector3Int(1, 0, 0));
        // The click through the overlay must yield exactly one TrackEnemy, placed at that cell's
        // world centre.
        Assert.Equal(tilemap.GetCellCenterWorld(new Vector3Int(1, 0, 0)), Assert.Single(Object.FindObjectsOfType<TrackEnemy>()).transform.position);
    }
}
