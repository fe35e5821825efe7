using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.Tilemaps;

/// <summary>
/// The scenes and prefabs, built in code as the engine would load them from its scene files. Art
/// and sound are named blank placeholders.
/// </summary>
public static class Scenes
{
    public const int width = 12, height = 8;
    /// <summary>The road's corners, from the left edge to the right edge.</summary>
    static readonly Vector3Int[] roadCorners = { new Vector3Int(0, 6, 0), new Vector3Int(4, 6, 0), new Vector3Int(4, 1, 0), new Vector3Int(11, 1, 0) };

    public static void Register() => Engine.RegisterScenes(("Boot", Boot), ("Main", () => Level(true)), ("Level2", () => Level(false)));

    static void Boot()
    {
        SoundController sound = Make("SoundController", 0, 0, 0).AddComponent<SoundController>();
        sound.fire1 = Clip("fire1", 0.3f);
        sound.fire2 = Clip("fire2", 0.4f);
        sound.theSource = Make("FireSound", 0, 0, 0).AddComponent<AudioSource>();
    }

    /// <summary>Main is the tutorial level; Level2 has the same board without the tutorial, the tree and the achievement.</summary>
    static void Level(bool tutorial)
    {
        GameObject board = Make("Board", 0, 0, 0);
        board.tag = "Tilemap";
        Tilemap tilemap = board.AddComponent<Tilemap>();
        GridInformation grid = board.AddComponent<GridInformation>();
        BackgroundTile ground = TileAsset(false), road = TileAsset(true);
        List<Vector3Int> roadCells = new List<Vector3Int>();
        var waypoints = new Vector3[roadCorners.Length];
        for (int i = 0; i < roadCorners.Length; i++)
        {
            waypoints[i] = tilemap.GetCellCenterWorld(roadCorners[i]);
            for (Vector3Int cell = roadCorners[System.Math.Max(i - 1, 0)]; cell != roadCorners[i]; cell += Step(cell, roadCorners[i]))
                roadCells.Add(cell);
        }
        roadCells.Add(roadCorners[^1]);
        for (int x = 0; x < width; x++)
            for (int y = 0; y < height; y++)
                tilemap.SetTile(new Vector3Int(x, y, 0), roadCells.Contains(new Vector3Int(x, y, 0)) ? road : ground);
        TileSelector selector = board.AddComponent<TileSelector>();
        selector.turret = TurretPrefab();
        selector.energy = MoverPrefab("Energy", 0.5f);
        InitialCorruption corruption = board.AddComponent<InitialCorruption>();
        corruption.initialSpots = new List<Vector3Int> { new Vector3Int(1, 3, 0), new Vector3Int(9, 5, 0) };
        corruption.randomCorruptions = 3;
        corruption.gridInformation = grid;
        corruption.tilemap = tilemap;
        BoxCollider2D boardCollider = board.AddComponent<BoxCollider2D>();
        boardCollider.size = new Vector2(width, height);
        boardCollider.offset = new Vector2(width / 2f, height / 2f);

        GameObject camera = Make("Main Camera", width / 2f, height / 2f, -10);
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        GameController controller = tutorial ? camera.AddComponent<TutorialController>() : LevelController(camera);
        camera.AddComponent<AudioSource>();
        camera.AddComponent<MusicController>().genericMusic = Clip("music", 90);
        controller.waypoints = new List<GameController.Vector3ArrayWrapper> { new GameController.Vector3ArrayWrapper { array = waypoints } };
        controller.mutation = 0.2f;
        controller.runnerPrefab = EnemyPrefab("Runner", Enemy.enemyType.RUNNER, 2f, 10, 1, 0);
        controller.flyerPrefab = EnemyPrefab("Flyer", Enemy.enemyType.FLYER, 1.5f, 8, 1, 0);
        controller.giantPrefab = EnemyPrefab("Giant", Enemy.enemyType.GIANT, 0.8f, 60, 3, 0.2f);
        controller.swarmPrefab = EnemyPrefab("Swarm", Enemy.enemyType.SWARM, 3.5f, 3, 1, 0);
        controller.playerHealth = 10;
        controller.turretsAvailable = 3;
        controller.currentWave = 1;
        controller.maxWave = tutorial ? 6 : 3;
        controller.nextSceneName = tutorial ? "Level2" : "Main";
        controller.victoryPrefab = ScreenPrefab("Victory", "Victory!", "Continue");
        controller.defeatPrefab = ScreenPrefab("Defeat", "Defeat", "Retry");
        controller.victoryDefeatLocation = new Vector3(width / 2f, height / 2f, -5);
        controller.entryArrow = Text(Make("Entry arrow", -0.5f, waypoints[0].y, 0), "entry");
        controller.exitArrow = Text(Make("Exit arrow", width + 0.5f, waypoints[^1].y, 0), "exit");
        controller.nextWaveButton = Button(Make("Next wave button", width + 1.5f, 6.5f, 0), "Next wave");
        controller.infoDisplay = Text(Make("Info display", width + 1.5f, 4.5f, 0), "");
        Text(Make("Quit button", width + 1.5f, 0.5f, 0), "Quit").AddComponent<QuitBehavior>().gameObject.AddComponent<BoxCollider2D>();
        Make("BulletPool", 0, 0, 0).AddComponent<BulletPool>().bulletPrefab = MoverPrefab("Bullet", 0.2f);
        if (!tutorial)
            return;

        TutorialBehaviour hint = Overlay("Tutorial", 2).AddComponent<TutorialBehaviour>();
        hint.textObject = hint.gameObject.GetComponentInChildren<TextMesh>().gameObject;
        hint.gameController = controller;
        hint.propogater = board;
        hint.tileSelector = selector;
        hint.mouseOverAlpha = 0.5f;

        GameObject tree = Make("Blessed tree", 8, 4.5f, -1);
        CorruptableEntity treeHealth = tree.AddComponent<CorruptableEntity>();
        treeHealth.health = 3;
        treeHealth.area = new[] { new Vector3Int(7, 4, 0), new Vector3Int(8, 4, 0) };
        treeHealth.gridInformation = grid;
        treeHealth.textObject = Text(Make("Tree health", 0, 0, 0, tree.transform), "3 ❤");
        treeHealth.destroyOnDeath = true;
        TileBlesser blesser = tree.AddComponent<TileBlesser>();
        blesser.gridInformation = grid;
        blesser.tilemap = tilemap;
        blesser.blessPrefab = BlessingPrefab();
        blesser.gameController = controller;
        BlessedTutorialBehaviour treeHint = Overlay("Tree tutorial", 10, 4.5f).AddComponent<BlessedTutorialBehaviour>();
        treeHint.textObject = treeHint.gameObject.GetComponentInChildren<TextMesh>().gameObject;
        treeHint.gameController = controller;
        treeHint.propogater = board;
        treeHint.mouseOverAlpha = 0.5f;

        QueenAchievement achievement = Make("Achievement", 0, 0, 0).AddComponent<QueenAchievement>();
        achievement.howManyRequired = 4;
        achievement.location = new Vector3(width / 2f, height + 0.5f, -2);
        achievement.gameController = controller;
        GameObject tooltip = Make("Tooltip", 0, 0, 0);
        tooltip.AddComponent<Renderer>();
        FadeOverTime fade = tooltip.AddComponent<FadeOverTime>();
        fade.delay = 3;
        fade.fadeRate = 0.5f;
        fade.follower = Text(Make("Tooltip text", 0, 0, 0, tooltip.transform), "");
        achievement.prefab = Prefab(tooltip);
    }

