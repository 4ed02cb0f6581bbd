// Stands in for the game's server: runs it on its own,
// `dotnet run --project stubs/GameServer -- --port N [--state FILE]` (0 or no --port = a free port;
// --state keeps the players across runs).
using System;
using System.IO;
using System.Threading;

namespace GameServerStandIn
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int port = 0;
            string stateFile = null;
            for (int i = 0; i + 1 < args.Length; i++)
            {
                if (args[i] == "--port") port = int.Parse(args[i + 1]);
                if (args[i] == "--state") stateFile = args[i + 1];
            }
            GameServer server = GameServer.Start(port, stateFile);
            Console.WriteLine(server.Url);
            Console.Out.Flush();
            // Runs until killed, or until standard input is closed (not when it is /dev/null, as for
            // a background job of a script).
            if (StdinIsDevNull())
            {
                Thread.Sleep(Timeout.Infinite);
            }
            while (Console.In.ReadLine() != null) { }
            server.Stop();
        }

        static bool StdinIsDevNull()
        {
            try
            {
                FileSystemInfo target = File.ResolveLinkTarget("/proc/self/fd/0", false);
                return target != null && target.FullName == "/dev/null";
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
