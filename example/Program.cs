// The start: registers the scenes, starts in TitleScreen, then reads one command a line on
// standard input and prints what the screen shows. It ends at the end of its input or when the
// game quits.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.Rendering.Universal;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
    static readonly string[] Buttons =
    {
        "LoadLevelSelect", "LoadTitleScreen", "ShowTitleScreen", "StartGame", "ShowOptionsScreen",
        "ShowLeaderboardScreen", "PauseGame", "ResumeGame", "RestartGame", "QuitGame", "SaveGameData",
        "ResetLeaderboard", "Unclip",
    };

    static readonly string Help = "commands, one a line:\n"
        + "  keys K ...   hold these keys from the next frame on (W A S D Space P); keys alone lets go\n"
        + "  frames N     run N frames of 1/60 s\n"
        + "  click NAME   press a button: " + string.Join(" ", Buttons) + "\n"
        + "  volume V     move the options volume slider to V\n"
        + "  show         print the screen";

    public static void Main()
    {
        Scenes.Register();
        SceneManager.LoadScene("TitleScreen");
        EngineLoop.Tick();
        string line;
        // The quit flag is tested before reading, so no further line is read once a command has
        // quit the game. End of input gives null and ends the loop.
        while (!EngineLoop.QuitRequested && (line = Console.ReadLine()) != null)
        {
            string output = Run(line);
            if (output != "") Console.WriteLine(output);
        }
    }

    /// <summary>Carries out one command and returns what it prints.</summary>
    public static string Run(string line)
    {
        // Runs of spaces count as one separator. A blank line gives no words and prints nothing.
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return "";
        // The argument is null unless there are exactly two words, so frames, click and volume
        // with missing or extra words fall through to the help text.
        string argument = words.Length == 2 ? words[1] : null;
        switch (words[0])
        {
            case "keys":
                var keys = new List<KeyCode>();
                foreach (string word in words.Skip(1))
                {
                    // Names match in any case. IsDefined rejects numeric strings such as 999,
                    // which TryParse accepts but which name no key. One bad name drops the whole
                    // command and leaves the held keys as they were.
                    if (!Enum.TryParse(word, true, out KeyCode key) || !Enum.IsDefined(key)) return Help;
                    keys.Add(key);
                }
                // With no names the list is empty, which lets go of every key.
                Input.Hold(keys);
                return "";
            case "frames" when int.TryParse(argument, out int count) && count >= 0:
                // The loop stops once a frame quits the game, so the remaining frames are not run.
                for (int i = 0; i < count && !EngineLoop.QuitRequested; i++) EngineLoop.Tick();
                return EngineLoop.QuitRequested ? "quit" : "";
            case "click" when Buttons.Contains(argument):
                // Unclip is a PlayerController method and the rest are UIManager methods. Each
                // name is a public method with no parameters, called by reflection.
                MonoBehaviour target = argument == "Unclip" ? Find<PlayerController>().FirstOrDefault() : Find<UIManager>().FirstOrDefault();
                if (target == null) return "no " + argument + " button here";
                target.GetType().GetMethod(argument).Invoke(target, null);
                return EngineLoop.QuitRequested ? "quit" : "";
            case "volume" when float.TryParse(argument, NumberStyles.Float, CultureInfo.InvariantCulture, out float volume):
                UIManager ui = Find<UIManager>().FirstOrDefault();
                if (ui == null) return "no volume slider here";
                ui.volumeSlider.value = volume;
                // SetVolume gets the value read back from the slider, not the raw argument.
                ui.SetVolume(ui.volumeSlider.value);
                return "";
            case "show" when words.Length == 1:
                return Show();
            default:
                return Help;
        }
    }

    /// <summary>The first component of type T of each object in the active scene, active or not.</summary>
    public static List<T> Find<T>() => EngineLoop.Objects.Select(go => go.GetComponent<T>()).Where(c => c != null).ToList();

    /// <summary>
    /// One pip per flag: true, true, false gives ●●○.
    /// </summary>
    static string Pips(IEnumerable<bool> full) => string.Concat(full.Select(f => f ? "●" : "○"));

    static string Show()
    {
        var s = new StringBuilder();
        // InvariantCulture keeps the decimal point a dot in every locale.
        s.AppendLine("scene " + SceneManager.GetActiveScene().name + string.Format(CultureInfo.InvariantCulture, "  time {0:0.00} s", Time.time));
        UIManager ui = Find<UIManager>().FirstOrDefault();
        if (ui != null)
        {
            var screens = new[] { ui.screenTitle, ui.screenInGame, ui.screenPause, ui.screenWin, ui.screenOptions, ui.screenLeaderboard, ui.screenGameOver };
            s.AppendLine("screens: " + string.Join(" ", screens.Where(x => x.activeInHierarchy).Select(x => x.name)));
        }
        foreach (TextMeshProUGUI text in Find<TextMeshProUGUI>().Where(t => t.gameObject.activeInHierarchy && t.text != ""))
        {
            // Line breaks become " | ", so each text stays on one output line.
            s.AppendLine("text " + text.gameObject.name + ": " + text.text.Replace("\n", " | "));
        }
        foreach (Slider slider in Find<Slider>().Where(x => x.gameObject.activeInHierarchy))
        {
            s.AppendLine(string.Format(CultureInfo.InvariantCulture, "slider {0}: {1:0.00}", slider.gameObject.name, slider.value));
        }
        InGameUIController hud = Find<InGameUIController>().FirstOrDefault();
        if (hud != null) s.AppendLine("health " + Pips(hud.healthPips.Select(p => p.sprite == hud.fullShellSprite)));
        // Stars are printed only while the win screen is shown.
        if (ui != null && ui.screenWin.activeInHierarchy) s.AppendLine("stars " + Pips(ui.starImages.Select(p => p.sprite == ui.fullStarSprite)));
        foreach (PlayerController player in Find<PlayerController>())
        {
            var body = player.GetComponent<Rigidbody>();
            s.AppendLine("player " + player.transform.position + " velocity " + body.linearVelocity + " score " + player.GetComponent<PlayerCollisionFX>().currentScore);
        }
        foreach (Camera camera in Find<Camera>())
        {
            // This maps the 0..360 euler z to -180..180, so 350 prints as -10.0.
            float roll = Mathf.DeltaAngle(0, camera.transform.eulerAngles.z);
            s.AppendLine(string.Format(CultureInfo.InvariantCulture, "camera {0} fov {1:0.0} roll {2:0.0}", camera.transform.position, camera.fieldOfView, roll));
        }
        foreach (GameObject enemy in EngineLoop.Objects.Where(o => o.CompareTag("Enemy")))
        {
            s.AppendLine("enemy " + enemy.name + " " + enemy.transform.position);
        }
        DamageFXTrigger flash = Find<DamageFXTrigger>().FirstOrDefault();
        WaterPulseAnimation pulse = Find<WaterPulseAnimation>().FirstOrDefault();
        if (flash != null && pulse != null && pulse.environmentVolume.profile.TryGet(out LensDistortion lens))
        {
            s.AppendLine(string.Format(CultureInfo.InvariantCulture, "flash {0:0.00} lens {1:0.000}", flash.damageVolume.weight, lens.intensity.value));
        }
        // Instantiate names its copies with a (Clone) suffix. Grouping by the bare name turns two
        // RockImpact(Clone) objects into "RockImpact x2".
        var spawned = EngineLoop.Objects.Where(o => o.name.EndsWith("(Clone)")).GroupBy(o => o.name.Replace("(Clone)", ""));
        if (spawned.Any()) s.AppendLine("effects spawned: " + string.Join(", ", spawned.Select(g => g.Key + " x" + g.Count())));
        foreach (LevelStarDisplay pedestal in Find<LevelStarDisplay>())
        {
            s.AppendLine("pedestal " + pedestal.levelSceneName + " " + Pips(pedestal.starModels.Select(m => m.activeSelf)));
        }
        // This drops the last line break, which WriteLine in Main adds back.
        return s.ToString().TrimEnd();
    }
}
