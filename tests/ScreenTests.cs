/*
 * Checks the screens and saved data by reading what the show command prints and the values in
 * PlayerPrefs. A test reaches the finish by placing the player at z 78.99 and moves between scenes
 * with clicks, keys or Load. It then inspects timers, sliders and the time scale. Each Game uses a
 * new prefs file, so stars, best time and history start over in every test.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>The finish, the in-game HUD, the screens and buttons, and clearing the saved data.</summary>
public class ScreenTests
{
    [Fact]
    public void FinishShowsTimeRatesStarsAndSavesBestStarsTimeAndHistory()
    {
        using var game = new Game("Level1");
        game.Seconds(2);
        game.Place(-3, 0, 78.99f);
        // Half a second from z 78.99 crosses the finish; the 2 s run is the only one, so it is
        // also the best time.
        game.Seconds(0.5f);
        string screen = game.Show;
        Assert.Contains("screens: Win", screen);
        Assert.Contains("text WinTime: Time: 00:02", screen);
        Assert.Contains("text BestTime: Best: 00:02", screen);
        Assert.Contains("stars ●●●", screen);
        Assert.Equal(0f, Time.timeScale);

        // Slower or hurt runs rate lower, but the saved stars and the best time keep the best.
        var ui = game.Find<UIManager>();
        // Each call passes a time string, the same time in seconds (01:40 is 100) and a count. The
        // stars shown follow each call, while the saved stars stay at 3 and the best time at
        // 00:02.
        ui.ShowVictoryScreen("01:40", 100f, 5);
        Assert.Contains("stars ●●○", game.Show);
        ui.ShowVictoryScreen("01:20", 80f, 2);
        Assert.Contains("stars ●○○", game.Show);
        Assert.Contains("Best: 00:02", game.Show);
        Assert.Equal(3, PlayerPrefs.GetInt("Level1_Stars"));
        Assert.Contains("score -> 00:02", PlayerPrefs.GetString("ScoreHistory"));

        game.Load("LevelSelect");
        screen = game.Show;
        Assert.Contains("pedestal Level1 ●●●", screen);
        Assert.Contains("pedestal Level2 ○○○", screen);
        game.Run("click ShowLeaderboardScreen");
        Assert.Contains("BEST TIME: 00:02 |  | --- HISTORY --- |  | ", game.Show);
    }

    [Fact]
    public void TimerRunsAndStopsWhilePausedAndProgressFollowsZWithinZeroToOne()
    {
        using var game = new Game("Level1");
        var hud = game.Find<InGameUIController>();
        // 2.1 s of play reads 00:02; three paused seconds add nothing, and one more second reads
        // 00:03 for 3.1 s in all.
        game.Seconds(2.1f);
        Assert.Equal("00:02", hud.timerText.text);
        game.Run("click PauseGame");
        game.Seconds(3);
        Assert.Equal("00:02", hud.timerText.text);
        game.Run("click ResumeGame");
        game.Seconds(1);
        Assert.Equal("00:03", hud.timerText.text);

        // Progress is z over 80, clamped, so z -5 shows 0 and z 90 shows 1.
        Assert.Equal(game.Player.transform.position.z / 80f, hud.progressionSlider.value, 2);
        game.Place(0, 0, -5);
        game.Run("frames 1");
        Assert.Equal(0f, hud.progressionSlider.value);
        game.Place(0, 0, 90);
        game.Run("frames 1");
        Assert.Equal(1f, hud.progressionSlider.value);
    }

    [Fact]
    public void ScreensLeadFromTitleIntoLevel1AndThroughPauseRestartOptionsAndLeaderboard()
    {
        using var game = new Game("TitleScreen");
        Assert.Contains("screens: Title", game.Show);
        game.Run("click ShowLeaderboardScreen");
        // With a new prefs file there is no best time and no history.
        Assert.Contains("BEST TIME: None |  | --- HISTORY --- | No scores recorded yet.", game.Show);
        game.Run("click ShowOptionsScreen");
        game.Run("volume 0.3");
        Assert.Equal(0.3f, AudioListener.volume);

        game.Run("click LoadLevelSelect");
        // 300 frames, five seconds, pass before the level select scene is checked as active.
        game.Run("frames 300");
        Assert.Equal("LevelSelect", SceneManager.GetActiveScene().name);
        // The decoration spins about x at 10 degrees a second, y and z held at 55.
        Transform decoration = game.Object("Decoration").transform;
        float spin = decoration.eulerAngles.x;
        game.Seconds(2);
        Assert.Equal(spin + 20f, decoration.eulerAngles.x, 1);
        Assert.Equal(55f, decoration.eulerAngles.y, 1);
        Assert.Equal(55f, decoration.eulerAngles.z, 1);
        // Space held for two frames starts Level1 from the level select.
        game.Run("keys Space");
        game.Run("frames 2");
        game.Run("keys");
        Assert.Equal("Level1", SceneManager.GetActiveScene().name);

        game.Run("click PauseGame");
        // The trailing newline makes Pause the whole screen list, not just a prefix of it.
        Assert.Contains("screens: Pause\n", game.Show);
        Assert.Equal(0f, Time.timeScale);
        game.Run("click ResumeGame");
        Assert.Contains("screens: InGame\n", game.Show);
        Assert.Equal(1f, Time.timeScale);

        game.Seconds(1);
        game.Run("click RestartGame");
        game.Run("frames 1");
        Assert.True(game.Player.transform.position.z < 0.1f);
        // After the restart the player is back near z 0, and the volume slider still holds 0.3.
        Assert.Equal(0.3f, game.Find<UIManager>().volumeSlider.value);

        game.Place(-3, 0, 78.99f);
        game.Seconds(0.5f);
        game.Run("click ShowLeaderboardScreen");
        Assert.DoesNotContain("BEST TIME: None", game.Show);
        // Resetting the leaderboard empties both the best time and the history.
        game.Run("click ResetLeaderboard");
        Assert.Contains("BEST TIME: None |  | --- HISTORY --- | No scores recorded yet.", game.Show);
    }

    [Fact]
    public void QuitEndsTheRun()
    {
        using var game = new Game("TitleScreen");
        TextReader input = Console.In;
        TextWriter output = Console.Out;
        var printed = new StringWriter();
        try
        {
            // Program.Main reads commands from Console.In; only quit is printed, so the show after
            // QuitGame adds nothing.
            Console.SetIn(new StringReader("click QuitGame\nshow\n"));
            Console.SetOut(printed);
            Program.Main();
        }
        finally
        {
            // The console streams are restored in finally, so later tests read and print normally
            // even if Main throws.
            Console.SetIn(input);
            Console.SetOut(output);
        }
        Assert.Equal("quit", printed.ToString().Trim());
    }

    [Fact]
    public void PClearsEverySavedPref()
    {
        using var game = new Game("TitleScreen");
        PlayerPrefs.SetInt("Level1_Stars", 3);
        PlayerPrefs.SetString("ScoreHistory", "\nrun");
        PlayerPrefs.Save();
        // P held for one frame clears the prefs: the stars read 0, GameVolume is absent so the
        // default -1 comes back, and the prefs file is empty.
        game.Run("keys P");
        game.Run("frames 1");
        Assert.Equal(0, PlayerPrefs.GetInt("Level1_Stars"));
        Assert.Equal(-1f, PlayerPrefs.GetFloat("GameVolume", -1f));
        Assert.Empty(File.ReadAllText(Environment.GetEnvironmentVariable("PLAYERPREFS_FILE")));
    }
}
