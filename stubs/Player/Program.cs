// Plain stand-in for the host program (the Unity player): points the data folders, creates the first scene's object,
// runs the frame loop and reads
// one command a line on standard input (see Device): screen, click <path>, drag <path> <dx> <dy>, input <path> <text>,
// wait <seconds>, quit.
using System;
using System.IO;
using UnityEngine;

static class Program
{
    static int Main(string[] args)
    {
        string root = args.Length > 0 ? args[0] : Directory.GetCurrentDirectory();
        Engine.DataPath = Path.Combine(root, "Assets");
        Engine.PersistentDataPath = Path.Combine(root, ".persistent");
        // The first scene holds one object, InitManager, which builds everything else.
        new GameObject("InitManager").AddComponent<InitManager>();
        Engine.Step();
        Device.Run(Console.In, Console.Out);
        Engine.Quit();
        return 0;
    }
}
