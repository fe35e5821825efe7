/*
 * Checks the waves: the first wave's runners, their spacing and route, the enemy mix of later
 * waves, level two's single-type waves, and the defeat and victory screens. Each test resets with
 * Game.Start, sometimes sets controller fields such as currentWave or maxWave before the click at
 * 13 6, and reads the enemies found in the scene afterwards.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static Play;

public class WaveTests
{
    /// <summary>
    /// Re-queried on each read, so an array copied into a local stays fixed while later reads see
    /// newly spawned enemies.
    /// </summary>
    static Enemy[] enemies => Object.FindObjectsOfType<Enemy>();

    [Fact]
    public void WaveOneSendsSevenRunnersAlongTheRoadAndEndsWithATurretMore()
    {
        Game.Start();
        Do("click 13 6");
        Assert.False(controller.entryArrow.activeSelf);
        Assert.False(controller.exitArrow.activeSelf);
        Enemy[] runners = enemies;
        Assert.Equal(7, runners.Length);
        Assert.All(runners, r => Assert.IsType<Runner>(r));
        // The comparison is ordered, so the found order must match the offsets 0, 0.2, ..., 1.2
        // taken from the first runner's switch time.
        Assert.Equal(Enumerable.Range(0, 7).Select(i => i * 0.2f), runners.Select(r => r.lastWaypointSwitchTime - runners[0].lastWaypointSwitchTime), new FloatComparer());
        Assert.All(runners, r => Assert.All(r.mutation, m => Assert.True(System.Math.Abs(m.x) <= 0.2f && System.Math.Abs(m.y) <= 0.2f)));
        // Each runner's second mutation entry must differ from every other runner's.
        Assert.Equal(7, runners.Select(r => r.mutation[1]).Distinct().Count());
        Do("click 13 6");
        // A second click at 13 6 during the wave must not add enemies.
        Assert.Equal(7, enemies.Length);

        Do("wait 4");
        Assert.All(runners, r => Assert.True(r.nextWaypoint > 1 && IsRoad(tilemap.WorldToCell(r.transform.position))));
        WaitUntil(() => !controller.ongoingWave);
        Assert.All(runners, r => Assert.True(r.getReachedGoal()));
        // From a fresh game's 10 lives and 3 turrets, seven runners at the goal leave 10 - 7 = 3
        // lives and the finished wave gives 3 + 1 = 4 turrets.
        Assert.Equal("Lives: 3\nTurrets: 4\nWaves: 2/6", Text(controller.infoDisplay));
        Assert.Equal(runners.Select(r => r.gameObject).ToHashSet(), controller.deadRunners.ToHashSet());
    }

    [Fact]
    public void LaterWavesFollowTheTutorialAndReuseDeadEnemies()
    {
        Game.Start();
        Do("click 13 6");
        Enemy[] firstWave = enemies;
        WaitUntil(() => !controller.ongoingWave);
        Do("click 13 6");
        Assert.Equal(9, enemies.Length);
        // The seven first-wave enemies must all reappear among wave two's nine.
        Assert.Subset(enemies.ToHashSet(), firstWave.ToHashSet());

        // Each tuple is a wave number and its expected runner, flyer, giant and swarm counts; wave
        // 3, for example, sends only 24 swarms.
        foreach ((int wave, int runners, int flyers, int giants, int swarms) in new[] { (3, 0, 0, 0, 24), (4, 0, 0, 4, 0), (5, 0, 6, 0, 0), (6, 17, 2, 6, 48) })
        {
            Game.Start();
            controller.currentWave = wave;
            Do("click 13 6");
            Assert.Equal(new[] { runners, flyers, giants, swarms }, new[] { Enemy.enemyType.RUNNER, Enemy.enemyType.FLYER, Enemy.enemyType.GIANT, Enemy.enemyType.SWARM }.Select(t => enemies.Count(e => e.type == t)));
        }
        // Checks the flyers left from the last pass, wave 6: their two waypoints lie at y 6.5 then
        // 1.5.
        Assert.All(enemies.Where(e => e.type == Enemy.enemyType.FLYER), f =>
        {
            Assert.Equal(new[] { 6.5f, 1.5f }, f.waypoints.Select(w => w.y));
            Assert.All(f.waypoints, w => Assert.InRange(w.x, 0, Scenes.width));
        });
    }

    [Fact]
    public void LevelTwoSpawnsOneTypeByTheWeights()
    {
        Game.Start();
        SceneManager.LoadScene("Level2");
        // LoadScene completes on a later frame, so the short wait lets Level2 load before the
        // click.
        Do("wait 0.1", "click 13 6");
        GeneralLevelController level = Assert.IsType<GeneralLevelController>(controller);
        Enemy.enemyType type = enemies[0].type;
        // Indexed by the enum's integer value, so the array order must follow enemyType's
        // numbering.
        GeneralLevelController.TypeInfo info = new[] { level.runnerSpawn, level.flyerSpawn, level.giantSpawn, level.swarmSpawn }[(int)type];
        Assert.All(enemies, e => Assert.Equal(type, e.type));
        Assert.Equal(info.guaranteedSpawn + info.waveMultiplier, enemies.Length);
        float spawnTime = enemies[0].lastWaypointSwitchTime - info.startDelay;
        // Enemy i spawns startDelay + i * delayMultiplier after a base time taken from the first
        // enemy; with 1 and 0.5 that gives 1, 1.5, 2.
        Assert.Equal(Enumerable.Range(0, enemies.Length).Select(i => info.startDelay + i * info.delayMultiplier),
            enemies.Select(e => e.lastWaypointSwitchTime - spawnTime), new FloatComparer());
    }

    [Fact]
    public void DefeatShowsOneScreenStopsWavesAndRetryStartsAfresh()
    {
        Game.Start();
        SoundController sound = SoundController.theInstance;
        Do("click 13 6");
        WaitUntil(() => !controller.ongoingWave);
        Do("click 13 6");
        WaitUntil(() => controller.gameOver);
        Do("wait 5");
        TextMesh defeat = Assert.Single(Object.FindObjectsOfType<TextMesh>(), t => t.text == "Defeat");
        Assert.Equal(controller.victoryDefeatLocation, defeat.transform.position);
        WaitUntil(() => !controller.ongoingWave);
        Do("click 13 6");
        // Once the game is over, a further click at 13 6 spawns nothing.
        Assert.Empty(enemies);

        Do("click 6 3", "wait 0.1");
        Assert.Equal("Main", SceneManager.GetActiveScene().name);
        // A retry restores a fresh game's stats and removes the Defeat text, yet the
        // SoundController instance survives as the only one.
        Assert.Equal("Lives: 10\nTurrets: 3\nWaves: 1/6", Text(controller.infoDisplay));
        Assert.DoesNotContain(Object.FindObjectsOfType<TextMesh>(), t => t.text == "Defeat");
        Assert.Same(sound, Assert.Single(Object.FindObjectsOfType<SoundController>()));
    }

    [Fact]
    public void VictoryAfterTheLastWaveContinuesToTheNextScene()
    {
        Game.Start();
        foreach (string next in new[] { "Level2", "Main" })
        {
            // maxWave is set on each pass because controller is found anew in every loaded scene.
            controller.maxWave = 1;
            Do("click 13 6");
            WaitUntil(() => controller.gameOver);
            Do("wait 1");
            Assert.Single(Object.FindObjectsOfType<TextMesh>(), t => t.text == "Victory!");
            Assert.Equal(1, controller.currentWave);
            Assert.Equal(3, controller.turretsAvailable);
            Do("click 6 3", "wait 0.1");
            Assert.Equal(next, SceneManager.GetActiveScene().name);
        }
    }
}

class FloatComparer : System.Collections.Generic.IEqualityComparer<float>
{
    public bool Equals(float a, float b) => System.Math.Abs(a - b) < 0.001f;
    /// <summary>
    /// A constant hash keeps values within the 0.001 tolerance from hashing apart.
    /// </summary>
    public int GetHashCode(float f) => 0;
}
