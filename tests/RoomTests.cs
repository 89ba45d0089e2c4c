/*
 * Drives RoomManager, Portal and Room through short simulated runs built with the SceneTest
 * helpers, then asserts on the results. The first test follows the player from the start, through
 * a reset, to its destruction. The second checks that Init fails without an Enter portal. The
 * third moves two entities onto a linked portal and checks that only the one allowed to travel
 * arrives in the target room. The last checks reachability across one-way links and the portal
 * configuration checks.
 */
using System;
using UnityEngine;
using Xunit;

public class RoomTests : SceneTest
{
    [Fact]
    public void StartSpawnsThePlayerAndDestroyingItEndsTheGame()
    {
        // The player prefab sits under the inactive Prefabs holder; the later assert that Player
        // is a different object shows the start spawns a copy.
        var player = Prefab("Player");
        player.AddComponent<Entity>();
        var gun = new GameObject("Gun");
        gun.transform.parent = player.transform;
        gun.AddComponent<Gun>();
        Add<StoryPlayer>("StoryPlayer");
        var story = Add<Story>("Story");
        var rooms = Game(player);
        rooms.AimAt = new GameObject("Crosshair").transform;
        rooms.GameOverUI = new GameObject("GameOver");
        rooms.IntroStory = story;

        // A tenth of a second is six frames at 60 per second, enough for the start to place the
        // player at the Enter portal's rectangle position (0, -5).
        Run(0.1f);
        Assert.Equal(rooms.Enter.Room.transform, rooms.Player.transform.parent);
        Assert.Equal(new Vector3(0, -5, 0), rooms.Player.transform.position);
        Assert.NotEqual(player, rooms.Player.gameObject);
        Assert.Equal(rooms.AimAt, rooms.Player.GetComponentInChildren<Gun>().AimAt);
        Assert.True(story.enabled);
        Assert.False(rooms.GameOverUI.activeSelf);

        // A reset while the player lives ends the old player's whole object.
        var old = rooms.Player.gameObject;
        rooms.Reset();
        // Unity's overloaded == makes a destroyed object compare equal to null, which is why == is
        // used here rather than Assert.Null.
        Run(0.3f);
        Assert.True(old == null);

        // Destroying the current player is what should bring up the game-over UI during the next
        // run.
        UnityEngine.Object.Destroy(rooms.Player.gameObject);
        Run(0.1f);
        Assert.True(rooms.GameOverUI.activeSelf);
    }

    [Fact]
    public void InitNeedsTheEnterPortal()
    {
        var rooms = Add<RoomManager>("RoomManager");
        // The exception message is compared exactly, so rewording it in Init breaks this test.
        Assert.Equal("Enter portal is empty.", Assert.Throws<Exception>(rooms.Init).Message);
    }

    [Fact]
    public void LinkedPortalsCarryAnEntityToTheTargetRoom()
    {
        var rooms = Game();
        var exit = rooms.Enter.Room.AddPortal(new Rect(new Vector2(5, 0), Vector2.one));
        var far = RoomManager.CreateRoom("Far");
        var arrival = far.AddPortal(new Rect(new Vector2(20, 3), Vector2.one));
        rooms.CreateLink(exit, arrival);
        // The target room starts inactive; the asserts below expect the crossing to activate it.
        far.gameObject.SetActive(false);
        var walker = Body(new GameObject("Walker"), 10).gameObject.AddComponent<Entity>();
        var stayer = Body(new GameObject("Stayer"), 10).gameObject.AddComponent<Entity>();
        stayer.CanTravelThroughPortals = false;
        stayer.transform.position = new Vector3(-5, 0, 0);
        int entered = 0, exited = 0, arrived = 0;
        walker.Entered += (sender, e) => entered++;
        arrival.Entered += (sender, e) => arrived++;
        walker.Exited += (sender, e) => exited++;
        // This first run lets the scene start before either body is moved onto the exit portal at
        // (5, 0).
        Run(0.1f);

        walker.transform.position = new Vector3(5, 0, 0);
        stayer.transform.position = new Vector3(5, 0, 0);
        Run(0.1f);
        Assert.Equal(1, exited);
        // Each event fires once, so a single crossing must not raise Entered or arrival twice.
        Assert.Equal((1, 1), (entered, arrived));
        Assert.Equal(new Vector3(20, 3, 0), walker.transform.position);
        Assert.Equal(far.transform, walker.transform.parent);
        Assert.True(walker.gameObject.activeSelf);
        Assert.True(far.gameObject.activeSelf);
        // The stayer overlaps the same portal, but with CanTravelThroughPortals off it keeps its
        // position.
        Assert.Equal(new Vector3(5, 0, 0), stayer.transform.position);
    }

    [Fact]
    public void PortalConfigurationRules()
    {
        var a = RoomManager.CreateRoom("A");
        var b = RoomManager.CreateRoom("B");
        var c = RoomManager.CreateRoom("C");
        var rooms = Add<RoomManager>("RoomManager");
        rooms.CreateLink(a.AddPortal(new Rect()), b.AddPortal(new Rect()));
        rooms.CreateLink(b.AddPortal(new Rect()), c.AddPortal(new Rect()));
        // Links are one-way: a to b plus b to c makes c reachable from a. IsConnectedTo covers
        // only a direct link, and nothing leads back to a.
        Assert.True(a.IsReachable(c));
        Assert.True(a.IsConnectedTo(b));
        Assert.False(a.IsConnectedTo(c));
        Assert.False(c.IsReachable(a));

        var portal = c.AddPortal(new Rect());
        // A fresh portal with no exit flag and no target passes; IsExit alone fails, and so does
        // setting Target directly to a portal already joined by CreateLink.
        Assert.True(portal.ValidateConfiguration());
        portal.IsExit = true;
        Assert.False(portal.ValidateConfiguration());
        portal.IsExit = false;
        portal.Target = a.Portals[0];
        Assert.False(portal.ValidateConfiguration());

        var orphan = new GameObject("Orphan");
        orphan.AddComponent<BoxCollider2D>();
        // The orphan object belongs to no room, so Init throws.
        Assert.Throws<Exception>(orphan.AddComponent<Portal>().Init);
        UnityEngine.Object.Destroy(orphan.GetComponent<BoxCollider2D>());
        // Destroy takes effect only after the frame, so a short run is needed before the portal
        // lacks its collider; validation then throws rather than returning false.
        Run(0.02f);
        Assert.Throws<Exception>(() => orphan.GetComponent<Portal>().ValidateConfiguration());
    }
}
