// Stand-in for the Android host: Android.Content (+ .Res, .PM), Android.Net, Android.Util, Android.Manifest and Android.Resource of Mono.Android.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.StandIn;

namespace Android.Content
{
	/// <summary>
	/// Imitates Android's Context, Intent, resources and package manager. Answers come from the
	/// app's own resource and manifest data (AppRes), and from the Host object, which also starts
	/// the activities that intents name.
	/// </summary>
	public class Context : Java.Lang.Object
	{
		public const string LocationService = "location";

		public Context() { }

		public Context(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }

		public virtual Resources Resources => Resources.Instance;
		public virtual Resources.Theme Theme => new Resources.Theme(0);
		public virtual string PackageName => AppRes.PackageName;
		public virtual PackageManager PackageManager { get; } = new PackageManager();

		public string GetString(int resId) => Resources.GetString(resId);

		public virtual Java.Lang.Object GetSystemService(string name)
		{
			// Any name but LocationService gives null here, whereas Android returns a service for
			// each of its standard names, such as the connectivity or input-method service.
			return name == LocationService ? new Android.Locations.LocationManager() : null;
		}

		// An intent naming an activity of the app starts it; one with only an action goes to another app.
		public virtual void StartActivity(Intent intent) => Host.StartActivity(this, intent);
	}

	[Flags]
	public enum ActivityFlags
	{
		NewTask = 0x10000000
	}

	public class Intent : Java.Lang.Object
	{
		public const string ActionView = "android.intent.action.VIEW";
		public const string ActionSend = "android.intent.action.SEND";
		public const string ExtraEmail = "android.intent.extra.EMAIL";
		public const string ExtraSubject = "android.intent.extra.SUBJECT";

		public Intent(string action)
		{
			Action = action;
		}

		public Intent(string action, Android.Net.Uri uri) : this(action)
		{
			Data = uri;
		}

		public Intent(Context packageContext, Type type)
		{
			ComponentType = type;
		}

		public Intent(Intent o)
		{
			Action = o.Action; Data = o.Data; Type = o.Type; ComponentType = o.ComponentType;
			Extras = o.Extras == null ? null : new Bundle(o.Extras);
		}

		// The activity class this intent names (explicit intent), or null.
		internal Type ComponentType { get; set; }
		public string Action { get; set; }
		public Android.Net.Uri Data { get; set; }
		public string Type { get; set; }
		public Bundle Extras { get; private set; }

		public Intent SetType(string type) { Type = type; return this; }
		/// <summary>
		/// The flags are dropped here, unlike Android, which adds them to the intent's flags.
		/// </summary>
		public Intent AddFlags(ActivityFlags flags) => this;

		Intent Put(string name, object value)
		{
			(Extras ??= new Bundle()).Put(name, value);
			return this;
		}

		public Intent PutExtra(string name, string value) => Put(name, value);
		public Intent PutExtra(string name, string[] value) => Put(name, value);

		public string GetStringExtra(string name) => Extras?.Get(name) as string;

		public override string ToString() => "Intent { " + string.Join(" ", new[]
		{
			Action == null ? null : "act=" + Action, Data == null ? null : "dat=" + Data, Type == null ? null : "typ=" + Type,
			ComponentType == null ? null : "cmp=" + ComponentType.Name, Extras == null ? null : "extras=" + Extras
		}.Where(s => s != null)) + " }";
	}

	public class ActivityNotFoundException : Java.Lang.RuntimeException
	{
		public ActivityNotFoundException(string message) : base(message) { }
	}

	public interface IDialogInterface : Java.Lang.IJavaObject
	{
	}

	public interface IDialogInterfaceOnClickListener : Java.Lang.IJavaObject
	{
		void OnClick(IDialogInterface dialog, int which);
	}

	public interface IDialogInterfaceOnCancelListener : Java.Lang.IJavaObject
	{
		void OnCancel(IDialogInterface dialog);
	}

	public interface IDialogInterfaceOnDismissListener : Java.Lang.IJavaObject
	{
		void OnDismiss(IDialogInterface dialog);
	}

	public enum DialogButtonType
	{
		Positive = -1, Negative = -2, Neutral = -3
	}

	public class DialogClickEventArgs : EventArgs
	{
	}

	public interface ISharedPreferences : Java.Lang.IJavaObject
	{
		bool Contains(string key);
		string GetString(string key, string defValue);
		ISharedPreferencesEditor Edit();
		void RegisterOnSharedPreferenceChangeListener(ISharedPreferencesOnSharedPreferenceChangeListener listener);
		void UnregisterOnSharedPreferenceChangeListener(ISharedPreferencesOnSharedPreferenceChangeListener listener);
	}

