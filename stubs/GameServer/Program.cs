// Starts the game's server stand-in: dotnet run --project stubs/GameServer [PORT] (default 5080).
using System;

namespace GameServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            Server server = new Server();
            server.Received = (command, json) => Console.WriteLine(command + " " + json);
            string address = server.Start(args.Length > 0 ? int.Parse(args[0]) : 5080);
            Console.WriteLine("game server stand-in listening on " + address + " (set GAME_SERVER_ADDR=" + address + ")");
            System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
        }
    }
}
