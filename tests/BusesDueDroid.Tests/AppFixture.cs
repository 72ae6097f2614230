using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using Android.StandIn;
using BusesDue.Droid;
using BusesDue.Droid.ViewModel;
using BusesDue.Tests;
using Xunit;

namespace BusesDueDroid.Tests
{
    /// <summary>
    /// The phone for the app's tests: the web-API replacement on a free loopback port (BUSESDUE_API_URL points at
    /// it) and app starts on the Android stand-in, each on its own data folder unless a restart is asked for.
    /// </summary>
    public sealed class AppFixture : IAsyncLifetime
    {
        public readonly ApiFixture Api = new ApiFixture();
        private readonly string _data = Directory.CreateTempSubdirectory("busesdue-").FullName;
        private readonly Stopwatch _sinceStart = Stopwatch.StartNew();

        public Task InitializeAsync() => Api.InitializeAsync();

        public async Task DisposeAsync()
        {
            await Api.DisposeAsync();
            try
            {
                Directory.Delete(_data, true);
            }
            catch (IOException)
            {
            }
        }

        /// <summary>
        /// Starts the app as the launcher does; fresh: on a new, empty data folder holding only the stored settings.
        /// The user agrees to the consent form the first start shows.
        /// </summary>
        public void Start(bool fresh = true, params (string Key, string Value)[] stored)
        {
            if (fresh)
            {
                var data = Path.Combine(_data, Guid.NewGuid().ToString("N"));
                Environment.SetEnvironmentVariable("ANDROID_DATA", data);
                Directory.CreateDirectory(Path.Combine(data, "shared_prefs"));
                File.WriteAllText(Path.Combine(data, "shared_prefs", Manifest("package") + "_preferences.json"),
                    JsonSerializer.Serialize(stored.Where(s => s.Value != null).ToDictionary(s => s.Key, s => s.Value)));
            }
            Host.Start(typeof(Bootstrap).Assembly);
            _sinceStart.Restart();
            if (Consent.IsFormShowing)
            {
                Consent.Answer(true);
                Host.Idle();
            }
        }

        /// <summary>Each start checks the purchases 2 s later (MainApplication) and may clear AdSettings: waits until
        /// the last start's check has run, before a test stores AdSettings.</summary>
        public void WaitForIapCheck()
        {
            var left = TimeSpan.FromSeconds(3) - _sinceStart.Elapsed;
            if (left > TimeSpan.Zero)
                Thread.Sleep(left);
        }

        public static string Setting(string key) => ViewModelLocator._storageService.LoadSetting<string>(key);

        public static bool Shown(string id)
        {
            try
            {
                return Host.Find(id) != null;
            }
            catch (HostException)
            {
                return false;
            }
        }

        public static string Manifest(string attribute) => (string)XDocument.Load(Path.Combine(AppContext.BaseDirectory, "Properties", "AndroidManifest.xml"))
            .Root.Attributes().First(a => a.Name.LocalName == attribute);

        public static bool Recorded(string text) => Recorder.Lines.Any(l => l.Contains(text));

        public static void WaitUntil(Func<bool> condition, int seconds = 10)
        {
            var watch = Stopwatch.StartNew();
            while (!condition() && watch.Elapsed.TotalSeconds < seconds)
                Thread.Sleep(50);
        }
    }

    [CollectionDefinition("app")]
    public class AppCollection : ICollectionFixture<AppFixture>
    {
    }
}
