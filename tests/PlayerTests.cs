/*
 * Checks player movement in Level1 through held keys and the controller's private fields, read
 * with Game.Get. Steering and the air push are judged by position and velocity. The charged jump
 * is judged by the squash scale, the swapped colliders and the launch velocity, and Unclip by
 * where it leaves the player.
 */
using TMPro;
using UnityEngine;
using Xunit;

/// <summary>Steering, the charged jump, the ramp, ground and air, and Unclip.</summary>
public class PlayerTests
{
    [Fact]
    public void DAndASteerAlongXAndWPushesForwardInTheAir()
    {
        using var game = new Game("Level1");
        game.Run("keys D");
        game.Seconds(1);
        Assert.True(game.Player.transform.position.x > 2f);
        Assert.Equal("00:01", game.Find<InGameUIController>().timerText.text);

        game.Run("keys A");
        game.Seconds(0.5f);
        Assert.True(game.Velocity.x < 0f);

        game.Run("keys");
        game.Place(0, 4, 5);
        game.Seconds(0.6f);
        float before = game.Velocity.z;
        game.Run("keys W");
        game.Seconds(0.5f);
        // The current alone adds 0.5 in half a second; W in the air adds airSpeed 5 on top.
        Assert.InRange(game.Velocity.z - before, 2.5f, 3.5f);
    }

    [Fact]
    public void HeldSpaceSquashesAndReleaseLaunchesInProportionToTheCharge()
    {
        using var game = new Game("Level1");
        var controller = game.Find<PlayerController>();
        Transform thickness = Game.Get<Transform>(controller, "thicknessJoint");
        Collider normal = game.Player.GetComponent<Collider>();
        Collider squashed = game.Player.GetComponent<MeshCollider>();

        // Holds Space for the given seconds and checks the squash. It also checks that the normal
        // collider has become a trigger while the mesh collider stays solid. It then releases and
        // returns the vertical speed three frames later.
        float Launch(float charge, float squash)
        {
            game.Run("keys Space");
            game.Seconds(charge);
            Assert.InRange(thickness.localScale.x, squash - 0.005f, squash + 0.005f);
            Assert.True(normal.isTrigger);
            Assert.False(squashed.isTrigger);
            game.Run("keys");
            game.Run("frames 3");
            return game.Velocity.y;
        }

        // A 2.5 s hold gives the full squash of 1.15; a 1 s hold gives 1.075, halfway from 1, and
        // about half the launch.
        float full = Launch(2.5f, 1.15f);
        Assert.InRange(full, 0.9f, 1.0f);
        // 1.1 s after release the stage is back at 0, the scale at 1 and the colliders swapped
        // back.
        game.Seconds(1.1f);
        Assert.Equal(0, Game.Get<int>(controller, "propulsionStage"));
        Assert.Equal(1f, thickness.localScale.x, 3);
        Assert.False(normal.isTrigger);
        Assert.True(squashed.isTrigger);

        game.Seconds(2.5f);
        float half = Launch(1f, 1.075f);
        Assert.InRange(half, 0.4f, 0.5f);
    }

    [Fact]
    public void LaunchInsideTheRampGoesAlongItsForwardAxisScaledByRampSpeed()
    {
        using var game = new Game("Level1");
        game.Place(0, 0, 17);
        game.Run("keys Space");
        game.Seconds(1f);
        float forwardBefore = game.Velocity.z;
        game.Run("keys");
        game.Run("frames 3");
        // Half charge times rampSpeed 5 along a ramp tilted up 30 degrees.
        Assert.InRange(game.Velocity.y, 1.1f, 1.3f);
        // The 2.5 splits along the 30 degree tilt: sin 30 times 2.5 gives 1.25 upward and cos 30
        // times 2.5 about 2.17 forward.
        Assert.InRange(game.Velocity.z - forwardBefore, 2.0f, 2.3f);
    }

    [Fact]
    public void LeavingTheGroundMakesTheBodyAirborneOnlyAfterHalfASecond()
    {
        using var game = new Game("Level1");
        var controller = game.Find<PlayerController>();
        game.Place(0, 3, 5);
        game.Seconds(0.4f);
        // Dropped from y 3, the body is not yet airborne at 0.4 s but is by 0.6 s, and it has
        // landed 3 s later.
        Assert.False(Game.Get<bool>(controller, "airborne"));
        game.Seconds(0.2f);
        Assert.True(Game.Get<bool>(controller, "airborne"));
        game.Seconds(3f);
        Assert.False(Game.Get<bool>(controller, "airborne"));
    }

    [Fact]
    public void UnclipMovesThePlayerOutOfABoxItOverlaps()
    {
        using var game = new Game("Level1");
        game.Place(6f, 0, 5);
        // Half of 1.15 inside the face at 6 gives 5.425, the expected x; the click must print
        // nothing.
        Assert.Equal("", game.Run("click Unclip"));
        // The right wall's inner face is at x 6; the widest collider is 1.15 across.
        Assert.InRange(game.Player.transform.position.x, 5.4f, 5.43f);
    }
}
