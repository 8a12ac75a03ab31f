// Stand-in for the game's server processes: starts the local account and core server (port: first argument, default 5080).
using System;
using System.Threading;

namespace Moonfrost.StandInServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : GameServer.DEFAULT_PORT;
            using var server = new GameServer(port);
            server.Start();
            Console.WriteLine($"Listening on {server.BaseUrl} (Ctrl+C to stop)");
            var stop = new ManualResetEventSlim();
            Console.CancelKeyPress += (_, e) =>
            {
                e.Cancel = true;
                stop.Set();
            };
            stop.Wait();
            return 0;
        }
    }
}
