// Stand-in for the Android host: AndroidX.AppCompat (AppCompatActivity, action bar, Toolbar, AlertDialog) and AndroidX.Core helpers.
using System;
using Android.Content;
using Android.StandIn;
using Android.Views;
using Android.Widget;

namespace AndroidX.AppCompat.App
{
	public class AppCompatActivity : AndroidX.Fragment.App.FragmentActivity
	{
		public ActionBar SupportActionBar { get; private set; }

		public void SetSupportActionBar(AndroidX.AppCompat.Widget.Toolbar toolbar)
		{
			SupportActionBar = toolbar == null ? null : new ActionBar { Toolbar = toolbar };
			if (toolbar != null)
				toolbar.Title ??= Title;
		}
	}

	// The action bar over a Toolbar; its Up button is the options item android.R.id.home.
	public class ActionBar : Java.Lang.Object
	{
		internal bool HomeAsUp { get; private set; }
		internal AndroidX.AppCompat.Widget.Toolbar Toolbar;

		public string Title { get => Toolbar.Title; set => Toolbar.Title = value; }

		public void SetDisplayHomeAsUpEnabled(bool showHomeAsUp) => HomeAsUp = showHomeAsUp;
	}

	public class AlertDialog : Android.App.Dialog
	{
		public AlertDialog(Context context) : base(context) { }

		// Sets title, message, view and buttons of the dialog that Create hands out.
		public class Builder : Java.Lang.Object
		{
			readonly AlertDialog _dialog;

			public Builder(Context context)
			{
				_dialog = new AlertDialog(context);
			}

			public Builder SetTitle(string title) { _dialog.TitleText = title; return this; }
			public Builder SetMessage(string message) { _dialog.MessageText = message; return this; }
			public Builder SetView(View view) { _dialog.ContentView = view; return this; }

			Builder Button(DialogButtonType which, string text, Action<IDialogInterface, int> onClick)
			{
				_dialog.Buttons[which] = (text, onClick);
				return this;
			}

			public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) => Button(DialogButtonType.Positive, text, (d, w) => handler?.Invoke(d, new DialogClickEventArgs()));
			public Builder SetPositiveButton(string text, IDialogInterfaceOnClickListener listener) => Button(DialogButtonType.Positive, text, (d, w) => listener?.OnClick(d, w));
			public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) => Button(DialogButtonType.Negative, text, (d, w) => handler?.Invoke(d, new DialogClickEventArgs()));

			public AlertDialog Create() => _dialog;
		}
	}
}

namespace AndroidX.AppCompat.Widget
{
	public class Toolbar : ViewGroup
	{
		public Toolbar(Context context) : base(context) { }

		public string Title { get; set; }

		internal override string Describe() => Title == null ? null : "\"" + Title + "\"";
	}

	public class AppCompatImageView : ImageView
	{
		public AppCompatImageView(Context context) : base(context) { }
	}
}

namespace AndroidX.Core.Content
{
	public static class ContextCompat
	{
		// Granted when the manifest asks for it and the device's user allows it (location: DeviceState).
		public static Android.Content.PM.Permission CheckSelfPermission(Context context, string permission)
		{
			var asked = System.Linq.Enumerable.Any(AppRes.Manifest.Elements("uses-permission"), e => (string)e.Attribute(AppRes.AndroidNs + "name") == permission);
			var allowed = !permission.Contains("LOCATION") || DeviceState.LocationPermissionGranted;
			return asked && allowed ? Android.Content.PM.Permission.Granted : Android.Content.PM.Permission.Denied;
		}

		public static int GetColor(Context context, int id) => AppRes.Color(id);
		// The colour must exist (as on a phone); text colours are not drawn here.
		public static Android.Content.Res.ColorStateList GetColorStateList(Context context, int id)
		{
			AppRes.Color(id);
			return new Android.Content.Res.ColorStateList();
		}
		public static Android.Graphics.Drawables.Drawable GetDrawable(Context context, int id) => context.Resources.GetDrawable(id);
	}
}

namespace AndroidX.Core.Widget
{
	public static class TextViewCompat
	{
		// Text styles are not drawn on this device.
		public static void SetTextAppearance(TextView textView, int resId) { }
	}
}
