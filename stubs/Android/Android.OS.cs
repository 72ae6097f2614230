// Stand-in for the Android host: Android.OS of Mono.Android (Bundle).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Android.OS
{
	public class Bundle : Java.Lang.Object
	{
		readonly Dictionary<string, object> _values = new Dictionary<string, object>();

		public Bundle() { }

		public Bundle(Bundle b)
		{
			if (b != null)
				foreach (var kv in b._values)
					_values[kv.Key] = kv.Value;
		}

		public bool ContainsKey(string key) => _values.ContainsKey(key);
		public ICollection<string> KeySet() => _values.Keys.ToList();
		public object Get(string key) => _values.TryGetValue(key, out var v) ? v : null;
		internal void Put(string key, object value) => _values[key] = value;

		T Get<T>(string key, T def) => _values.TryGetValue(key, out var v) && v is T t ? t : def;

		public void PutString(string key, string value) => Put(key, value);
		public string GetString(string key) => Get<string>(key, null);
		public string GetString(string key, string defaultValue) => Get(key, defaultValue);

		public override string ToString() => "Bundle[{" + string.Join(", ", _values.Select(kv => kv.Key + "=" + (kv.Value is string[] a ? "[" + string.Join(", ", a) + "]" : kv.Value))) + "}]";
	}
}
