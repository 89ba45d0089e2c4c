using UnityEngine;
using Xunit;

// The engine stand-in's state is static: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts from an empty scene and runs it at 60 frames a second.
/// </summary>
public abstract class SceneTest
{
    GameObject _prefabs;

    protected SceneTest()
    {
        Engine.NewScene();
    }

    protected static void Run(float seconds) => Engine.Run(seconds, 1 / 60f);

    protected static T Add<T>(string name, float x = 0, float y = 0) where T : Component
    {
        var go = new GameObject(name);
        go.transform.position = new Vector3(x, y, 0);
        return go.AddComponent<T>();
    }

    /// <summary>
    /// A prefab is kept under an inactive holder, as the start keeps them.
    /// </summary>
    protected GameObject Prefab(string name)
    {
        if (_prefabs == null)
        {
            _prefabs = new GameObject("Prefabs");
            _prefabs.SetActive(false);
        }
        var prefab = new GameObject(name);
        prefab.transform.parent = _prefabs.transform;
        return prefab;
    }

    /// <summary>
    /// A body with Health that takes part in the physics step.
    /// </summary>
    protected static Health Body(GameObject go, float hp)
    {
        var health = go.AddComponent<Health>();
        health.MaxHp = hp;
        health.CurrentHp = hp;
        health.HpRegen = 0;
        go.AddComponent<Rigidbody2D>();
        go.AddComponent<BoxCollider2D>().size = new Vector2(0.5f, 0.5f);
        go.AddComponent<SpriteRenderer>();
        return health;
    }

    /// <summary>
    /// The game as the start joins it: a room with its Enter portal at (0, -5), a player prefab
    /// with Entity and Health, and the RoomManager.
    /// </summary>
    protected RoomManager Game(GameObject player = null)
    {
        if (player == null)
        {
            player = Prefab("Player");
            Body(player, 10).gameObject.AddComponent<Entity>();
        }
        var room = RoomManager.CreateRoom("Room");
        var rooms = Add<RoomManager>("RoomManager");
        rooms.Enter = room.AddPortal(new Rect(new Vector2(0, -5), Vector2.one));
        rooms.PlayerPrefab = player;
        return rooms;
    }
}
