// Plain stand-in for the game server: the console entry (see README).
using System;
using System.Threading;

namespace GameServerStandIn
{
    static class Program
    {
        static int Main(string[] args)
        {
            string folder = null;
            int port = 8080;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--port" && i + 1 < args.Length) port = int.Parse(args[++i]);
                else folder = args[i];
            }
            if (folder == null)
            {
                Console.Error.WriteLine("usage: GameServer <data folder> [--port N]");
                return 2;
            }
            using (GameServer server = new GameServer(folder, port).Start())
            {
                Console.WriteLine("game server on " + server.BaseUrl + ", data from " + folder);
                ManualResetEvent quit = new ManualResetEvent(false);
                Console.CancelKeyPress += (s, e) => { e.Cancel = true; quit.Set(); };
                quit.WaitOne();
            }
            return 0;
        }
    }
}
