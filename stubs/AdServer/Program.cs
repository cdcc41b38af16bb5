// Stand-in for the audio-ad servers and the cloud service (no real ones are reachable);
// written for this project. Usage: dotnet run --project stubs/AdServer -- [--port N] [--root DIR]
using System;

namespace AdServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int port = Array.IndexOf(args, "--port");
            int root = Array.IndexOf(args, "--root");
            StandInServer server = StandInServer.Start(root < 0 ? null : args[root + 1], port < 0 ? 8765 : int.Parse(args[port + 1]));
            Console.WriteLine("stand-in server listening on 127.0.0.1:" + server.Port);
            server.Wait();
        }
    }
}
