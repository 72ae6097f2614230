// Stand-in for the Android host: AndroidX.Preference (default SharedPreferences kept in a JSON file, preference screens from Resources/xml).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Xml.Linq;
using Android.Content;
using Android.OS;
using Android.StandIn;
using Android.Views;
using Android.Widget;

namespace Android.StandIn
{
	// The app's default shared preferences: one store, kept in a JSON file in the app's data folder.
	internal sealed class SharedPrefs : Java.Lang.Object, ISharedPreferences
	{
		internal static readonly SharedPrefs Default = new SharedPrefs();
		readonly Dictionary<string, string> _map = new Dictionary<string, string>();
		readonly List<ISharedPreferencesOnSharedPreferenceChangeListener> _listeners = new List<ISharedPreferencesOnSharedPreferenceChangeListener>();
		string _file;

		// The app's data folder: ANDROID_DATA, else a folder under the temp folder.
		public static string DataFolder => Environment.GetEnvironmentVariable("ANDROID_DATA") is string d && d != ""
			? d : Path.Combine(Path.GetTempPath(), "android-standin", AppRes.PackageName ?? "app");

		// (Re)reads the store from its file, as a process starting anew.
		internal void Load()
		{
			lock (_map)
			{
				_file = Path.Combine(DataFolder, "shared_prefs", AppRes.PackageName + "_preferences.json");
				_map.Clear();
				if (!File.Exists(_file))
					return;
				foreach (var p in JsonDocument.Parse(File.ReadAllText(_file)).RootElement.EnumerateObject())
					_map[p.Name] = p.Value.GetString();
			}
		}

		/// <summary>
		/// Contains does not load the file first, so before any read or write it gives false;
		/// Android's contains answers from the stored file.
		/// </summary>
		public bool Contains(string key) { lock (_map) return _map.ContainsKey(key); }

		public string GetString(string key, string defValue)
		{
			lock (_map)
			{
				if (_file == null)
					Load();
				return _map.TryGetValue(key, out var v) ? v : defValue;
			}
		}

		public ISharedPreferencesEditor Edit() => new Editor(this);
		public void RegisterOnSharedPreferenceChangeListener(ISharedPreferencesOnSharedPreferenceChangeListener listener) { lock (_listeners) _listeners.Add(listener); }
		public void UnregisterOnSharedPreferenceChangeListener(ISharedPreferencesOnSharedPreferenceChangeListener listener) { lock (_listeners) _listeners.Remove(listener); }

		void Write(Dictionary<string, string> puts)
		{
			var changed = new List<string>();
			lock (_map)
			{
				if (_file == null)
					Load();
				foreach (var kv in puts)
				{
					if (kv.Value == null ? !_map.Remove(kv.Key) : _map.TryGetValue(kv.Key, out var old) && old == kv.Value)
						continue;
					if (kv.Value != null)
						_map[kv.Key] = kv.Value;
					changed.Add(kv.Key);
				}
				Directory.CreateDirectory(Path.GetDirectoryName(_file));
				File.WriteAllText(_file, JsonSerializer.Serialize(_map));
			}
			if (changed.Count == 0)
				return;
			// Listeners are told on the main thread.
			void Notify()
			{
				List<ISharedPreferencesOnSharedPreferenceChangeListener> listeners;
				lock (_listeners)
					listeners = _listeners.ToList();
				foreach (var key in changed)
					foreach (var l in listeners)
						l.OnSharedPreferenceChanged(this, key);
			}
			if (MainThread.IsCurrent)
				Notify();
			else
				MainThread.Post(Notify);
		}

		sealed class Editor : Java.Lang.Object, ISharedPreferencesEditor
		{
			readonly SharedPrefs _prefs;
			readonly Dictionary<string, string> _puts = new Dictionary<string, string>();

			public Editor(SharedPrefs prefs)
			{
				_prefs = prefs;
			}

			public ISharedPreferencesEditor PutString(string key, string value)
			{
				_puts[key] = value;
				return this;
			}

			public ISharedPreferencesEditor Remove(string key) => PutString(key, null);

			public void Apply()
			{
				_prefs.Write(new Dictionary<string, string>(_puts));
				_puts.Clear();
			}
		}
	}
}

namespace AndroidX.Preference
{
	public class PreferenceManager : Java.Lang.Object
	{
		/// <summary>
		/// The context is ignored and the one store is always returned; AndroidX picks the store
		/// named after the context's package.
		/// </summary>
		public static ISharedPreferences GetDefaultSharedPreferences(Context context) => SharedPrefs.Default;
	}

	public class Preference : Java.Lang.Object
	{
		public Preference(Context context) { }

		public string Key { get; set; }
		public string Title { get; set; }
		internal string DefaultValue { get; set; }

