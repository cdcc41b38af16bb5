// Stand-in for the audio-ad servers and the cloud service (no real ones are reachable);
// written for this project. Usage: dotnet run --project stubs/AdServer -- [--port N] [--root DIR]
using System;
using System.IO;
using System.Threading;

namespace AdServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port = 8765;
            string root = null;
            for (int i = 0; i < args.Length; i++)
            {
                string a = args[i];
                if ((a == "--port" || a == "-p") && i + 1 < args.Length)
                {
                    if (!int.TryParse(args[++i], out port) || port < 0 || port > 65535)
                        return Usage("bad port: " + args[i]);
                }
                else if (a.StartsWith("--port=", StringComparison.Ordinal))
                {
                    if (!int.TryParse(a.Substring(7), out port) || port < 0 || port > 65535)
                        return Usage("bad port: " + a.Substring(7));
                }
                else if (a == "--root" && i + 1 < args.Length)
                    root = args[++i];
                else if (a.StartsWith("--root=", StringComparison.Ordinal))
                    root = a.Substring(7);
                else if (a == "--help" || a == "-h")
                    return Usage(null);
                else
                    return Usage("unknown argument: " + a);
            }
            if (root != null)
                root = Path.GetFullPath(root);

            StandInServer server = StandInServer.Start(root, port);
            if (!Directory.Exists(server.Root))
                Console.Error.WriteLine("warning: root " + server.Root + " does not exist; every file will be 404");
            Console.WriteLine("stand-in server listening on 127.0.0.1:" + server.Port + ", serving " + server.Root);

            Console.CancelKeyPress += (sender, e) => server.Stop();

            // A line "quit" stops it. When stdin is closed (started in the background) keep running
            // until killed.
            string line;
            while ((line = ReadLineOrNull()) != null)
            {
                if (line.Trim() == "quit")
                {
                    server.Stop();
                    return 0;
                }
            }
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }

        private static string ReadLineOrNull()
        {
            try { return Console.In.ReadLine(); }
            catch (Exception) { return null; }
        }

        private static int Usage(string error)
        {
            if (error != null) Console.Error.WriteLine(error);
            Console.Error.WriteLine("usage: dotnet run --project stubs/AdServer -- [--port N] [--root DIR]");
            return error == null ? 0 : 2;
        }
    }
}
