/*
 * Combat tests build a scene with the shared scene-test helpers, advance time with Run and assert
 * on the game object returned by Game. They cover guns firing pooled projectiles, projectile
 * damage scaled by the multiplier, kills feeding score and streak, and damage between overlapping
 * bodies. Most tests run a short span after setup and only then change the multiplier, kill count
 * or damage.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class CombatTests : SceneTest
{
    /// <summary>
    /// Builds a projectile prefab with a 0.2-unit box; when spent is true it also gets a Spark
    /// prefab with Selfdestruct as its death effect, which the hit test later counts.
    /// </summary>
    GameObject Projectile(float damage, float response, bool spent)
    {
        var projectile = Prefab("Projectile");
        var script = projectile.AddComponent<Projectile>();
        projectile.AddComponent<BoxCollider2D>().size = new Vector2(0.2f, 0.2f);
        script.Damage = damage;
        script.MultiplierResponse = response;
        script.Speed = 10;
        script.Lifetime = 0.5f;
        if (spent)
        {
            script.DeathFxPrefab = Prefab("Spark");
            script.DeathFxPrefab.AddComponent<Selfdestruct>();
        }
        return projectile;
    }

    [Fact]
    public void GunFiresPooledProjectilesAboveItsActivation()
    {
        var player = Prefab("Player");
        Body(player, 10).gameObject.AddComponent<Entity>();
        var projectile = Projectile(1, 1, false);
        for (var i = 0; i < 2; i++)
        {
            var gun = new GameObject("Gun").AddComponent<Gun>();
            gun.transform.parent = player.transform;
            gun.ProjectilePrefab = projectile;
            // The first gun gets activation 0 and the second 1; the test expects only the first to
            // fire and show its sprite.
            gun.ActivationMultiplier = i;
            gun.RateOfFire = 10;
            gun.SpreadBetweenProjectiles = 0;
            gun.Gundistance = 1;
        }
        var rooms = Game(player);
        rooms.AimAt = new GameObject("Crosshair").transform;
        rooms.AimAt.position = new Vector3(0, 10, 0);
        Input.Hold(KeyCode.Space);

        // No shot is expected in the first second; after that, one shot per 0.1 s matches
        // RateOfFire 10.
        Run(1f);
        Assert.Equal(0, rooms.ShotsFired);
        Run(0.1f);
        Assert.Equal(1, rooms.ShotsFired);
        Run(0.1f);
        Assert.Equal(2, rooms.ShotsFired);
        Run(0.1f);
        Assert.Equal(3, rooms.ShotsFired);
        var fired = Object.FindObjectsOfType<Projectile>();
        Assert.Equal(3, fired.Length);
        // All three are expected between y -4.01 and 0 although the crosshair is at y 10, with the
        // highest no lower than -2.
        Assert.All(fired, p => Assert.InRange(p.transform.position.y, -4.01f, 0f));
        Assert.InRange(fired.Max(p => p.transform.position.y), -2f, 0f);

        // The burst is used up: one second's pause, then the expired projectiles fly again.
        Run(0.8f);
        Assert.Equal(3, rooms.ShotsFired);
        Run(0.6f);
        Assert.Equal(6, rooms.ShotsFired);
        // The second burst must reuse the same three Projectile instances, compared as sets by
        // ordering both on hash code.
        Assert.Equal(fired.OrderBy(p => p.GetHashCode()), Object.FindObjectsOfType<Projectile>().OrderBy(p => p.GetHashCode()));
        // Reads the private field by its name, projectiles, so renaming that field in Gun breaks
        // this test.
        var pool = typeof(Gun).GetField("projectiles", BindingFlags.NonPublic | BindingFlags.Instance);
        Assert.Equal(3, ((List<Projectile>) pool.GetValue(rooms.Player.GetComponentInChildren<Gun>())).Count);

        var idle = rooms.Player.GetComponentsInChildren<Gun>()[1];
        Assert.False(idle.GetComponent<SpriteRenderer>().enabled);
        Assert.True(rooms.Player.GetComponentsInChildren<Gun>()[0].GetComponent<SpriteRenderer>().enabled);
    }

    [Fact]
    public void ProjectileHitDependsOnTheMultiplier()
    {
        var rooms = Game();
        var enemy = Body(new GameObject("Enemy"), 10);
        enemy.transform.position = new Vector3(0, 2, 0);
        Run(0.1f);
        rooms.Multiplier = 2;
        // Any kill count set opens the streak window, so the multiplier holds for a second.
        rooms.EnemiesKilled = 0;
        var shot = Object.Instantiate(Projectile(1, 1.5f, true));
        var pass = Object.Instantiate(Projectile(0.5f, 0, false));

        Run(0.3f);
        // Expected hp is 10 - 4 - 0.5 = 5.5: the response-1.5 shot deals 4 under multiplier 2, and
        // the response-0 shot deals its plain 0.5.
        Assert.Equal(10 - 4 - 0.5f, enemy.CurrentHp, 3);
        // The shot is expected to deactivate on hit while the pass stays active, and exactly one
        // Spark effect to exist.
        Assert.False(shot.activeSelf);
        Assert.True(pass.activeSelf);
        Assert.Single(Object.FindObjectsOfType<Selfdestruct>());
    }

    [Fact]
    public void KillsScoreAndRaiseTheStreak()
    {
        var rooms = Game();
        rooms.ScoreTextBox = Add<Text>("Score");
        rooms.EnemiesKilledTextBox = Add<Text>("Kills");
        rooms.MultiplierTextBox = Add<Text>("Multiplier");
        rooms.HealthTextBox = Add<Text>("Health");
        rooms.HealthBarImage = Add<Image>("HealthBar");
        var a = Body(new GameObject("A"), 4);
        var b = Body(new GameObject("B"), 4);
        b.transform.position = new Vector3(5, 0, 0);
        b.Healthbar = Add<Image>("Bar");
        b.HealthText = Add<Text>("Hp");
        Run(0.1f);

        rooms.Multiplier = 2.9f;
        a.ReceiveDamage(1.5f);
        Assert.Equal(2, rooms.Score);
        rooms.Multiplier = 1;
        a.ReceiveDamage(1.5f);
        Assert.Equal(0, rooms.EnemiesKilled);
        a.ReceiveDamage(1);
        Assert.Equal(1, rooms.EnemiesKilled);
        // The expected 8 is one term for each of the three hits plus 4 at the kill.
        Assert.Equal(2 + 1 + 1 + 4, rooms.Score);
        Assert.False(a.GetComponent<SpriteRenderer>().enabled);

        Run(0.1f);
        // The killed body hides its sprite at once but is still expected to exist 0.1 s later, and
        // to be gone 0.15 s after that.
        Assert.True(a != null);
        // Five damage on 4 hp leaves b at -1, so its bar scale is -1 / 4 = -0.25 and its text
        // shows -1.
        b.ReceiveDamage(5);
        Assert.Equal(1.11f, rooms.Multiplier, 4);
        Run(0.15f);
        Assert.True(a == null);
        Assert.Equal("17", rooms.ScoreTextBox.text);
        Assert.Equal("2", rooms.EnemiesKilledTextBox.text);
        Assert.Equal("1", rooms.MultiplierTextBox.text);
        Assert.Equal("10", rooms.HealthTextBox.text);
        Assert.Equal(1f, rooms.HealthBarImage.rectTransform.localScale.x);
        Assert.Equal(-0.25f, b.Healthbar.rectTransform.localScale.x);
        Assert.Equal("-1", b.HealthText.text);

        Run(1.2f);
        // After 1.2 s with no kill, the multiplier is expected back at 1.
        Assert.Equal(1f, rooms.Multiplier);
    }

    [Fact]
    public void StreakIsCappedAndZeroHpKills()
    {
        var rooms = Game();
        var body = Body(new GameObject("Body"), 4);
        Run(0.1f);
        // Two hits of 2 bring 4 hp to exactly 0, which is expected to count as a kill.
        body.ReceiveDamage(2);
        body.ReceiveDamage(2);
        Assert.Equal(1, rooms.EnemiesKilled);
        Run(0.3f);
        Assert.True(body == null);
        rooms.Multiplier = 999;
        rooms.EnemiesKilled = 1;
        rooms.EnemiesKilled = 2;
        // Raising the kill count from multiplier 999 is expected to stop at 1000.
        Assert.Equal(1000f, rooms.Multiplier);
    }

    [Fact]
    public void OverlappingBodiesWearEachOtherDown()
    {
        Game();
        var a = Body(new GameObject("A"), 100);
        var b = Body(new GameObject("B"), 100);
        b.CollisionDamage = 2;
        Run(0.5f);
        // Entered in the first frame, then 29 frames of contact.
        Assert.Equal(100 - 2 * 29, a.CurrentHp, 3);
        // With b's CollisionDamage at 2, a loses 2 per contact frame; a keeps its default and
        // costs b 1 per frame.
        Assert.Equal(100 - 29, b.CurrentHp, 3);
    }
}
