// Stand-in for the game's account/cloud server and the network-time server: the console program (see Server.cs).
using System;
using System.IO;

namespace GameServer
{
    public static class Program
    {
        /// <summary>dotnet run --project stubs/Server [-- --data FOLDER --tcp PORT --http PORT --device-limit N]</summary>
        public static int Main(string[] args)
        {
            string data = "ServerData";
            int tcp = 8020, http = 8021, limit = 3;
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                switch (args[i])
                {
                    case "--data": data = args[i + 1]; break;
                    case "--tcp": tcp = int.Parse(args[i + 1]); break;
                    case "--http": http = int.Parse(args[i + 1]); break;
                    case "--device-limit": limit = int.Parse(args[i + 1]); break;
                    default: Console.Error.WriteLine("options: --data FOLDER --tcp PORT --http PORT --device-limit N"); return 1;
                }
            }
            using (var server = new Server(Path.GetFullPath(data), tcp, http, limit, Console.Out))
            {
                Console.WriteLine("Server stand-in (accounts, cloud saves, network time), data in " + Path.GetFullPath(data));
                Console.WriteLine("The game's settings for it: ACCOUNT_SERVER=127.0.0.1:" + server.TcpPort +
                                  " UNITY_HOST_MAP=www.hko.gov.hk=127.0.0.1:" + server.HttpPort);
                Console.WriteLine("Ctrl+C stops it.");
                server.Stopping.WaitHandle.WaitOne();
            }
            return 0;
        }
    }
}
