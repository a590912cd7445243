// A fresh game for one test: the player's own scene in its own data folder, driven by the player's commands.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public sealed class Game : IDisposable
{
    public readonly string DataPath = Directory.CreateTempSubdirectory("lab").FullName;

    /// <summary>Errors the test expects the game to log; any other logged error fails the test.</summary>
    public int ExpectedErrors;

    /// <summary>Saved values to start from, as PlayerPrefs keys and values (e.g. "Inventory3", 500).</summary>
    public Game(params (string key, object value)[] saved)
    {
        if (saved.Length > 0)
        {
            File.WriteAllLines(Path.Combine(this.DataPath, "PlayerPrefs.txt"), saved.Select(s => s.key + "\t" + s.value));
        }
        Application.persistentDataPath = this.DataPath;
        EngineHost.SetScreen(480, 800, 160);
        LabScene.Build();
        Commands.Frames(30);
    }

    public static string Field(int id) { return "Inventory" + id; }

    public void Run(params string[] lines) { foreach (var line in lines) Commands.Run(line); }
    public string Text(string path) { return Commands.Find<Text>(path)?.text; }
    public bool Shows(string path) { return Commands.Find<Behaviour>(path) != null; }
    public int Inventory(int field) { return InventorySystem.Instance.ReadValue(field); }
    public string State { get { return GameManager.Instance.StateMachine.CurrentState.GetName(); } }
    public bool Logged(string part) { return EngineHost.Log.Any(line => line.Contains(part)); }

    /// <summary>Waits, a frame at a time up to the limit, until the condition holds.</summary>
    public bool WaitFor(Func<bool> condition, float seconds = 30f)
    {
        for (int frame = 0; frame < seconds * 60; frame++)
        {
            if (condition()) return true;
            Commands.Frames(1);
        }
        return condition();
    }

    /// <summary>Taps where the character will be when an arrow from the hero reaches it.</summary>
    public void Shoot(GameCharacter target)
    {
        var body = target.GetComponent<Rigidbody>();
        var hero = GameObject.Find("HeroStandingPoint").transform.position;
        var aim = target.transform.position;
        for (int i = 0; i < 3; i++) aim = target.transform.position + body.velocity * ((aim - hero).magnitude / 150f);
        var point = GameManager.Instance.mainCamera.WorldToScreenPoint(aim);
        EngineHost.Tap(point.x, point.y);
        Commands.Frames(1);
    }

    public void Dispose()
    {
        int errors = EngineHost.ErrorCount;
        EngineHost.Unload();
        StandInStore.Pays = false;
        Directory.Delete(this.DataPath, true);
        Assert.Equal(this.ExpectedErrors, errors);
    }
}
