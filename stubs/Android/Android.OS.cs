// Stand-in for the Android host: Android.OS of Mono.Android (Bundle).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Android.OS
{
	/// <summary>
	/// Keeps its values in a dictionary; KeySet returns a copy, not Android's live view of the
	/// keys.
	/// </summary>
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

		public ICollection<string> KeySet() => _values.Keys.ToList();
		public object Get(string key) => _values.TryGetValue(key, out var v) ? v : null;
		internal void Put(string key, object value) => _values[key] = value;

		public void PutString(string key, string value) => Put(key, value);

		public override string ToString() => "Bundle[{" + string.Join(", ", _values.Select(kv => kv.Key + "=" + (kv.Value is string[] a ? "[" + string.Join(", ", a) + "]" : kv.Value))) + "}]";
	}
}
