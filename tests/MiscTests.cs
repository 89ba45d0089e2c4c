/*
 * Tests for single-purpose scripts: camera follow, sprite flicker, font preview, console toggle,
 * the menu's game manager and timed self-destruction. Each builds its object with Add or Prefab
 * and sets its public fields. It then advances time with Run or single 1/60 s Engine.Frame calls
 * and checks positions, colours, text, active flags or the loaded scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class MiscTests : SceneTest
{
    [Fact]
    public void CameraFollowsOutsideItsDeadZone()
    {
        var target = new GameObject("Target");
        target.transform.position = new Vector3(1, 0.25f, 0);
        // The camera starts at (0.05, 0); with the target at (1, 0.25) it is expected at x 1/16
        // and y 0 after 0.1 s.
        var camera = Add<SmoothFollow>("Camera", 0.05f, 0);
        camera.Target = target;
        camera.LockZ = true;
        camera.Speed = 10;

        Run(0.1f);
        Assert.Equal(new Vector3(1 / 16f, 0, 0), camera.transform.position);

        target.transform.position = new Vector3(5, 0, 0);
        Run(0.1f);
        Assert.InRange(camera.transform.position.x, 0.5f, 1.5f);
        Run(1f);
        // After a second, the camera is expected to rest at x 3, two units short of the target at
        // x 5.
        Assert.Equal(3f, camera.transform.position.x);

        target.transform.position = new Vector3(30, 10, 0);
        Engine.Frame(1 / 60f);
        // A jump far out of range is expected to be matched within one frame.
        Assert.Equal(new Vector3(30, 10, 0), camera.transform.position);

        // A step under one grid cell still follows at the default speed.
        camera.Speed = 1;
        target.transform.position = new Vector3(35, 10, 0);
        Run(0.5f);
        Assert.InRange(camera.transform.position.x, 30.5f, 33f);

        camera.LockY = true;
        target.transform.position = new Vector3(60, 0, 0);
        Engine.Frame(1 / 60f);
        // With LockY on, the camera keeps y 10 while x jumps to the target.
        Assert.Equal(new Vector3(60, 10, 0), camera.transform.position);
    }

    [Fact]
    public void FlickerStaysNearItsColour()
    {
        var sprite = Add<SpriteRenderer>("Enemy");
        sprite.color = new Color(0.5f, 0.5f, 0.5f);
        sprite.gameObject.AddComponent<Flicker>();
        var changed = false;
        for (var i = 0; i < 30; i++)
        {
            Engine.Frame(1 / 60f);
            // Records whether red ever changes, so a flicker that never alters the colour fails
            // the final assert.
            changed |= sprite.color.r != 0.5f;
            // Each channel is expected to stay within 0.1 of the starting grey 0.5.
            Assert.InRange(sprite.color.r, 0.4f, 0.6f);
            Assert.InRange(sprite.color.g, 0.4f, 0.6f);
            Assert.InRange(sprite.color.b, 0.4f, 0.6f);
        }
        Assert.True(changed);
    }

    [Fact]
    public void FontTestShowsItsFont()
    {
        var text = Add<Text>("Preview");
        text.font = new Font("Mono");
        text.gameObject.AddComponent<FontTest>();
        Run(0.02f);
        // The text is expected to start with the font name, a slash and the sample sentence, and
        // the object to be renamed # plus the font name.
        Assert.StartsWith("Mono/Call me Ishmael.", text.text);
        Assert.Equal("#Mono", text.name);
    }

    [Fact]
    public void ConsoleKeyTogglesItsChildren()
    {
        var console = Add<GameConsole>("Console");
        var child = new GameObject("Child");
        child.transform.parent = console.transform;
        var grandchild = new GameObject("Grandchild");
        grandchild.transform.parent = child.transform;
        child.SetActive(false);
        grandchild.SetActive(false);

        // One press holds the caret for 0.05 s and then releases it for 0.05 s, so consecutive
        // presses are separated by a release.
        void Press()
        {
            Input.Hold(KeyCode.Caret);
            Run(0.05f);
            Input.Release(KeyCode.Caret);
            Run(0.05f);
        }

        // The first press shows the hidden console, the next hides it and the third shows it again.
        Press();
        Assert.True(child.activeSelf && grandchild.activeSelf);
        Press();
        Assert.False(child.activeSelf || grandchild.activeSelf);
        // Only the children toggle; the console object itself is expected to stay active.
        Assert.True(console.gameObject.activeSelf);
        Press();
        Assert.True(child.activeSelf && grandchild.activeSelf);
    }

    [Fact]
    public void MenuSetsTheWindowLoadsScenesAndQuits()
    {
        var menu = Add<GameManager>("GameManager");
        menu.GameSceneName = "Game";
        menu.MenuSceneName = "Menu";
        Assert.Same(menu, GameManager.Instance);
        // Creating the GameManager is expected to set a 320×480 window that is not full screen.
        Assert.Equal((320, 480, false), (Screen.width, Screen.height, Screen.fullScreen));

        menu.Play();
        Run(0.02f);
        Assert.Equal("Game", SceneManager.GetActiveScene().name);
        // Loading the game scene is expected to destroy this manager, yet GameManager.Instance is
        // still used afterwards.
        Assert.True(menu == null);

        GameManager.Instance.MenuSceneName = "Menu";
        GameManager.Instance.QuitToMenu();
        Run(0.02f);
        Assert.Equal("Menu", SceneManager.GetActiveScene().name);

        GameManager.Instance.Quit();
        // After Quit, ten seconds of Run are expected to leave Time.time below 0.1.
        Run(10f);
        Assert.True(Time.time < 0.1f);
    }

    [Fact]
    public void SelfdestructEndsItsObject()
    {
        var prefab = Prefab("Spark");
        prefab.AddComponent<Selfdestruct>().DestroyAfter = 0.5f;
        // Running a second first shows that DestroyAfter counts from Instantiate: the copy is
        // expected to live past 0.45 s and be gone by 0.55 s.
        Run(1f);
        var fx = Object.Instantiate(prefab);
        Run(0.45f);
        Assert.True(fx != null);
        Run(0.1f);
        Assert.True(fx == null);
    }
}
