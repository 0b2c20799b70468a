/*
 * Checks enemy hits and enemy motion. The health tests place the player against an enemy, advance
 * frames and count full HUD pips through FullPips. The motion tests let the player enter the eel's
 * zone and then turn the player off. They then step one frame at a time, advancing stage counters
 * as each enemy reaches its turning points in order.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Enemy hits in both levels, and how each enemy moves.</summary>
public class EnemyTests
{
    /// <summary>
    /// Counts the pips whose sprite is the full shell sprite; a pip with any other sprite counts as
    /// emptied.
    /// </summary>
    static int FullPips(Game game)
    {
        var hud = game.Find<InGameUIController>();
        return hud.healthPips.Count(p => p.sprite == hud.fullShellSprite);
    }

    [Fact]
    public void Level1HitEmptiesAPipFlashesIgnoresTouchesWhileInvincibleAndFiveEndTheGame()
    {
        using var game = new Game("Level1");
        var flash = game.Find<DamageFXTrigger>().damageVolume;
        // The eel, solid here, stands still until its zone is entered; the current pushes the
        // player into its back.
        game.Place(5, 0, 38.99f);
        float peak = 0;
        // 18 frames, 0.3 s, are sampled one at a time to catch the peak of the damage volume's
        // weight.
        for (int i = 0; i < 18; i++)
        {
            game.Run("frames 1");
            peak = Math.Max(peak, flash.weight);
        }
        Assert.Contains("health ●●●●○", game.Show);
        Assert.Equal(1, game.Spawned("HitFX"));
        Assert.InRange(peak, 0.5f, 1f);
        game.Seconds(0.5f);
        Assert.Equal(0f, flash.weight);

        game.Place(5, 0, 38.99f);
        game.Seconds(0.3f);
        // This touch comes within a second of the hit, inside the invincible time, so four pips
        // stay full.
        Assert.Equal(4, FullPips(game));

        // Each pass waits 0.8 s and then touches for 0.3 s, so hits land 1.1 s apart and each one
        // empties one more pip.
        for (int hit = 2; hit <= 5; hit++)
        {
            game.Seconds(0.8f);
            game.Place(5, 0, 38.99f);
            game.Seconds(0.3f);
            Assert.Equal(5 - hit, FullPips(game));
        }
        Assert.Contains("screens: GameOver", game.Show);
        Assert.Equal(0f, Time.timeScale);
    }

    [Fact]
    public void Level2TriggerHitEmptiesAPipAndTheLastRestartsTheLevel()
    {
        using var game = new Game("Level2");
        GameObject firstPlayer = game.Player;
        for (int hit = 1; hit <= 5; hit++)
        {
            game.Place(5, 0, 40);
            game.Run("frames 2");
            // The fifth hit restarts the level, so its pips are checked after the loop against a
            // full five.
            if (hit < 5) Assert.Equal(5 - hit, FullPips(game));
            game.Place(0, 0, 36);
            game.Seconds(1.1f);
        }
        Assert.Equal("Level2", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        Assert.NotSame(firstPlayer, game.Player);
        Assert.Equal(5, FullPips(game));
        Assert.Equal(1f, Time.timeScale);
    }

    /// <summary>
    /// Compares rotations by the absolute dot product, because q and -q are the same rotation;
    /// 0.9999 allows about 1.6 degrees of difference.
    /// </summary>
    static bool Near(Quaternion a, Quaternion b) => Math.Abs(a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w) > 0.9999f;

    [Fact]
    public void EelWaitsBlinksAndMovesWhileClamFishAndMaboiRunTheirCycles()
    {
        using var game = new Game("Level1");
        Transform eel = game.Object("Eel").transform;
        GameObject decal = game.Object("EelDecal");
        game.Seconds(1);
        Assert.Equal(5f, eel.position.x);

        game.Place(0, 0, 34);
        game.Run("frames 2");
        // Two frames inside the zone start the eel; the player is then turned off while the
        // enemies are watched.
        game.Player.SetActive(false);

        var clam = game.Find<bigAhhClam>();
        Quaternion closed = Game.Get<Quaternion>(clam, "closedAngle");
        Transform fish = game.Object("BigFish").transform, walker = game.Object("Maboi").transform;
        int blinks = 0, fishStage = 0, maboiStage = 0, clamStage = 0;
        bool decalWasOn = false;
        for (int frame = 0; frame < 1200; frame++)
        {
            game.Run("frames 1");
            // A blink is the decal turning on while the eel is still at x 5, so three blinks must
            // come before it moves.
            if (decal.activeSelf && !decalWasOn && eel.position.x == 5f) blinks++;
            decalWasOn = decal.activeSelf;
            float y = fish.position.y;
            // && binds tighter than ||, so each pair is one stage: the fish must dive to -10, rise
            // to 30 and dive to -30, in that order.
            if (fishStage == 0 && y <= -10f || fishStage == 1 && y >= 30f || fishStage == 2 && y <= -30f) fishStage++;
            if (maboiStage == 0 && walker.position.z >= 89.5f || maboiStage == 1 && walker.position.z <= 70.5f) maboiStage++;
            Quaternion lid = clam.highSide.transform.localRotation;
            if (clamStage == 0 && Near(lid, closed) || clamStage == 1 && Near(lid, Quaternion.identity)) clamStage++;
        }
        Assert.Equal(3, blinks);
        Assert.InRange(eel.position.x, -30.5f, -30f);
        Assert.Equal(3, fishStage);
        Assert.Equal(2, maboiStage);
        Assert.Equal(2, clamStage);

        // Each cycle opens back to the same spot.
        float opened = clam.transform.position.z;
        game.Seconds(20);
        Assert.Equal(opened, clam.transform.position.z, 2);
    }

    [Fact]
    public void LoopingEelEnteredAgainAfterALegStaysBetweenItsLimits()
    {
        using var game = new Game("Level1");
        game.Find<EnemyAttack>().doLoop = true;
        Transform eel = game.Object("Eel").transform;
        float farthest = 0;
        // The player enters the zone twice, and each entry is followed by 600 frames, 10 s, with
        // the player off; across both, the eel's largest absolute x must stay between 30 and 30.5.
        for (int entry = 0; entry < 2; entry++)
        {
            game.Player.SetActive(true);
            game.Place(0, 0, 34);
            game.Run("frames 2");
            game.Player.SetActive(false);
            for (int frame = 0; frame < 600; frame++)
            {
                game.Run("frames 1");
                farthest = Math.Max(farthest, Math.Abs(eel.position.x));
            }
        }
        Assert.InRange(farthest, 30f, 30.5f);
    }
}
