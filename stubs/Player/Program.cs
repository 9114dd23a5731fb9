// Plain stand-in for the host program (the Unity player): points the data folders, runs the frame loop and reads
// one command a line on standard input: wait <seconds>, quit.
using System;
using System.Globalization;
using System.IO;
using UnityEngine;

static class Program
{
    static int Main(string[] args)
    {
        string root = args.Length > 0 ? args[0] : Directory.GetCurrentDirectory();
        Engine.DataPath = Path.Combine(root, "Assets");
        Engine.PersistentDataPath = Path.Combine(root, ".persistent");
        Engine.Step();
        string line;
        while ((line = Console.In.ReadLine()) != null)
        {
            string[] words = line.Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) continue;
            if (words[0] == "quit") break;
            if (words[0] == "wait") Engine.Run(float.Parse(words[1], CultureInfo.InvariantCulture));
            else Console.WriteLine("unknown command: " + words[0]);
        }
        Engine.Quit();
        return 0;
    }
}
