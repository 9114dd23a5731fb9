using System;
using System.Collections.Generic;
using System.IO;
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
