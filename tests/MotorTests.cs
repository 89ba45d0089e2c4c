/*
 * Motor tests place EntityMotor objects with Add, give them obstacle layer 8 and a square
 * playfield, and step single 1/60 s frames. They check Move, Dash and Force against a box wall, a
 * one-way edge ground and the playfield edges, and check Ground.ToGrid rounding.
 */
using UnityEngine;
using Xunit;

public class MotorTests : SceneTest
{
    /// <summary>
    /// Layer 8; the motors' mask 1 &lt;&lt; 8 = 256 selects only colliders on this layer.
    /// </summary>
    const int Obstacles = 8;

    static EntityMotor Motor(float x, float y, float playfield = 100)
    {
        var motor = Add<EntityMotor>("Motor", x, y);
        motor.ObstacleLayers = 1 << Obstacles;
        motor.PlayfieldMin = new Vector2(-playfield, -playfield);
        motor.PlayfieldMax = new Vector2(playfield, playfield);
        return motor;
    }

    /// <summary>
    /// Calls each before every frame, so an input can be repeated on each frame.
    /// </summary>
    static void Frames(int count, System.Action each = null)
    {
        for (var i = 0; i < count; i++)
        {
            each?.Invoke();
            Engine.Frame(1 / 60f);
        }
    }

    [Fact]
    public void MoveStopsAtAWall()
    {
        var wall = Add<BoxCollider2D>("Wall", 5, 0);
        // The wall is centred at x 5 and 1 unit wide, so its left face is at x 4.5.
        wall.size = new Vector2(1, 4);
        wall.gameObject.layer = Obstacles;
        var motor = Motor(0, 0);
        var locked = Motor(0, 10);
        locked.LockY = true;

        Frames(1);
        motor.Move(Vector3.right);
        locked.Move(new Vector3(1, 1, 0));
        locked.Force(Vector3.up);
        Frames(60);
        // The motor is expected to stop between x 3.95 and 4, short of that face.
        Assert.InRange(motor.transform.position.x, 3.95f, 4f);
        // A locked axis takes no part in the direction.
        Assert.InRange(locked.transform.position.x, 10f, 17f);
        Assert.True(locked.transform.position.y < 10);
    }

    [Fact]
    public void DashCarriesFartherAndBlocksMoveUntilItDecays()
    {
        var moved = Motor(0, 0);
        var dashed = Motor(0, 50);
        var locked = Motor(0, -50);
        locked.LockY = true;
        Frames(1);
        moved.Move(Vector3.right);
        dashed.Dash(Vector3.right);
        locked.Dash(new Vector3(1, 1, 0));
        // A Move left during the dash's first frame is expected to have no effect.
        Frames(1, () => dashed.Move(Vector3.left));
        Frames(30);
        Assert.InRange(moved.transform.position.x, 10f, 17f);
        // The dash is expected to carry several times as far as the move: 40 to 51 units against
        // 10 to 17.
        Assert.InRange(dashed.transform.position.x, 40f, 51f);
        Assert.InRange(locked.transform.position.x, 40f, 51f);

        var x = dashed.transform.position.x;
        Frames(10, () => dashed.Move(Vector3.left));
        // Once the dash has decayed, Move is expected to work again and shift the motor more than
        // 5 units left in 10 frames.
        Assert.True(dashed.transform.position.x < x - 5);
    }

    [Fact]
    public void OneWayGroundIsPassedFromBelowAndStoodOnFromAbove()
    {
        var ground = Add<Ground>("Ground");
        ground.gameObject.layer = Obstacles;
        ground.GetComponent<EdgeCollider2D>().points = new[] { new Vector2(-3, 0), new Vector2(3, 0) };
        var jumper = Motor(0, -2);
        var faller = Motor(2, 1);

        Frames(20, () => jumper.Move(Vector3.up));
        // Moving up from below, the jumper is expected to pass through the edge at y 0.
        Assert.True(jumper.transform.position.y > 5);

        Frames(120);
        // Falling from y 1, the faller is expected to stand at y 0.5 above the edge.
        Assert.InRange(faller.transform.position.y, 0.49f, 0.51f);
    }

    [Fact]
    public void PlayfieldKeepsTheMotorInside()
    {
        var motor = Motor(0, 0, 1);
        Frames(1);
        motor.Dash(Vector3.right);
        Frames(90);
        // With the playfield at ±1, the dash is expected to stop before x 1 and the motor to end
        // near the bottom edge.
        Assert.InRange(motor.transform.position.x, 0.85f, 1f);
        Assert.InRange(motor.transform.position.y, -1f, -0.85f);
    }

    [Fact]
    public void ToGridSnapsEveryEdgeCollider()
    {
        var ground = Add<Ground>("Ground");
        var second = ground.gameObject.AddComponent<EdgeCollider2D>();
        ground.GetComponent<EdgeCollider2D>().points = new[] { new Vector2(1.1f, -0.3f), new Vector2(2.2f, 0.9f) };
        second.points = new[] { new Vector2(-0.1f, 0.13f), new Vector2(3f, 0.4f) };

        ground.ToGrid();
        // Points are expected to round to the nearest quarter: 1.1 to 1, -0.3 to -0.25, 2.2 to
        // 2.25, 0.13 to 0.25 and 0.4 to 0.5.
        Assert.Equal(new[] { new Vector2(1, -0.25f), new Vector2(2.25f, 1) }, ground.GetComponent<EdgeCollider2D>().points);
        Assert.Equal(new[] { new Vector2(0, 0.25f), new Vector2(3, 0.5f) }, second.points);
    }
}
