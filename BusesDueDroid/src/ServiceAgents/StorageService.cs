/*
 * Keeps settings in the app's default shared preferences as strings: string values are saved as
 * they are, and other values as JSON, with reads reversing this by type. Defaults given to
 * SetDefaultValues replace any loaded value equal to its type's default, so SetDefaultValues must
 * run before LoadSetting can return them. The fake saves nothing and reads only from
 * StorageSettingKeys.DefaultValues.
 */
using System;
using Android.App;
using Android.Content;
using AndroidX.Preference;
using CalraLor.Library.Common;
using Newtonsoft.Json;
using BusesDue.Common;
using System.Collections.ObjectModel;

namespace BusesDue.Droid.ServiceAgents
{
	public class FakeStorageService : IStorageHelper
	{
		public bool DeleteSetting(string key)
		{
			return true;
		}

		public T LoadSetting<T>(string key)
		{
			if (!StorageSettingKeys.DefaultValues.ContainsKey(key))
			{
				return default;
			}

			return (T)StorageSettingKeys.DefaultValues[key];
		}

		public bool SaveSetting(string key, object value)
		{
			return true;
		}

		public void SetDefaultValues(ReadOnlyDictionary<string, object> defaultValues)
		{
		}
	}

	public class StorageService : IStorageHelper
	{
		private readonly ISharedPreferences _sharedPreferences;
		private ReadOnlyDictionary<string, object> _defaultValues;

		public StorageService()
		{
			_sharedPreferences = PreferenceManager.GetDefaultSharedPreferences(Application.Context);
		}

		public bool DeleteSetting(string key)
		{
			ISharedPreferencesEditor editor = _sharedPreferences.Edit();
			try
			{
				editor.Remove(key);
				// Apply queues the write and returns at once, so true means the change was
				// accepted in memory, not that it is on disk.
				editor.Apply();
				return true;
			}
			catch
			{
				return false;
			}
			finally
			{
				editor.Dispose();
			}
		}

		public T LoadSetting<T>(string key)
		{
			try
			{
				// For a missing key, the fallback is null for strings and otherwise the JSON of
				// default(T). For an int that is "0", and for a class it is "null", so
				// deserializing gives default(T).
				var jsonString = _sharedPreferences.GetString(key, typeof(T) == typeof(string) ? null : JsonConvert.SerializeObject(default(T)));
				var obj = typeof(T) == typeof(string) ? (T)Convert.ChangeType(jsonString, typeof(string)) : JsonConvert.DeserializeObject<T>(jsonString);

				// A stored value equal to the type's default, such as an int saved as 0, cannot be
				// told apart from a missing one. It is replaced when the key has a default.
				if (object.Equals(obj, default(T)) && _defaultValues.ContainsKey(key))
				{
					obj = (T)_defaultValues[key];
				}
				return obj;
			}
			catch
			{
				return default;
			}
		}

		public bool SaveSetting(string key, object value)
		{
			ISharedPreferencesEditor editor = _sharedPreferences.Edit();
			try
			{
				// Strings skip JSON so that LoadSetting<string> can return them without
				// deserializing.
				var str = value is string ? (string)value : JsonConvert.SerializeObject(value);
				editor.PutString(key, str);
				editor.Apply();
				return true;
			}
			catch
			{
				return false;
			}
			finally
			{
				editor.Dispose();
			}
		}

		public void SetDefaultValues(ReadOnlyDictionary<string, object> defaultValues)
		{
			_defaultValues = defaultValues;
		}
	}
}
