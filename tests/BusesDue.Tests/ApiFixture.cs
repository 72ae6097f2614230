/*
 * Runs the web-API program in-process on an OS-chosen loopback port and publishes its address in
 * BUSESDUE_API_URL, which InitializeAsync sets and DisposeAsync clears. Use swaps that variable to
 * another address, such as ClosedUrl's, until its handle is disposed.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Xunit;

namespace BusesDue.Tests
{
    /// <summary>
    /// Starts the web-API replacement on a free loopback port and points the app at it (the app's tests use it too).
    /// </summary>
    public sealed class ApiFixture : IAsyncLifetime
    {
        public const string UrlVariable = "BUSESDUE_API_URL";
        private WebApplication _app;

        public string Url { get; private set; }

        public async Task InitializeAsync()
        {
            (_app, Url) = await StartApi();
            Environment.SetEnvironmentVariable(UrlVariable, Url);
        }

        public Task DisposeAsync()
        {
            Environment.SetEnvironmentVariable(UrlVariable, null);
            return _app.DisposeAsync().AsTask();
        }

        public static async Task<(WebApplication, string)> StartApi()
        {
            // Port 0 makes the OS pick a free port, and app.Urls holds the bound address only
            // after StartAsync.
            var app = BusesDueApi.Program.Build(new[] { "--urls", "http://127.0.0.1:0" });
            await app.StartAsync();
            return (app, app.Urls.First());
        }

        /// <summary>A loopback address nothing listens on.</summary>
        public static string ClosedUrl()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            // The port is read before Stop, so the returned address names a port that was just
            // free and now has no listener.
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return $"http://127.0.0.1:{port}";
        }

        /// <summary>Points the app at another server until disposed.</summary>
        public IDisposable Use(string url)
        {
            Environment.SetEnvironmentVariable(UrlVariable, url);
            // This puts back Url rather than the value before the call, so nested Use calls all
            // end on the fixture's own server.
            return new Restore(() => Environment.SetEnvironmentVariable(UrlVariable, Url));
        }

        private sealed class Restore : IDisposable
        {
            private readonly Action _action;
            public Restore(Action action) { _action = action; }
            public void Dispose() { _action(); }
        }
    }
}
