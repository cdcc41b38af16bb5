// Stand-in for the audio-ad servers and the cloud service (no real ones are reachable);
// written for this project.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Extensions;

namespace AdServer
{
    /// <summary>
    /// A tiny HTTP server (Kestrel) on 127.0.0.1 for requests sent through http_proxy
    /// ("GET http://host/path?query HTTP/1.1"): it answers from root/host/path.
    /// </summary>
    public class StandInServer
    {
        private readonly List<string> requests = new List<string>();
        private WebApplication app;

        /// <summary>The port actually bound (useful when 0 was asked for).</summary>
        public int Port { get; private set; }

        /// <summary>Binds 127.0.0.1:port (0 picks a free port); root defaults to the www folder next to this assembly.</summary>
        public static StandInServer Start(string root = null, int port = 0)
        {
            var server = new StandInServer();
            root = root ?? Path.Combine(AppContext.BaseDirectory, "www");
            WebApplicationBuilder builder = WebApplication.CreateEmptyBuilder(new WebApplicationOptions());
            builder.WebHost.UseKestrelCore().ConfigureKestrel(options => options.Listen(IPAddress.Loopback, port));
            server.app = builder.Build();
            server.app.Run(async context =>
            {
                string path = context.Request.Path.Value;
                string file = Path.Combine(root, context.Request.Host.Host, path.Substring(1));
                bool found = File.Exists(file);
                context.Response.StatusCode = found || path.StartsWith("/track") ? 200 : 404;
                string line = context.Request.Method + " " + context.Request.GetDisplayUrl() + " -> " + context.Response.StatusCode;
                lock (server.requests)
                {
                    server.requests.Add(line);
                }
                Console.WriteLine(line);
                if (found)
                {
                    context.Response.ContentType = ContentType(file);
                    await context.Response.SendFileAsync(file);
                }
            });
            server.app.StartAsync().Wait();
            server.Port = new Uri(server.app.Urls.First()).Port;
            return server;
        }

        /// <summary>The requests so far, e.g. "GET http://x.audioads.example/web/1.xml?preview=11 -> 200".</summary>
        public string[] Log()
        {
            lock (requests)
            {
                return requests.ToArray();
            }
        }

        /// <summary>Blocks until the process is told to stop (Ctrl+C, kill).</summary>
        public void Wait()
        {
            app.Lifetime.ApplicationStopping.WaitHandle.WaitOne();
        }

        public void Stop()
        {
            app.DisposeAsync().AsTask().Wait();
        }

        private static string ContentType(string file)
        {
            switch (Path.GetExtension(file))
            {
                case ".xml": return "text/xml";
                case ".json":
                case "": return "application/json";
                case ".wav": return "audio/wav";
                case ".png": return "image/png";
                default: return "application/octet-stream";
            }
        }
    }
}
