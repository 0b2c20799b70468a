using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The engine's state is static, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts a scene through the start's own registration, with a prefs file of its own, and plays
/// it through the start's commands.
/// </summary>
public sealed class Game : IDisposable
{
    readonly string prefs = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid() + ".txt");

    public Game(string scene)
    {
        Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", prefs);
        EngineLoop.QuitRequested = false;
        Time.timeScale = 1f;
        Input.Hold(new KeyCode[0]);
        Scenes.Register();
        Load(scene);
    }

    public void Load(string scene)
    {
        SceneManager.LoadScene(scene);
        // Two frames hold at least one physics step, so the player rests on the ground.
        Run("frames 2");
    }

    public string Run(string command) => Program.Run(command);

    public void Seconds(float seconds) => Run("frames " + (int)Math.Round(seconds * 60));

    public T Find<T>() => Program.Find<T>().First();

    public GameObject Object(string name) => EngineLoop.Objects.First(o => o.name == name);

    public GameObject Player => Object("Player");

    public Vector3 Velocity => Player.GetComponent<Rigidbody>().linearVelocity;

    /// <summary>Puts the player at a spot at rest, as if it had rolled there.</summary>
    public void Place(float x, float y, float z)
    {
        Player.transform.position = new Vector3(x, y, z);
        Player.GetComponent<Rigidbody>().linearVelocity = Vector3.zero;
    }

    public int Spawned(string prefab) => EngineLoop.Objects.Count(o => o.name == prefab + "(Clone)");

    public string Show => Run("show");

    public static T Get<T>(object target, string field) =>
        (T)target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(target);

    public void Dispose()
    {
        Input.Hold(new KeyCode[0]);
        File.Delete(prefs);
    }
}
