/*
 * Plays waves against turrets placed beside the road and checks aiming, firing, bullets, sound,
 * enemy health and the tree's blessings. The helpers put a turret at (5, 3), send the wave with
 * the click at (13, 6), and can wait until the turret fires. Tests then step Engine.RunFrame
 * directly to check rates per frame, each frame being 1/60 s.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using static Play;

public class CombatTests
{
    /// <summary>
    /// Finds the one component of type T whose object sits in cell (x, y); Single throws if there
    /// are none or several.
    /// </summary>
    static T At<T>(int x, int y) where T : Component =>
        Object.FindObjectsOfType<T>().Single(c => tilemap.WorldToCell(c.transform.position) == new Vector3Int(x, y, 0));

    /// <summary>
    /// A turret counts as firing while either of its two flame objects is shown.
    /// </summary>
    static bool Firing(FireTower fire) => fire.fire1.activeSelf || fire.fire2.activeSelf;

    /// <summary>A turret beside the road, with wave 1 coming.</summary>
    static FireTower TurretBesideTheRoad()
    {
        Game.Start();
        Click(new Vector3Int(5, 3, 0));
        Do("wait 1", "click 13 6");
        return At<FireTower>(5, 3);
    }

    /// <summary>The same, once it fires.</summary>
    static FireTower TurretFiring()
    {
        FireTower fire = TurretBesideTheRoad();
        WaitUntil(() => Firing(fire), 20);
        return fire;
    }

    /// <summary>
    /// Angle in degrees from the turret to the enemy, measured from the +x axis as Atan2 gives it,
    /// so it lies in -180..180.
    /// </summary>
    static float AngleTo(GameObject turret, GameObject enemy)
    {
        Vector3 relative = enemy.transform.position - turret.transform.position;
        return Mathf.Atan2(relative.y, relative.x) * Mathf.Rad2Deg;
    }

    [Fact]
    public void TurretTurnsToTheEnemyNearestItsGoalAndBurnsIt()
    {
        FireTower fire = TurretBesideTheRoad();
        TrackEnemy track = fire.gameObject.GetComponent<TrackEnemy>();
        TurnTower turn = fire.gameObject.GetComponent<TurnTower>();
        WaitUntil(() => track.getListOfEnemiesInRange().Count >= 2, 20);
        List<GameObject> inRange = track.getListOfEnemiesInRange();
        // Every enemy in the tracked list must lie within 2.8 units of the turret.
        Assert.All(inRange, e => Assert.True(Vector3.Distance(e.transform.position, track.transform.position) < 2.8f));
        // The chosen target is the in-range enemy with the least relative distance left to its
        // goal.
        Assert.Equal(inRange.OrderBy(e => e.GetComponent<Enemy>().relativeDistanceToGoal()).First(), track.getClosestEnemy());

        // While turning, each frame moves the angle by at most 3 degrees. Taking the change modulo
        // 360 lets a jump of a whole turn, when the angle is brought back into range, count as no
        // move.
        for (float angle = turn.currAngle; !turn.getIsAimingCorrectly(); angle = turn.currAngle)
        {
            Engine.RunFrame();
            Assert.InRange(System.Math.Abs(turn.currAngle - angle) % 360, 0, 3.001f);
        }
        Assert.True(Firing(fire));
        Enemy target = track.getClosestEnemy().GetComponent<Enemy>();
        float health = target.healthBarGreen.transform.localScale.x;
        Engine.RunFrame();
        // One frame of burning takes 12 per second × 1/60 s from a health of 10, so the bar's
        // scale drops by 0.02.
        Assert.Equal(health - 12f / 60 / 10, target.healthBarGreen.transform.localScale.x, 4);
        bool fire2Shown = false;
        // Over 15 frames exactly one flame is shown at a time, and the second one appears at least
        // once, so the two alternate.
        for (int i = 0; i < 15; i++, Engine.RunFrame())
        {
            Assert.NotEqual(fire.fire1.activeSelf, fire.fire2.activeSelf);
            fire2Shown |= fire.fire2.activeSelf;
        }
        Assert.True(fire2Shown);

        // Once no enemy is left in range, the turret stops firing on the next frame.
        WaitUntil(() => track.getClosestEnemy() == null);
        Engine.RunFrame();
        Assert.False(Firing(fire));
    }

    [Fact]
    public void TurnTowerTakesTheShortWayRound()
    {
        TurnTower turn = TurretFiring().gameObject.GetComponent<TurnTower>();
        GameObject target = turn.gameObject.GetComponent<TrackEnemy>().getClosestEnemy();
        foreach (float offset in new[] { -20f, 20f })
        {
            float angle = AngleTo(turn.gameObject, target);
            // currAngle is set a full turn away from angle + offset. For example, a target at 30
            // with offset 20 gives 50 - 360 = -310. One frame must then land on 47, 3 degrees
            // toward the target the short way, not swing the long way round.
            turn.currAngle = angle + offset - System.Math.Sign(offset) * 360;
            Engine.RunFrame();
            Assert.Equal(angle + offset - System.Math.Sign(offset) * 3, turn.currAngle, 0.01f);
        }
    }

    [Fact]
    public void BulletsLeadTheTargetReturnToThePoolAndWaitTheCooldown()
    {
        FireTower fire = TurretFiring();
        var shots = new List<float>();
        // Exactly one bullet is in flight when the turret has just started firing.
        MoveAndDestroy flying = Object.FindObjectsOfType<MoveAndDestroy>().Single();
        var bullets = new HashSet<GameObject> { flying.gameObject };
        for (int i = 0; i < 120; i++, Engine.RunFrame())
        {
            MoveAndDestroy bullet = Object.FindObjectsOfType<MoveAndDestroy>().SingleOrDefault();
            // A bullet object that differs from last frame's marks a new shot, and its time is
            // recorded.
            if (bullet != null && bullet != flying)
            {
                shots.Add(Time.time);
                bullets.Add(bullet.gameObject);
                GameObject target = fire.gameObject.GetComponent<TrackEnemy>().getClosestEnemy();
                // The bullet's destination is where the target will be after the travel time, less
                // one frame, checked to 2 decimal places; the shot was aimed a frame before it is
                // seen here.
                Assert.Equal(0, Vector3.Distance(target.GetComponent<Enemy>().getPosition(fire.bulletTravelTime - Time.deltaTime), bullet.destination), 2);
            }
            flying = bullet;
        }
        Assert.True(shots.Count >= 2);
        // Gaps between shots never fall below the cooldown, with 0.001 allowed for float rounding.
        Assert.All(shots.Zip(shots.Skip(1), (a, b) => b - a), gap => Assert.True(gap >= fire.initialBulletCooldown - 0.001f));
        // Every shot reuses the same bullet object, which goes inactive after landing and stays in
        // the pool's list.
        GameObject only = Assert.Single(bullets);
        WaitUntil(() => !only.activeSelf);
        Assert.Contains(only, BulletPool.theInstance.genreatedBullets);

        // On the last leg, getPosition for any time ahead, here 100 s, stops at the final waypoint
        // instead of running past it.
        WaitUntil(() => Object.FindObjectsOfType<Enemy>().Any(e => e.nextWaypoint == e.waypoints.Length - 1));
        Enemy last = Object.FindObjectsOfType<Enemy>().First(e => e.nextWaypoint == e.waypoints.Length - 1);
        Assert.Equal(last.getWaypoint(last.nextWaypoint), last.getPosition(100));
    }

    [Fact]
    public void FireSoundPlaysWhileAnyTurretFiresAndStopsWithTheLast()
    {
        Game.Start();
        SoundController sound = SoundController.theInstance;
        Click(new Vector3Int(5, 3, 0));
        Click(new Vector3Int(7, 2, 0));
        Do("wait 1", "click 13 6");
        FireTower[] turrets = Object.FindObjectsOfType<FireTower>();
        var seen = new HashSet<int>();
        // Frames run for up to 20 seconds or until the wave ends. On every frame the sound's count
        // of firers must equal the number of turrets firing, and the sound must play exactly while
        // that count is above zero.
        for (int frame = 0; frame < 60 * 20 && controller.ongoingWave; frame++, Engine.RunFrame())
        {
            int firing = turrets.Count(Firing);
            seen.Add(firing);
            Assert.Equal(firing, sound.totalFirers);
            Assert.Equal(firing > 0, sound.theSource.isPlaying);
            if (firing > 0)
            {
                Assert.Contains(sound.theSource.clip, new[] { sound.fire1, sound.fire2 });
                // firingCooldown may dip just below zero for at most one frame while anything
                // fires.
                Assert.True(sound.firingCooldown > -Time.deltaTime);
            }
        }
        // Over the wave, no turret, one turret and both turrets are each seen firing.
        Assert.Equal(new[] { 0, 1, 2 }, seen.OrderBy(n => n));

        // Retry or Continue loads a scene while turrets fire.
        Do("click 13 6");
        WaitUntil(() => sound.totalFirers > 0, 20);
        // The SoundController outlives the load, so the load must reset its count of firers and
        // stop the sound.
        UnityEngine.SceneManagement.SceneManager.LoadScene("Main");
        Do("wait 1");
        Assert.Equal(0, sound.totalFirers);
        Assert.False(sound.theSource.isPlaying);
    }

    [Fact]
    public void EnemyHealthBarShrinksAndTheEnemyDiesBackIntoItsPool()
    {
        FireTower fire = TurretFiring();
        TrackEnemy track = fire.gameObject.GetComponent<TrackEnemy>();
        Enemy target = track.getClosestEnemy().GetComponent<Enemy>();
        Assert.True(target.healthBar.activeSelf);
        Transform green = target.healthBarGreen.transform;
        Assert.InRange(green.localScale.x, 0.01f, 0.99f);
        // The green bar keeps its left end fixed: with scale s it is shifted by -0.5 × (1 - s), so
        // 0.6 gives -0.2.
        Assert.Equal(-0.5f * (1 - green.localScale.x), green.localPosition.x, 4);

        int lives = controller.playerHealth;
        // An enemy burned down goes inactive without reaching the goal or costing a life, leaves
        // the range list and joins deadRunners.
        WaitUntil(() => !target.gameObject.activeSelf, 5);
        Assert.False(target.getReachedGoal());
        Assert.Equal(lives, controller.playerHealth);
        Assert.DoesNotContain(target.gameObject, track.getListOfEnemiesInRange());
        Assert.Contains(target.gameObject, controller.deadRunners);

        Enemy other = Object.FindObjectsOfType<Enemy>()[0];
        // Healing by 100 caps the bar at full scale 1.
        other.takeDamage(-100);
        Assert.Equal(1, other.healthBarGreen.transform.localScale.x);
    }

    [Fact]
    public void TreeLosesHealthToCrossingLinesSpreadsBlessingsAndDies()
    {
        Game.Start();
        CorruptableEntity tree = Assert.Single(Object.FindObjectsOfType<CorruptableEntity>());
        TileBlesser blesser = tree.gameObject.GetComponent<TileBlesser>();
        Do("click 13 6");
        WaitUntil(() => !controller.ongoingWave);
        Do("wait 0.1");
        // After wave 1 the tree has three blessing entities and five cells with BLESSED = 1. Each
        // blessing has a blessed cell one step away from its first cell (Manhattan distance 1).
        CorruptableEntity[] blessings = Object.FindObjectsOfType<CorruptableEntity>().Where(e => e != tree).ToArray();
        Assert.Equal(3, blessings.Length);
        Vector3Int[] blessed = Cells().Where(c => Property(c, BackgroundTile.BLESSED) == 1).ToArray();
        Assert.Equal(5, blessed.Length);
        Assert.All(blessings, b => Assert.Contains(blessed, c => System.Math.Abs(c.x - b.area[0].x) + System.Math.Abs(c.y - b.area[0].y) == 1));

        TileSelector selector = tilemap.gameObject.GetComponent<TileSelector>();
        // Corrupting a blessing's cell removes that blessing and drops its cell from the blesser's
        // private blessedTiles list, which is read by reflection.
        selector.incrementCorruption(blessings[0].area[0]);
        Do("wait 0.1");
        Assert.DoesNotContain(blessings[0], Object.FindObjectsOfType<CorruptableEntity>());
        var spreading = (List<Vector3Int>)typeof(TileBlesser).GetField("blessedTiles", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(blesser);
        Assert.DoesNotContain(blessings[0].area[0], spreading);

        // The lines from a turret at (5, 4) cross the tree and cost it health down to 1, while the
        // tree's own cells stay uncorrupted.
        Click(new Vector3Int(5, 4, 0));
        Do("wait 0.1");
        Assert.Equal(1, tree.health);
        Assert.Equal("1 ❤", Text(tree.textObject));
        Assert.All(tree.area, c => Assert.Equal(0, Property(c, BackgroundTile.CORRUPTED)));
        int deaths = 0;
        tree.addDestroyNotification(who => deaths++);
        // Corrupting every cell of the tree takes its last point; the destroy notification fires
        // once and the health text goes blank.
        foreach (Vector3Int cell in tree.area)
            selector.incrementCorruption(cell);
        Do("wait 0.1");
        Assert.Equal(0, tree.health);
        Assert.Equal(1, deaths);
        Assert.Equal("", Text(tree.textObject));
        Assert.DoesNotContain(tree, Object.FindObjectsOfType<CorruptableEntity>());
    }

    [Fact]
    public void EnemyOnABlessingIsHealedOnceAndArmoured()
    {
        Game.Start();
        TileBlesser blesser = Object.FindObjectsOfType<TileBlesser>()[0];
        // attemptToBless(cell, 1, 0) must succeed on (3, 3), where the first runner of the wave is
        // then waited on to become blessed.
        Assert.True(blesser.attemptToBless(new Vector3Int(3, 3, 0), 1, 0));
        Do("click 13 6");
        Enemy runner = Object.FindObjectsOfType<Enemy>()[0];
        // Damage of 8 from 10 leaves 0.2. The blessing heals once to 0.7 and adds 0.5 resistance,
        // so the next 2 damage costs only 1, giving 0.6. The bar still reads 0.6 after the armour
        // wears off, which shows the heal is not repeated.
        runner.takeDamage(8);
        WaitUntil(() => runner.blessed, 10);
        Assert.Equal(0.5f, runner.bonusResistance);
        Assert.Equal(0.7f, runner.healthBarGreen.transform.localScale.x, 4);
        runner.takeDamage(2);
        Assert.Equal(0.6f, runner.healthBarGreen.transform.localScale.x, 4);
        WaitUntil(() => runner.bonusResistance == 0, 10);
        Assert.Equal(0.6f, runner.healthBarGreen.transform.localScale.x, 4);
    }
}
