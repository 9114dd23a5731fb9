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
    /// port answering from serverData, and runs it until the start window is up.
    /// </summary>
    protected void Boot(string serverData)
    {
        Server = new GameServer(serverData, 0).Start();
        new GameObject("InitManager").AddComponent<InitManager>();
        // config.json names port 8080; this server took a free port.
        SingletonBehaviour<HttpBehaviour>.instance.urls = new[] { Server.BaseUrl };
        Engine.Run(3f);
    }

    public virtual void Dispose()
    {
        if (Server != null) Server.Dispose();
        Application.logMessageReceived -= Keep;
        Engine.Reset();
        if (Directory.Exists(Persistent)) Directory.Delete(Persistent, true);
    }
}