		public event EventHandler<PreferenceClickEventArgs> PreferenceClick;

		internal void Click() => PreferenceClick?.Invoke(this, new PreferenceClickEventArgs());

		internal virtual string Parse(string value) => value;

		// The user changed the value: it is written to the store.
		internal void Change(string value) => Persist(Parse(value));

		internal void Persist(string v) => SharedPrefs.Default.Edit().PutString(Key, v).Apply();

		internal virtual string Shown() => null;

		public class PreferenceClickEventArgs : EventArgs
		{
		}
	}

	public class PreferenceGroup : Preference
	{
		internal readonly List<Preference> Children = new List<Preference>();

		public PreferenceGroup(Context context) : base(context) { }

		public Preference FindPreference(string key)
		{
			// Only direct children are searched here; AndroidX also looks inside nested preference
			// groups.
			foreach (var p in Children)
				if (p.Key == key)
					return p;
			return null;
		}
	}

	public class PreferenceScreen : PreferenceGroup
	{
		public PreferenceScreen(Context context) : base(context) { }
	}

	public class ListPreference : Preference
	{
		public ListPreference(Context context) : base(context) { }

		public string[] Entries { get; set; }
		public string[] EntryValues { get; set; }
		public string Value => SharedPrefs.Default.GetString(Key, DefaultValue);

		// The user picks one of the entries (by its value or its text).
		internal override string Parse(string value)
		{
			var i = Array.IndexOf(EntryValues, value);
			if (i < 0)
				i = Array.IndexOf(Entries, value);
			if (i < 0)
				throw new HostException(Key + " offers " + string.Join(", ", EntryValues));
			return EntryValues[i];
		}

		internal override string Shown()
		{
			var i = Array.IndexOf(EntryValues, Value);
			return (i >= 0 && i < Entries.Length ? Entries[i] : Value) + " (of " + string.Join(", ", Entries) + ")";
		}
	}

	// A fragment listing preferences built from Resources/xml; changes are written to the default shared preferences.
	public abstract class PreferenceFragmentCompat : AndroidX.Fragment.App.Fragment
	{
		public PreferenceScreen PreferenceScreen { get; set; }

		public abstract void OnCreatePreferences(Bundle savedInstanceState, string rootKey);

		public override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			// rootKey is always null here; AndroidX passes the root key given in the fragment's
			// arguments.
			OnCreatePreferences(savedInstanceState, null);
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			var list = new PreferenceList(Activity);
			foreach (var p in PreferenceScreen?.Children ?? Enumerable.Empty<Preference>())
				list.AddView(new PreferenceRow(Activity, p));
			return list;
		}

		public Preference FindPreference(string key) => PreferenceScreen?.FindPreference(key);

		public void SetPreferencesFromResource(int preferencesResId, string rootKey)
		{
			// rootKey is ignored in this stub; AndroidX uses it to pick the nested
			// PreferenceScreen with that key as the root.
			PreferenceScreen = (PreferenceScreen)Build(AppRes.Xml(preferencesResId));
		}

		Preference Build(XElement e)
		{
			var type = typeof(Preference).Assembly.GetType("AndroidX.Preference." + e.Name.LocalName)
				?? throw new InflateException("Error inflating class " + e.Name.LocalName);
			var p = (Preference)Activator.CreateInstance(type, (Context)Activity);
			string A(string n) => (string)e.Attribute(AppRes.AndroidNs + n);
			p.Key = A("key");
			p.Title = AppRes.Text(A("title"));
			p.DefaultValue = A("defaultValue");
			if (p is ListPreference l)
			{
				l.Entries = AppRes.Array(AppRes.Id("array", AppRes.Ref(A("entries")).Value.Name));
				l.EntryValues = AppRes.Array(AppRes.Id("array", AppRes.Ref(A("entryValues")).Value.Name));
			}
			// A preference shown for the first time stores its default value (Preference.onSetInitialValue).
			if (p.DefaultValue != null && !SharedPrefs.Default.Contains(p.Key))
				p.Persist(p.Parse(p.DefaultValue));
			if (p is PreferenceGroup g)
				foreach (var c in e.Elements())
					g.Children.Add(Build(c));
			return p;
		}

		internal sealed class PreferenceList : ViewGroup, IRowList
		{
			public PreferenceList(Context context) : base(context) { }

			public void TapRow(int position, bool longTap) => ((PreferenceRow)Children[position]).Preference.Click();
		}

		internal sealed class PreferenceRow : View
		{
			public PreferenceRow(Context context, Preference preference) : base(context)
			{
				Preference = preference;
			}

			public Preference Preference { get; }

			internal override string Describe() => Preference.Key + " \"" + Preference.Title + "\"" + (Preference.Shown() is string s ? ": " + s : "");
		}
	}
}
