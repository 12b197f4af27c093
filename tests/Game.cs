using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The example's scene, played by commands as the host plays it, with its own data folder and
/// the log kept; a script exception fails the test.
/// </summary>
public sealed class Game : IDisposable
{
    static readonly string DataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Environment.ProcessId);
    static readonly CrossSellMockServer Server = new CrossSellMockServer();

    public readonly GameScene Scene;
    public readonly StringWriter Output = new StringWriter();
    public readonly List<string> Log = new List<string>();
    readonly List<string> m_exceptions = new List<string>();

    [ModuleInitializer]
    internal static void UseTestDataFolder()
    {
        Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", DataPath);
        Debug.writer = null;
    }

    /// <summary>A new start; without keepData the saved data of earlier games is gone.</summary>
    public Game(bool keepData = false)
    {
        if (!keepData && Directory.Exists(DataPath)) { Directory.Delete(DataPath, true); }
        Application.logMessageReceived += Record;
        Scene = new GameScene(Server.ConfigUrl, Output);
    }

    void Record(string message, string stack, LogType type)
    {
        Log.Add(message);
        if (type == LogType.Exception) { m_exceptions.Add(message); }
    }

    public static string Data(string file) { return Path.Combine(DataPath, file); }

    public Game Run(params string[] commands)
    {
        foreach (string command in commands) { Scene.Run(command); }
        return this;
    }

    /// <summary>Starts a round past the title and the cross-sell ad.</summary>
    public Game Round()
    {
        Run("wait 1.5");
        if (Character.m_eState == CGAME_STATE.AD) { Run("tap ad_close"); }
        return this;
    }

    public Character Character { get { return Scene.Character; } }
    public Rigidbody2D Body { get { return Scene.Car.GetComponent<Rigidbody2D>(); } }
    public string Popup { get { return Scene.GameMgr.shownPopup?.name; } }
    public bool Logged(string text) { return Log.Any(line => line.Contains(text)); }

    public GameObject Find(string name)
    {
        return Host.SceneObjects.First(go => go.name == name && go.activeInHierarchy);
    }

    public string Label(string name)
    {
        return Host.SceneObjects.First(go => go.name == name && go.GetComponent<OLabel>() != null && go.activeInHierarchy).GetComponent<TextMesh>().text;
    }

    public void Dispose()
    {
        Application.logMessageReceived -= Record;
        Assert.Empty(m_exceptions);
    }
}
