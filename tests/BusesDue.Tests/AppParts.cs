/*
 * Shared pieces for the view-model tests: an xUnit collection that hands one ApiFixture to every
 * class marked [Collection("api")], a per-test bundle of the app's service chain with in-memory
 * storage and analytics, and a channel-backed inbox for awaiting completion events. A test builds
 * an AppParts and passes its Service, Storage and Analytics to a view model. It then subscribes an
 * Inbox's Put to that view model's completion event, starts the load and awaits Next. Nothing is
 * shared between AppParts instances, so each test starts with no saved settings and no recorded
 * exceptions.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Channels;
using System.Threading.Tasks;
using BusesDue.Common;
using BusesDue.ServiceAgents;
using BusesDue.ServiceAgents.DataSources;
using CalraLor.Library.Common;
using CalraLor.Library.ServiceAgents;
using Newtonsoft.Json;
using Xunit;

namespace BusesDue.Tests
{
    /// <summary>
    /// All classes in this collection get the same ApiFixture instance, and xUnit does not run
    /// tests of one collection in parallel with each other.
    /// </summary>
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
        public readonly BusesDueService Service;

        public AppParts()
        {
            // The data source gets the same Analytics object, so errors it reports end up in
            // Analytics.Exceptions, where the tests assert on them.
            Service = new BusesDueService(new TflDataSource(Analytics));
        }
    }

    /// <summary>Settings store kept as JSON, as the app's StorageService keeps it, over the app's own defaults.</summary>
    public class MemoryStorage : IStorageHelper
    {
        private readonly Dictionary<string, string> _saved = new Dictionary<string, string>();
        private ReadOnlyDictionary<string, object> _defaults = StorageSettingKeys.DefaultValues;

        public T LoadSetting<T>(string key)
        {
            // A saved value is read back by deserializing its JSON, so every load gets a fresh
            // object, and conversions follow Json.NET. For example, SaveSetting("AutoRefreshTime",
            // 0) stores "0", which loads as 0 for any numeric T.
            if (_saved.TryGetValue(key, out var json))
                return JsonConvert.DeserializeObject<T>(json);
            // A default is serialized and deserialized before it is returned, so it converts to T
            // the same way a saved value would. A key with neither a saved value nor a default
            // gives default(T): null for reference types, 0 for numbers.
            return _defaults.TryGetValue(key, out var value) ? JsonConvert.DeserializeObject<T>(JsonConvert.SerializeObject(value)) : default;
        }

        public bool SaveSetting(string key, object value)
        {
            // Overwrites any earlier value for the same key, and always reports success.
            _saved[key] = JsonConvert.SerializeObject(value);
            return true;
        }

        public bool DeleteSetting(string key)
        {
            // Removes only the saved value, so a later load falls back to the default again.
            // Returns false when nothing was saved under the key.
            return _saved.Remove(key);
        }

        public void SetDefaultValues(ReadOnlyDictionary<string, object> defaultValues)
        {
            // Replaces the whole default table. Saved values still take precedence over it.
            _defaults = defaultValues;
        }
    }

    public class RecordingAnalytics : IAnalyticsService
    {
        /// <summary>
        /// Only exception descriptions are kept. Events, views and the app version are dropped.
        /// </summary>
        public readonly List<string> Exceptions = new List<string>();

        public void SendEvent(string category, string action, string label = null, long value = 0) { }
        /// <summary>
        /// The append happens under a lock, so reports made from different threads cannot
        /// interleave on the list.
        /// </summary>
        public void SendException(string description, bool isFatal = false) { lock (Exceptions) Exceptions.Add(description); }
        /// <summary>
        /// Only the message is recorded, so tests match exceptions by their message text.
        /// </summary>
        public void SendException(Exception exception) { SendException(exception.Message); }
        public void SendView(string screenName) { }
        public void SetAppVersion(string versionNumber) { }
    }

    /// <summary>Collects what a view model's completion event hands on; Next waits for the next one.</summary>
    public class Inbox<T>
    {
        /// <summary>
        /// The channel is unbounded, so Put never blocks or drops a value. Values queue in order
        /// until Next reads them.
        /// </summary>
        private readonly Channel<T> _channel = Channel.CreateUnbounded<T>();

        /// <summary>
        /// Nothing ever completes this channel, so TryWrite on it always succeeds and its result
        /// can be ignored.
        /// </summary>
        public void Put(T value) { _channel.Writer.TryWrite(value); }

        /// <summary>
        /// Each call takes the oldest unread value. If none arrives within 15 seconds, WaitAsync
        /// faults the task with a TimeoutException, so a missing event fails the test instead of
        /// hanging it.
        /// </summary>
        public Task<T> Next() { return _channel.Reader.ReadAsync().AsTask().WaitAsync(TimeSpan.FromSeconds(15)); }
    }
}