    static GameController LevelController(GameObject camera)
    {
        GeneralLevelController controller = camera.AddComponent<GeneralLevelController>();
        controller.runnerSpawn = Spawn(4, 3, 2, 0, 0.4f);
        controller.flyerSpawn = Spawn(2, 1, 1, 0, 0.6f);
        controller.swarmSpawn = Spawn(2, 4, 4, 0, 0.1f);
        controller.giantSpawn = Spawn(1, 0, 1, 0.5f, 1.5f);
        return controller;
    }

    static GeneralLevelController.TypeInfo Spawn(float probability, int guaranteedSpawn, int waveMultiplier, float startDelay, float delayMultiplier) =>
        new GeneralLevelController.TypeInfo { probability = probability, guaranteedSpawn = guaranteedSpawn, waveMultiplier = waveMultiplier, startDelay = startDelay, delayMultiplier = delayMultiplier };

    static Vector3Int Step(Vector3Int from, Vector3Int to) => new Vector3Int(System.Math.Sign(to.x - from.x), System.Math.Sign(to.y - from.y), 0);

    /// <summary>Ground, or road; the sprite field is what the tile draws before TileSelector gives it the grid.</summary>
    public static BackgroundTile TileAsset(bool road)
    {
        BackgroundTile tile = ScriptableObject.CreateInstance<BackgroundTile>();
        tile.isRoadTile = road;
        tile.sprite = NewSprite(road ? "road" : "pure");
        // The tile's serialized private fields, set as a scene file would set them.
        foreach ((string field, object value) in new (string, object)[] {
            ("pureSprite", tile.sprite), ("corruptedSprite", NewSprite("corrupted")), ("blessedSprite", NewSprite("blessed")),
            ("highlightSprite1", NewSprite("highlight1")), ("highlightSprite2", NewSprite("highlight2")), ("displayHighlight", !road) })
            typeof(BackgroundTile).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(tile, value);
        return tile;
    }

