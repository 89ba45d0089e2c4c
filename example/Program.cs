/*
 * Builds one scene from the project's scripts and runs it without a screen for a minute of game
 * time, printing the UI texts. Main first clears the engine, then creates the scene objects and
 * the prefab templates and wires their fields by direct assignment. Prefabs hang under the
 * _prefabs holder, so Prefab works only once Main has created that holder. AddComponent on an
 * active object already sends Awake and OnEnable, while Start and Update wait for the frames that
 * Engine.Run drives. The report reads back the Text components handed to the RoomManager and
 * TileManager.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The engine's part: builds the game scene out of the scripts, as a designer would in the editor,
/// holds the fire key and runs it for 60 seconds, printing the screen's texts once a second.
/// </summary>
public static class Program
{
    /// <summary>
    /// Parent of every prefab. Main assigns it before the first Prefab call, which would otherwise
    /// throw a NullReferenceException on _prefabs.transform.
    /// </summary>
    static GameObject _prefabs;

    public static void Main()
    {
        // Clears the objects, pending destroys, input and time left by any earlier scene, so this
        // scene starts at time 0 with no key held.
        Engine.NewScene();

        var menu = new GameObject("GameManager").AddComponent<GameManager>();
        menu.GameSceneName = "Game";
        menu.MenuSceneName = "Menu";

        // The story text comes first, so the Story has it when it starts.
        var storyText = NewText("StoryPlayer");
        storyText.gameObject.AddComponent<StoryPlayer>();
        var story = new GameObject("IntroStory").AddComponent<Story>();
        story.initialDelay = 1;
        story.speed = 0.05f;

        var gameOver = new GameObject("GameOverUI");
        // Starts hidden. The last line of Main reports whether anything activated it during the
        // run.
        gameOver.SetActive(false);

        _prefabs = new GameObject("Prefabs");
        // Only the holder is inactive, and each prefab keeps activeSelf true. Engine.Clone copies
        // activeSelf and gives a copy made with Instantiate(original) no parent, so such clones
        // come out active while the prefabs themselves never get messages.
        _prefabs.SetActive(false);

        var spark = Prefab("Spark");
        spark.AddComponent<Selfdestruct>().DestroyAfter = 0.5f;

        var projectile = Prefab("Projectile").AddComponent<Projectile>();
        projectile.gameObject.AddComponent<BoxCollider2D>().size = new Vector2(0.3f, 0.3f);
        projectile.Speed = 12;
        projectile.DeathFxPrefab = spark;

        var player = Prefab("Player");
        player.AddComponent<Entity>();
        var playerHealth = player.AddComponent<Health>();
        playerHealth.MaxHp = 100;
        playerHealth.CurrentHp = 100;
        player.AddComponent<Rigidbody2D>();
        player.AddComponent<BoxCollider2D>().size = new Vector2(0.8f, 0.8f);
        player.AddComponent<SpriteRenderer>();
        // Makes two guns as children of the player prefab. Activation 0 gives ActivationMultiplier
        // 0 and Gunoffset 0, and activation 1 gives 1 and 0.5. Cloning the player copies these
        // children too. ProjectilePrefab lies outside the player's hierarchy, so in every clone it
        // still points at the shared projectile prefab.
        for (var activation = 0; activation < 2; activation++)
        {
            var gunObject = new GameObject("Gun " + activation);
            // Setting parent keeps the world position, so each gun stays at the origin, where the
            // player prefab also is.
            gunObject.transform.parent = player.transform;
            var gun = gunObject.AddComponent<Gun>();
            gun.ProjectilePrefab = projectile.gameObject;
            gun.ActivationMultiplier = activation;
            gun.RateOfFire = 8;
            gun.NumberOfShotsPerBurst = 5;
            gun.RateOfBurst = 2;
            gun.SpreadBetweenProjectiles = 1.5f;
            gun.Gundistance = 1;
            gun.Gunoffset = activation * 0.5f;
        }

        var loot = Prefab("Loot");
        loot.AddComponent<SpriteRenderer>();
        loot.AddComponent<Selfdestruct>().DestroyAfter = 3;

        var enemy = Prefab("Enemy");
        enemy.AddComponent<Mover>();
        var enemyHealth = enemy.AddComponent<Health>();
        enemyHealth.MaxHp = 12;
        enemyHealth.CurrentHp = 12;
        enemyHealth.CollisionDamage = 0.1f;
        enemyHealth.DeathFxPrefab = spark;
        // Engine.Clone copies arrays element by element. Loot lies outside the enemy's hierarchy,
        // so each enemy clone gets a new array that still holds the loot prefab itself.
        enemyHealth.Loot = new[] { loot };
        enemyHealth.LootProbability = 0.3f;
        enemy.AddComponent<Rigidbody2D>();
        enemy.AddComponent<BoxCollider2D>().size = new Vector2(0.9f, 0.9f);
        enemy.AddComponent<Flicker>();

        var room1 = RoomManager.CreateRoom("Room 1");
        // A Rect is built from its corner and size, so this portal covers x 0 to 1 and y -6 to -5.
        var enter = room1.AddPortal(new Rect(new Vector2(0, -6), Vector2.one));
        var exit = room1.AddPortal(new Rect(new Vector2(7, -8), Vector2.one));
        var room2 = RoomManager.CreateRoom("Room 2");
        var arrival = room2.AddPortal(new Rect(new Vector2(30, -8), Vector2.one));

        var crosshair = new GameObject("Crosshair");
        crosshair.transform.position = new Vector3(0, 8, 0);

        var rooms = new GameObject("RoomManager").AddComponent<RoomManager>();
        rooms.CreateLink(exit, arrival);
        rooms.Enter = enter;
        rooms.PlayerPrefab = player;
        rooms.AimAt = crosshair.transform;
        rooms.GameOverUI = gameOver;
        rooms.IntroStory = story;
        rooms.ScoreTextBox = NewText("Score");
        rooms.ShotsFiredTextBox = NewText("ShotsFired");
        rooms.EnemiesKilledTextBox = NewText("EnemiesKilled");
        rooms.BossesKilledTextBox = NewText("BossesKilled");
        rooms.DistanceCoveredTextBox = NewText("DistanceCovered");
        rooms.MultiplierTextBox = NewText("Multiplier");
        rooms.HealthTextBox = NewText("Health");
        rooms.HealthBarImage = new GameObject("HealthBar").AddComponent<Image>();

        var tiles = new GameObject("TileManager").AddComponent<TileManager>();
        tiles.transform.position = new Vector3(0, 10, 0);
        tiles.DebugUI = NewText("TileDebug");
        var spawner = new GameObject("Spawner").AddComponent<Spawner>();
        spawner.transform.parent = tiles.transform;
        // The parent is set first, so this world position becomes the local offset (0, 2, 0) under
        // the TileManager at y 10. Transform.position subtracts the unrotated parent's position.
        spawner.transform.position = new Vector3(0, 12, 0);
        spawner.Prefab = enemy;
        spawner.InitialDelay = 1;
        spawner.IntervalMin = 0.5f;
        spawner.IntervalMax = 1;

        // Screen.width and height stay 0 until a script calls Screen.SetResolution. AddComponent
        // has already sent Awake and OnEnable, so such a call may have happened by now.
        Console.WriteLine("Screen {0} x {1}", Screen.width, Screen.height);
        // Space is never released. GetKey stays true for the whole run, while GetKeyDown is true
        // only in the first frame, because Input.EndFrame clears it.
        Input.Hold(KeyCode.Space);
        for (var second = 1; second <= 60; second++)
        {
            // 1 divided by 1/60 rounds to 60, so each call runs 60 frames, one second of game
            // time. Once Application.Quit has been called, Run does no more frames, and the
            // remaining lines repeat the same time.
            Engine.Run(1, 1 / 60f);
            // Time.time is printed rounded to whole seconds. The story column is blank whenever
            // StoryPlayer.Target is disabled.
            Console.WriteLine("{0,3}s  score {1,6}  shots {2,4}  kills {3,3}  multiplier {4}  health {5}  story \"{6}\"",
                Time.time.ToString("0"), rooms.ScoreTextBox.text, rooms.ShotsFiredTextBox.text,
                rooms.EnemiesKilledTextBox.text, rooms.MultiplierTextBox.text, rooms.HealthTextBox.text,
                StoryPlayer.Target.enabled ? StoryPlayer.Target.text : "");
        }

        Console.WriteLine("Tiles:");
        Console.Write(tiles.DebugUI.text);
        Console.WriteLine("Game over screen up: {0}", gameOver.activeSelf);
    }

    /// <summary>
    /// A prefab is kept under an inactive holder, so it gets no messages; its clones do.
    /// </summary>
    static GameObject Prefab(string name)
    {
        // Setting parent keeps the world position, so the prefab stays at the origin.
        // Instantiate(original) therefore places its clones there too.
        var prefab = new GameObject(name);
        prefab.transform.parent = _prefabs.transform;
        return prefab;
    }

    static Text NewText(string name)
    {
        return new GameObject(name).AddComponent<Text>();
    }
}