	public interface ISharedPreferencesEditor : Java.Lang.IJavaObject
	{
		ISharedPreferencesEditor PutString(string key, string value);
		ISharedPreferencesEditor Remove(string key);
		void Apply();
	}

	public interface ISharedPreferencesOnSharedPreferenceChangeListener : Java.Lang.IJavaObject
	{
		void OnSharedPreferenceChanged(ISharedPreferences sharedPreferences, string key);
	}
}

namespace Android.Content.Res
{
	[Flags]
	public enum UiMode
	{
		TypeNormal = 1, NightNo = 0x10, NightYes = 0x20, NightMask = 0x30
	}

	public class Configuration : Java.Lang.Object
	{
		public UiMode UiMode { get; set; } = UiMode.TypeNormal | UiMode.NightNo;
	}

	public class ColorStateList : Java.Lang.Object
	{
	}

	// The app's packaged resources (see Android.StandIn.AppRes).
	public class Resources : Java.Lang.Object
	{
		internal static readonly Resources Instance = new Resources();

		public Configuration Configuration => Host.Configuration;
		public Android.Util.DisplayMetrics DisplayMetrics => Host.Display;

		public string GetString(int id) => AppRes.String(id);
		public string[] GetTextArray(int id) => AppRes.Array(id);
		public int GetDimensionPixelSize(int id) => (int)Math.Round(AppRes.Dimension(id));
		public Android.Graphics.Drawables.Drawable GetDrawable(int id) => new Android.Graphics.Drawables.Drawable(AppRes.Drawable(id));

		public class NotFoundException : Java.Lang.RuntimeException
		{
			public NotFoundException(string message) : base(message) { }
		}

		// A theme: a style of the app's resources, whose items attributes are resolved against.
		public class Theme : Java.Lang.Object
		{
			internal Theme(int styleId)
			{
				StyleId = styleId;
			}

			internal int StyleId { get; }

			// An attribute the theme's own style sets (its parents are framework styles the app does not hold).
			public bool ResolveAttribute(int resid, Android.Util.TypedValue outValue, bool resolveRefs)
			{
				var item = AppRes.Value(StyleId)?.Elements("item").FirstOrDefault(i => string.Equals((string)i.Attribute("name"), AppRes.Name(resid), StringComparison.OrdinalIgnoreCase));
				if (item == null)
					return false;
				// resolveRefs is ignored and only ResourceId is filled in, left 0 when the item is
				// not a reference. Android also sets the value's type and data, and follows
				// references when resolveRefs is true.
				var r = AppRes.Ref(item.Value.Trim());
				outValue.ResourceId = r == null ? 0 : AppRes.Id(r.Value.Kind, r.Value.Name);
				return true;
			}
		}
	}
}

namespace Android.Content.PM
{
	public enum Permission
	{
		Denied = -1, Granted = 0
	}

	[Flags]
	public enum PackageInfoFlags
	{
	}

	public enum LaunchMode
	{
		SingleTop = 1
	}

	public enum ScreenOrientation
	{
		Portrait = 1
	}

	public class PackageInfo : Java.Lang.Object
	{
		public string VersionName { get; internal set; }
	}

	// Answers from the app's AndroidManifest.xml (the only package the stand-in device knows).
	public class PackageManager : Java.Lang.Object
	{
		public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
		{
			var m = AppRes.Manifest;
			if (packageName != AppRes.PackageName)
				throw new NameNotFoundException(packageName);
			return new PackageInfo { VersionName = (string)m.Attribute(AppRes.AndroidNs + "versionName") };
		}

		public class NameNotFoundException : Java.Lang.Exception
		{
			public NameNotFoundException(string name) : base(name) { }
		}
	}
}

namespace Android.Net
{
	public class Uri : Java.Lang.Object
	{
		readonly string _value;

		Uri(string value)
		{
			_value = value;
		}

		public static Uri Parse(string uriString) => new Uri(uriString);
		public string Scheme => _value.Contains(':') ? _value.Substring(0, _value.IndexOf(':')) : null;
		public override string ToString() => _value;
	}
}

namespace Android.Util
{
	public class TypedValue : Java.Lang.Object
	{
		public int ResourceId { get; set; }
	}

	// The stand-in device's screen (Host.Display; a runner or test may change it).
	public class DisplayMetrics : Java.Lang.Object
	{
		public float Density { get; set; } = 1f;
	}
}

namespace Android
{
	public static class Manifest
	{
		public static class Permission
		{
			public const string AccessFineLocation = "android.permission.ACCESS_FINE_LOCATION";
		}
	}

	// Framework resource ids (android.R).
	public static class Resource
	{
		public static class Id
		{
			public const int Content = 16908290;
			public const int Home = 16908332;
		}

		public static class Attribute
		{
			public const int SelectableItemBackground = 16843534;
		}
	}
}
