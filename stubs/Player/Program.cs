// Plain stand-in for the host program (the Unity player): points the data folders, creates the first scene's object,
// runs the frame loop and reads one command a line on standard input (see Device): screen, click <path>,
// drag <path> <dx> <dy>, input <path> <text>, wait <seconds>, quit.
// Arguments: [folder holding Assets/] [--scene <behaviour>]; the game's scene holds InitManager, the project's test
// scenes one test behaviour each (TestRand, TestQuaternion, testAwake, ...).
using System;
using System.IO;
using UnityEngine;

static class Program
{
    static int Main(string[] args)
    {
        string root = Directory.GetCurrentDirectory();
        string scene = "InitManager";
        for (int i = 0; i < args.Length; i++)
            if (args[i] == "--scene" && i + 1 < args.Length) scene = args[++i];
            else root = args[i];
        Engine.DataPath = Path.Combine(root, "Assets");
        Engine.PersistentDataPath = Path.Combine(root, ".persistent");
        Type first = typeof(InitManager).Assembly.GetType(scene);
        if (first == null || !typeof(MonoBehaviour).IsAssignableFrom(first))
        {
            Console.Error.WriteLine("no behaviour named " + scene);
            return 1;
        }
        // The game's first scene holds one object, InitManager, which builds everything else.
        new GameObject(scene).AddComponent(first);
        Engine.Step();
        Device.Run(Console.In, Console.Out);
        Engine.Quit();
        return 0;
    }
}