    static GameObject EnemyPrefab(string name, Enemy.enemyType type, float speed, float maxHealth, int damage, float resistance)
    {
        GameObject prefab = Make(name, 0, 0, 0);
        prefab.tag = "Enemy";
        Enemy enemy = type == Enemy.enemyType.RUNNER ? prefab.AddComponent<Runner>() : prefab.AddComponent<Enemy>();
        enemy.type = type;
        enemy.speed = speed;
        enemy.maxHealth = maxHealth;
        enemy.damage = damage;
        enemy.resistance = resistance;
        enemy.healthBarLength = 1;
        enemy.healthBar = Make("healthBar", 0, 0.5f, 0, prefab.transform);
        enemy.healthBarGreen = Make("healthBarGreen", 0, 0.5f, 0, enemy.healthBar.transform);
        prefab.AddComponent<Renderer>();
        prefab.AddComponent<CircleCollider2D>().radius = 0.3f;
        return Prefab(prefab);
    }

    static GameObject TurretPrefab()
    {
        GameObject prefab = Make("Turret", 0, 0, 0);
        prefab.AddComponent<TrackEnemy>();
        TurnTower turn = prefab.AddComponent<TurnTower>();
        turn.turnSpeed = 180;
        turn.itemToRotate = Make("Barrel", 0, 0, 0, prefab.transform);
        FireTower fire = prefab.AddComponent<FireTower>();
        fire.fire1 = Make("fire1", 0, 0.5f, 0, prefab.transform);
        fire.fire2 = Make("fire2", 0, 0.5f, 0, prefab.transform);
        fire.delayBeforeChange = 0.1f;
        fire.displayBullets = true;
        fire.initialBulletCooldown = 0.5f;
        fire.bulletTravelTime = 0.2f;
        fire.damage = 12;
        prefab.AddComponent<CircleCollider2D>().radius = 2.5f;
        return Prefab(prefab);
    }

    /// <summary>Energy and bullets: an object that slides to its destination.</summary>
    static GameObject MoverPrefab(string name, float howLong)
    {
        GameObject prefab = Make(name, 0, 0, 0);
        prefab.AddComponent<Renderer>();
        prefab.AddComponent<MoveAndDestroy>().howLong = howLong;
        return Prefab(prefab);
    }

    static GameObject BlessingPrefab()
    {
        GameObject prefab = Make("Blessing", 0, 0, 0);
        prefab.AddComponent<CorruptableEntity>().health = 1;
        prefab.AddComponent<EnemyBuff>().bonusArmor = 0.5f;
        prefab.AddComponent<BoxCollider2D>();
        return Prefab(prefab);
    }

    /// <summary>Victory or defeat: a text with a button below it.</summary>
    static GameObject ScreenPrefab(string name, string text, string buttonText)
    {
        GameObject prefab = Text(Make(name, 0, 0, 0), text);
        Button(Make(buttonText + " button", 0, -1, 0, prefab.transform), buttonText);
        return Prefab(prefab);
    }

    /// <summary>A tutorial overlay two cells wide, with its text as its child.</summary>
    static GameObject Overlay(string name, float x, float y = 0.5f)
    {
        GameObject overlay = Make(name, x, y, -1);
        overlay.AddComponent<Renderer>();
        overlay.AddComponent<BoxCollider2D>().size = new Vector2(2, 1);
        Text(Make(overlay.name + " text", 0, 0, 0, overlay.transform), "");
        return overlay;
    }

    static ButtonBehavior Button(GameObject button, string text)
    {
        Text(button, text);
        button.AddComponent<BoxCollider2D>();
        return button.AddComponent<ButtonBehavior>();
    }

    static GameObject Text(GameObject o, string text)
    {
        o.AddComponent<TextMesh>().text = text;
        return o;
    }

    static GameObject Prefab(GameObject o)
    {
        Engine.MakePrefab(o);
        return o;
    }

    /// <summary>A child's x, y and z are its offset from the parent.</summary>
    static GameObject Make(string name, float x, float y, float z, Transform parent = null)
    {
        var o = new GameObject(name);
        o.transform.SetParent(parent);
        o.transform.localPosition = new Vector3(x, y, z);
        return o;
    }

    static Sprite NewSprite(string name) => new Sprite { name = name };

    static AudioClip Clip(string name, float seconds) => AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false);
}
