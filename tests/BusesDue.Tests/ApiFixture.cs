using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Channels;
using System.Threading.Tasks;
using BusesDue.DataModel;
using BusesDue.ServiceAgents;
using BusesDue.ServiceAgents.DataSources;
using CalraLor.Library.Common;
using CalraLor.Library.ServiceAgents;
using Microsoft.AspNetCore.Builder;
using Newtonsoft.Json;
using Xunit;

namespace BusesDue.Tests
{
    /// <summary>
    /// Starts the web-API replacement on a free loopback port and points the app at it.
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
            var app = BusesDueApi.Program.Build(new[] { "--urls", "http://127.0.0.1:0" });
            await app.StartAsync();
            return (app, app.Urls.First());
        }

        /// <summary>A loopback address nothing listens on.</summary>
        public static string ClosedUrl()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return $"http://127.0.0.1:{port}";
        }

        /// <summary>Points the app at another server until disposed.</summary>
        public IDisposable Use(string url)
        {
            Environment.SetEnvironmentVariable(UrlVariable, url);
            return new Restore(() => Environment.SetEnvironmentVariable(UrlVariable, Url));
        }

        private sealed class Restore : IDisposable
        {
            private readonly Action _action;
            public Restore(Action action) { _action = action; }
            public void Dispose() { _action(); }
        }
    }

    [CollectionDefinition("api")]
    public class ApiCollection : ICollectionFixture<ApiFixture>
    {
    }

    /// <summary>
    /// What one test works with: the app's service chain over the replacement, and in-memory device services.
    /// </summary>
    public class AppParts
    {
        public readonly MemoryStorage Storage = new MemoryStorage();
        public readonly RecordingAnalytics Analytics = new RecordingAnalytics();
        public readonly RecordingAlerts Alerts = new RecordingAlerts();
        public readonly BusesDueService Service;

        public AppParts()
        {
            Service = new BusesDueService(new TflDataSource(Analytics));
        }
    }

    /// <summary>Settings store kept as JSON, as the app's StorageService keeps it, over the app's default values.</summary>
    public class MemoryStorage : IStorageHelper
    {
        private readonly Dictionary<string, string> _saved = new Dictionary<string, string>();
        private ReadOnlyDictionary<string, object> _defaults;

        public MemoryStorage()
        {
            SetDefaultValues(new ReadOnlyDictionary<string, object>(new Dictionary<string, object>
            {
                { "NumberOfStopsPerMap", 20 },
                { "AutoRefreshTime", 30 },
                { "EnableLiveTiles", false },
                { "DisableLockScreen", false },
                { "BusFilters", new Dictionary<string, List<string>>() },
                { "Favourites", new List<BusStop>() },
                { "BusArrivalDisplayType", "Countdown" },
                { "AppThemeSelected", "Automatic" }
            }));
        }

        public T LoadSetting<T>(string key)
        {
            if (_saved.TryGetValue(key, out var json))
                return JsonConvert.DeserializeObject<T>(json);
            return _defaults.TryGetValue(key, out var value) ? JsonConvert.DeserializeObject<T>(JsonConvert.SerializeObject(value)) : default;
        }

        public bool SaveSetting(string key, object value)
        {
            _saved[key] = JsonConvert.SerializeObject(value);
            return true;
        }

        public bool DeleteSetting(string key)
        {
            return _saved.Remove(key);
        }

        public void SetDefaultValues(ReadOnlyDictionary<string, object> defaultValues)
        {
            _defaults = defaultValues;
        }
    }

    public class RecordingAnalytics : IAnalyticsService
    {
        public readonly List<string> Exceptions = new List<string>();

        public void SendEvent(string category, string action, string label = null, long value = 0) { }
        public void SendException(string description, bool isFatal = false) { lock (Exceptions) Exceptions.Add(description); }
        public void SendException(Exception exception) { SendException(exception.Message); }
        public void SendView(string screenName) { }
        public void SetAppVersion(string versionNumber) { }
    }

    public class RecordingAlerts : IAlertService
    {
        public readonly List<string> Toasts = new List<string>();

        public void ShowToastShort(string message) { lock (Toasts) Toasts.Add(message); }
        public void ShowToastLong(string message) { ShowToastShort(message); }
    }

    /// <summary>Collects what a view model's completion event hands on; Next waits for the next one.</summary>
    public class Inbox<T>
    {
        private readonly Channel<T> _channel = Channel.CreateUnbounded<T>();

        public void Put(T value) { _channel.Writer.TryWrite(value); }

        public Task<T> Next() { return _channel.Reader.ReadAsync().AsTask().WaitAsync(TimeSpan.FromSeconds(15)); }
    }
}
