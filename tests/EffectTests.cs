/*
 * Checks Level1's visual feedback by playing the scene through the Game helper. Time moves on with
 * Seconds, which runs seconds times 60 frames, and the player is moved with Place or with held
 * keys. Each test then reads component state: field of view, particle rates, volume weights and
 * the count of spawned clones. Most expected values are formulas in the current speed, so they
 * hold for whatever speed the run reaches.
 */
using System;
using UnityEngine;
using UnityEngine.Rendering.Universal;
using Xunit;

/// <summary>The camera, the speed effects, the water pulse and the player's contact effects.</summary>
public class EffectTests
{
    [Fact]
    public void CameraKeepsUpRisesRollsAgainstXAndWidensWithSpeed()
    {
        using var game = new Game("Level1");
        Transform rig = game.Object("CameraRig").transform;
        Camera camera = game.Find<Camera>();
        game.Seconds(8);
        // Starting 8 behind with a tolerance of 2, the camera is never more than 10 behind.
        Assert.InRange(rig.position.z - game.Player.transform.position.z, -10.01f, -9.9f);
        // The bound is 60 plus 2 times 6, so the field of view must pass 72 degrees.
        Assert.True(camera.fieldOfView > 60f + 2f * 6f);

        float startY = rig.position.y;
        game.Place(0, 4, game.Player.transform.position.z);
        game.Seconds(0.5f);
        Assert.True(rig.position.y > startY + 1f);

        game.Run("keys D");
        game.Seconds(2);
        // DeltaAngle maps the 0 to 360 euler angle into -180 to 180, so a roll stored as 355 reads
        // as -5.
        float roll = Mathf.DeltaAngle(0, camera.transform.eulerAngles.z);
        // Steering right makes x positive and the roll negative: with x at 4 the roll must lie
        // between -9 and -5.
        Assert.InRange(roll, -2f * game.Player.transform.position.x - 1f, -5f);
    }

    [Fact]
    public void SpeedDrivesTrailParticlesGodRaysLightAndWallCurrent()
    {
        using var game = new Game("Level1");
        var speed = game.Find<GlobalFXSpeedManager>();
        Assert.Equal(0f, speed.speedTrailParticle.emission.rateOverTime);
        float lightZ = speed.directionalLight.position.z;
        game.Seconds(7);
        float v = speed.currentSpeed;
        Assert.Equal(game.Velocity.magnitude, v, 2);
        // Mathf.Lerp clamps its fraction, so the expected rate is 0 up to speed 5 and 50 from
        // speed 10; at speed 7.5 it is 25.
        Assert.Equal(Mathf.Lerp(0, 50, (v - 5f) / 5f), speed.speedTrailParticle.emission.rateOverTime, 2);
        Assert.Equal(0.2f + v * 0.5f, speed.environmentParticles[1].main.simulationSpeed, 2);
        Assert.Equal(1f + v * 0.3f, speed.godRays.main.simulationSpeed, 2);
        Assert.True(speed.directionalLight.position.z < lightZ - 7f);
        Vector4 current = game.Object("LeftWall").GetComponent<Renderer>().material.GetVector("_BubbleDistortionSpeed");
        Assert.InRange(current.y, -0.2f - v - 0.05f, -0.2f - v + 0.05f);
    }

    [Fact]
    public void WaterPulseStaysBetweenItsTwoIntensities()
    {
        using var game = new Game("Level1");
        game.Find<WaterPulseAnimation>().environmentVolume.profile.TryGet(out LensDistortion lens);
        float low = 0, high = -1;
        // 300 frames are five seconds; low starts at 0 and high at -1, so the first samples below
        // and above them take their place.
        for (int i = 0; i < 300; i++)
        {
            game.Run("frames 1");
            low = Math.Min(low, lens.intensity.value);
            high = Math.Max(high, lens.intensity.value);
        }
        Assert.InRange(low, -0.15f, -0.149f);
        Assert.InRange(high, -0.051f, -0.05f);
    }

    [Fact]
    public void CollectibleScoresAndBurstsAndRockFlashesWithItsImpact()
    {
        using var game = new Game("Level1");
        var fx = game.Find<PlayerCollisionFX>();
        game.Seconds(5);
        Assert.Equal(1, fx.currentScore);
        Assert.Equal(1, game.Spawned("CollectBurst"));
        Assert.DoesNotContain(EngineLoop.Objects, o => o.name == "Pearl" && o.transform.position.z == 10);

        game.Place(-3, 0, 24);
        float flash = 0;
        for (int i = 0; i < 90; i++)
        {
            game.Run("frames 1");
            flash = Math.Max(flash, game.Find<DamageFXTrigger>().damageVolume.weight);
        }
        // A precision of 1 rounds to one decimal, so within these 90 frames the peak weight must
        // reach about 1.
        Assert.Equal(1f, flash, 1);
        // Each of the player's two colliders enters the rock.
        Assert.True(game.Spawned("RockImpact") > 0);
        Assert.Equal(0, game.Spawned("SandImpact"));
    }

    [Fact]
    public void FastHitSpawnsOneImpactPerTwoSecondsAndGroundContactPlaysUntilASecondAfterLeaving()
    {
        using var game = new Game("Level1");
        ParticleSystem contact = game.Object("ContactFX").GetComponent<ParticleSystem>();
        game.Run("frames 2");
        Assert.True(contact.isPlaying);

        // The speed is read after the hit, so only the forward speed from the current counts.
        game.Seconds(5);
        game.Run("keys D");
        game.Seconds(1.2f);
        Assert.Equal(1, game.Spawned("ImpactFX"));
        game.Run("keys A");
        // Holding A for 1.6 s carries the player past x -5.4 yet adds no impact, because less than
        // two seconds have passed since the first.
        game.Seconds(1.6f);
        Assert.True(game.Player.transform.position.x < -5.4f);
        Assert.Equal(1, game.Spawned("ImpactFX"));
        game.Run("keys D");
        game.Seconds(1.6f);
        // Another 1.6 s, more than two seconds after the first hit, allows the second impact.
        Assert.Equal(2, game.Spawned("ImpactFX"));

        game.Run("keys");
        game.Place(0, 5, game.Player.transform.position.z);
        game.Seconds(0.9f);
        Assert.True(contact.isPlaying);
        // Lifted to y 5, the contact effect still plays at 0.9 s and has stopped by 1.1 s.
        game.Seconds(0.2f);
        Assert.False(contact.isPlaying);
    }
}
