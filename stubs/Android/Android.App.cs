// Stand-in for the Android host: Android.App of Mono.Android (Application, Activity and its lifecycle, dialogs, time picker).
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.StandIn;
using Android.Views;
using Android.Widget;

namespace Android.App
{
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ApplicationAttribute : Attribute
	{
		public bool Debuggable { get; set; }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ActivityAttribute : Attribute
	{
		public string Label { get; set; }
		public bool MainLauncher { get; set; }
		public Android.Content.PM.LaunchMode LaunchMode { get; set; }
		public Android.Content.PM.ScreenOrientation ScreenOrientation { get; set; }
	}

	public class Application : Context
	{
		public Application(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

		// The app's Application object (set by the host before OnCreate).
		public static Context Context { get; internal set; }

		public virtual void OnCreate() { }

		internal readonly List<IActivityLifecycleCallbacks> Callbacks = new List<IActivityLifecycleCallbacks>();

		public void RegisterActivityLifecycleCallbacks(IActivityLifecycleCallbacks callback) => Callbacks.Add(callback);

		/// <summary>
		/// This has only the created and resumed callbacks, and Notify calls only those two.
		/// Android's interface also has started, paused, stopped, save-state and destroyed
		/// callbacks.
		/// </summary>
		public interface IActivityLifecycleCallbacks : Java.Lang.IJavaObject
		{
			void OnActivityCreated(Activity activity, Bundle savedInstanceState);
			void OnActivityResumed(Activity activity);
		}
	}

	public class Activity : Context
	{
		int _themeId;
		string _title;

		public Activity()
		{
			ContentRoot = new FrameLayout(this) { Id = Android.Resource.Id.Content };
		}

		// 0 new, 1 created, 2 started, 3 resumed, 4 paused, 5 stopped, 6 destroyed.
		internal int State;
		internal FrameLayout ContentRoot { get; }
		internal IMenu OptionsMenu;

		public Intent Intent { get; set; }
		public bool IsFinishing { get; private set; }
		public override Resources.Theme Theme => _themeId == 0 ? base.Theme : new Resources.Theme(_themeId);
		public LayoutInflater LayoutInflater => LayoutInflater.From(this);
		public virtual MenuInflater MenuInflater => new MenuInflater(this);

		public string Title => _title ??= AppRes.Text(GetType().GetCustomAttributes(typeof(ActivityAttribute), false).OfType<ActivityAttribute>().FirstOrDefault()?.Label) ?? "";

		public virtual void SetTheme(int resid) => _themeId = resid;

		public virtual void SetContentView(int layoutResID)
		{
			ContentRoot.RemoveAllViews();
			LayoutInflater.Inflate(layoutResID, ContentRoot, true);
		}

		public View FindViewById(int id) => ContentRoot.FindViewById(id);

		public T FindViewById<T>(int id) where T : View => (T)FindViewById(id);

		public void RunOnUiThread(Action action)
		{
			if (MainThread.IsCurrent)
				action();
			else
				MainThread.Post(action);
		}

		public virtual void Finish()
		{
			if (IsFinishing)
				return;
			IsFinishing = true;
			MainThread.Post(() => Host.Destroy(this));
		}

		protected virtual void OnCreate(Bundle savedInstanceState) { }

		protected virtual void OnResume() { }

		protected virtual void OnPause() { }

		public virtual void OnBackPressed() => Finish();

		public virtual bool OnCreateOptionsMenu(IMenu menu) => true;

		public virtual bool OnOptionsItemSelected(IMenuItem item) => false;

		// Fragments follow the activity's state (FragmentActivity).
		internal virtual void MoveFragments(int state) { }

		internal virtual bool DispatchOptionsItem(IMenuItem item) => OnOptionsItemSelected(item);

		internal virtual void CreateOptionsMenu(IMenu menu) => OnCreateOptionsMenu(menu);

		// The lifecycle, as the system drives it (Android.StandIn.Host).
		internal void PerformCreate(Intent intent)
		{
			Intent = intent;
			State = 1;
			MoveFragments(1);
			// The stub always passes null as savedInstanceState, to OnCreate and to the callbacks.
			// Android passes the saved state when it recreates an activity, so code checking for
			// null here always takes its first-start path.
			OnCreate(null);
			Notify(c => c.OnActivityCreated(this, null));
		}

		internal void PerformStart()
		{
			MoveFragments(2);
			State = 2;
			MoveFragments(3);
		}

		internal void PerformResume()
		{
			OnResume();
			State = 3;
			Notify(c => c.OnActivityResumed(this));
			MoveFragments(4);
		}

		internal void PerformPause()
		{
			MoveFragments(3);
			OnPause();
			State = 4;
		}

		internal void PerformStop()
		{
			MoveFragments(2);
			State = 5;
		}

		internal void PerformDestroy()
		{
			MoveFragments(0);
			State = 6;
		}

		void Notify(Action<Application.IActivityLifecycleCallbacks> call)
		{
			foreach (var c in (Application.Context as Application)?.Callbacks.ToList() ?? new List<Application.IActivityLifecycleCallbacks>())
				call(c);
		}
	}

	// A dialog window: title, message, content view and up to three buttons; the host shows the open ones.
	public class Dialog : Java.Lang.Object, IDialogInterface
	{
		internal readonly Dictionary<DialogButtonType, (string Text, Action<IDialogInterface, int> OnClick)> Buttons = new Dictionary<DialogButtonType, (string, Action<IDialogInterface, int>)>();
		IDialogInterfaceOnCancelListener _cancelListener;
		IDialogInterfaceOnDismissListener _dismissListener;
		bool _shown;

		public Dialog(Context context)
		{
			Context = context;
		}

		public Context Context { get; }
		public bool IsShowing { get; private set; }
		internal bool Cancelable { get; private set; } = true;
		internal string TitleText { get; set; }
		internal string MessageText { get; set; }
		internal View ContentView { get; set; }

		public void SetCancelable(bool flag) => Cancelable = flag;
		public void SetContentView(View view) => ContentView = view;
		public void SetOnCancelListener(IDialogInterfaceOnCancelListener listener) => _cancelListener = listener;
		public void SetOnDismissListener(IDialogInterfaceOnDismissListener listener) => _dismissListener = listener;

		public virtual void Show()
		{
			if (IsShowing)
				return;
			IsShowing = true;
			Host.Dialogs.Add(this);
			if (!_shown)
				Recorder.Record("dialog: " + Host.DescribeDialogLine(this));
			_shown = true;
		}

		// Hidden while its activity is stopped (no dismiss listeners run).
		internal void Hide()
		{
			IsShowing = false;
			Host.Dialogs.Remove(this);
		}

		public void Dismiss()
		{
			if (!IsShowing)
				return;
			Hide();
			_dismissListener?.OnDismiss(this);
		}

		public void Cancel()
		{
			_cancelListener?.OnCancel(this);
			Dismiss();
		}

		// The user pressed a button: its handler runs and the dialog closes.
		internal virtual void Press(DialogButtonType which)
		{
			if (!Buttons.TryGetValue(which, out var b))
				throw new InvalidOperationException("the dialog has no such button");
			b.OnClick?.Invoke(this, (int)which);
			Dismiss();
		}
	}

	// A time picker; the user's answer comes from the host (Host.Time), or OK keeps the time it opened with.
	public class TimePickerDialog : Dialog
	{
		readonly IOnTimeSetListener _listener;

		/// <summary>
		/// The stub ignores is24HourView; Android uses it to choose the picker's clock format.
		/// </summary>
		public TimePickerDialog(Context context, IOnTimeSetListener listener, int hourOfDay, int minute, bool is24HourView) : base(context)
		{
			_listener = listener;
			Hour = hourOfDay;
			Minute = minute;
			TitleText = "Set time";
			// OK gives the listener a new TimePicker, not the dialog's own picker as Android does.
			// Only the hour and minute it passes carry the answer.
			Buttons[DialogButtonType.Positive] = ("OK", (d, w) => _listener?.OnTimeSet(new TimePicker(context), Hour, Minute));
			Buttons[DialogButtonType.Negative] = ("Cancel", (d, w) => Cancel());
		}

		internal int Hour { get; set; }
		internal int Minute { get; set; }

		public void UpdateTime(int hourOfDay, int minuteOfHour)
		{
			Hour = hourOfDay;
			Minute = minuteOfHour;
		}

		public interface IOnTimeSetListener : Java.Lang.IJavaObject
		{
			void OnTimeSet(TimePicker view, int hourOfDay, int minute);
		}
	}
}
