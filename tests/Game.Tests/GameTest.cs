using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json.Nodes;
using GameServerStandIn;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts the engine afresh: the repository's Assets folder, an empty persistent folder, no tables loaded, and the log
/// kept in <see cref="Logs"/>.
/// </summary>
public abstract class GameTest : IDisposable
{
    public static readonly string RepoRoot = FindRoot();
    protected readonly List<string> Logs = new List<string>();
    protected readonly string Persistent = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

    protected GameTest()
    {
        Engine.Reset();
        // The tables stay loaded between tests unless dropped.
        ResTableContainer.Reset();
        Engine.DataPath = Path.Combine(RepoRoot, "Assets");
        Engine.PersistentDataPath = Persistent;
        Application.logMessageReceived += Keep;
    }

    void Keep(string message, string stack, LogType type)
    {
        Logs.Add(type == LogType.Log ? message : type + ": " + message);
    }

    static string FindRoot()
    {
        string dir = AppContext.BaseDirectory;
        while (!File.Exists(Path.Combine(dir, "Assembly-CSharp.csproj"))) dir = Path.GetDirectoryName(dir);
        return dir;
    }

    /// <summary>The server stand-in of <see cref="Boot"/>.</summary>
    protected GameServer Server;

    /// <summary>
    /// Starts the game as the Player does (InitManager on the first object) against a server stand-in on a free
    /// port answering from serverData, and runs it until the start window is up. Extra prefabs (name → JSON) go
    /// beside the shipped ones, in a copy of the Assets folder.
    /// </summary>
    protected void Boot(string serverData, IDictionary<string, string> prefabs = null)
    {
        if (prefabs != null)
        {
            string assets = Path.Combine(Persistent, "Assets");
            Copy(Path.Combine(RepoRoot, "Assets"), assets);
            foreach (KeyValuePair<string, string> p in prefabs)
                File.WriteAllText(Path.Combine(assets, "Resources", "art", p.Key + ".prefab"), p.Value);
            Engine.DataPath = assets;
        }
        Server = new GameServer(serverData, 0).Start();
        new GameObject("InitManager").AddComponent<InitManager>();
        // config.json names port 8080; this server took a free port.
        SingletonBehaviour<HttpBehaviour>.instance.urls = new[] { Server.BaseUrl };
        Engine.Run(3f);
    }

    /// <summary>The server's data folder of <see cref="EnterMain"/>: a copy of stubs/GameServer/data.</summary>
    protected string Data;
    /// <summary>What the server of <see cref="EnterMain"/> answered, a line a request ("200 url er dr").</summary>
    protected readonly List<string> Served = new List<string>();

    /// <summary>
    /// The README's start on the shipped files: boots against a copy of stubs/GameServer/data (a test changes it
    /// first through <see cref="Answer"/>, in the setup it passes), closes the notice (the SDK login), enters the zone
    /// and runs until the main window is up. folder names another shipped data folder (newplayer: the nickname window);
    /// prefabs go beside the shipped ones as in <see cref="Boot"/>.
    /// </summary>
    protected void EnterMain(Action setup = null, string folder = "data", IDictionary<string, string> prefabs = null)
    {
        Data = Path.Combine(Persistent, "data");
        Copy(Path.Combine(RepoRoot, "stubs", "GameServer", folder), Data);
        if (setup != null) setup();
        Boot(Data, prefabs);
        Server.Log = line => { lock (Served) Served.Add(line); };
        Assert.True(Click("ui_win_notice/CloseBtn"));
        Engine.Run(2f);
        Assert.True(Click("Zone/gotoGame"));
        Engine.Run(3f);
    }

    /// <summary>Writes the server's answer to url into <see cref="Data"/>.</summary>
    protected void Answer(string url, string json)
    {
        File.WriteAllText(Path.Combine(Data, url + ".json"), json);
    }

    /// <summary>Replaces from by to in the server's answer to url, for the test's own case.</summary>
    protected void Change(string url, string from, string to)
    {
        string file = Path.Combine(Data, url + ".json");
        string json = File.ReadAllText(file);
        Assert.Contains(from, json);
        File.WriteAllText(file, json.Replace(from, to));
    }

    /// <summary>Changes the "obj" of the server's answer to url, for the test's own case.</summary>
    protected void Change(string url, Action<JsonNode> change)
    {
        JsonNode node = JsonNode.Parse(File.ReadAllText(Path.Combine(Data, url + ".json")));
        change(node["obj"]);
        Answer(url, node.ToJsonString());
    }

    protected static string Sprite(string path)
    {
        return GameObject.Find(path).GetComponent<UISprite>().spriteName;
    }

    protected static string Label(string path)
    {
        return GameObject.Find(path).GetComponent<UILabel>().text;
    }

    /// <summary>Touches the object as the Player's click does; false when the touch does not reach it.</summary>
    protected static bool Click(string path)
    {
        GameObject go = GameObject.Find(path);
        Assert.True(go != null, path + " not found");
        return UICamera.Click(go);
    }

    /// <summary>The window UIController shows now.</summary>
    protected static UIManager Window
    {
        get { return SingletonBehaviour<UIController>.instance.uiManager; }
    }

    static void Copy(string from, string to)
    {
        foreach (string dir in Directory.GetDirectories(from, "*", SearchOption.AllDirectories))
            Directory.CreateDirectory(dir.Replace(from, to));
        Directory.CreateDirectory(to);
        foreach (string file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
            File.Copy(file, file.Replace(from, to));
    }

    public virtual void Dispose()
    {
        if (Server != null) Server.Dispose();
        Application.logMessageReceived -= Keep;
        Engine.Reset();
        if (Directory.Exists(Persistent)) Directory.Delete(Persistent, true);
    }
}
