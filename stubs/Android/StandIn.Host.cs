// Stand-in for the Android host: the system side (activity task, windows, dialogs) and the user's hands, for the host runner and tests.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;

namespace Android.StandIn
{
	// A user action the screen does not allow (no such view, not shown, no dialog...).
	public class HostException : Exception
	{
		public HostException(string message) : base(message) { }
	}

	/// <summary>
	/// The device: starts the app, plays the user (each action runs on the UI thread, then waits until the app is
	/// idle), and describes the screen. Everything here may be called from any thread but the UI thread.
	/// </summary>
	public static class Host
	{
		internal static readonly List<Activity> Stack = new List<Activity>();
		internal static readonly List<Dialog> Dialogs = new List<Dialog>();

		static Host()
		{
			MainThread.Drained += Settle;
		}

		public static Android.Content.Res.Configuration Configuration { get; } = new Android.Content.Res.Configuration();
		public static Android.Util.DisplayMetrics Display { get; } = new Android.Util.DisplayMetrics();

		// The activity in front (resumed), or null when the app has no activity left.
		public static Activity ResumedActivity => MainThread.Invoke(() => Resumed);

		internal static Activity Resumed => Stack.LastOrDefault(a => a.State == 3);

		// The dialog in front, or null.
		public static Dialog OpenDialog => MainThread.Invoke(() => Dialogs.LastOrDefault());

		// Name of the theme style the front activity set (SetTheme), or null.
		public static string ThemeName => Get(() => AppRes.Name(Front().Theme.StyleId));

		// Installs (loads the packaged resources of) the app and starts it as the launcher would.
		public static void Start(Assembly app)
		{
			Act(() =>
			{
				foreach (var a in Stack.ToList())
					Destroy(a);
				Dialogs.Clear();
				Recorder.Clear();
				AppRes.Load(app);
				SharedPrefs.Default.Load();
				var types = app.GetTypes();
				var appType = types.First(t => t.GetCustomAttribute<ApplicationAttribute>() != null);
				var application = (Application)Activator.CreateInstance(appType, Java.Lang.Object.NewHandle(), Android.Runtime.JniHandleOwnership.DoNotTransfer);
				Application.Context = application;
				application.OnCreate();
				var launcher = types.FirstOrDefault(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true)
					?? throw new HostException("the app has no [Activity(MainLauncher = true)]");
				application.StartActivity(new Intent(application, launcher));
			});
		}

		// Runs code on the UI thread (as the app would) and waits until the app is idle again.
		public static void Run(Action action) => Act(action);

		// Reads something on the UI thread.
		public static T Get<T>(Func<T> func)
		{
			try
			{
				return MainThread.Invoke(func);
			}
			catch (AggregateException e) when (e.InnerException is HostException h)
			{
				throw h;
			}
		}

		// Waits until the app is idle (see MainThread.WaitIdle), e.g. after "wait MS".
		public static void Idle() => MainThread.WaitIdle();

		static void Act(Action action)
		{
			try
			{
				Get(() => { action(); return 0; });
			}
			catch (AggregateException e)
			{
				Recorder.Record("crash: " + e.InnerException.GetType().Name + ": " + e.InnerException.Message);
				throw new InvalidOperationException("The app crashed: " + e.InnerException.Message, e.InnerException);
			}
			MainThread.WaitIdle();
		}

		// ---- the system: activities and windows ----

		internal static void StartActivity(Context from, Intent intent)
		{
			if (intent.ComponentType == null)
			{
				// Another app would handle it: the device has no store app, and the rest are noted as sent out.
				if (intent.Data?.Scheme == "market")
					throw new ActivityNotFoundException("No Activity found to handle " + intent);
				Recorder.Record("intent: " + intent);
				return;
			}
			if (!typeof(Activity).IsAssignableFrom(intent.ComponentType))
				throw new ActivityNotFoundException("Unable to find explicit activity class " + intent.ComponentType.FullName);
			var copy = new Intent(intent);
			MainThread.Post(() => Launch(copy));
		}

		static void Launch(Intent intent)
		{
			var top = Stack.LastOrDefault(a => !a.IsFinishing);
			if (top != null && top.State == 3)
				top.PerformPause();
			var activity = (Activity)Activator.CreateInstance(intent.ComponentType);
			Stack.Add(activity);
			activity.PerformCreate(intent);
			activity.PerformStart();
			activity.PerformResume();
			if (top != null && top.State == 4)
				top.PerformStop();
		}

		internal static void Destroy(Activity activity)
		{
			if (!Stack.Remove(activity))
				return;
			if (activity.State == 3)
				activity.PerformPause();
			if (activity.State == 2 || activity.State == 4)
				activity.PerformStop();
			activity.PerformDestroy();
			foreach (var d in Dialogs.Where(d => d.Context == activity).ToList())
				d.Hide();
		}

		// When the queue has drained: the activity on top is resumed, and its options menu made.
		static void Settle()
		{
			var top = Stack.LastOrDefault(a => !a.IsFinishing);
			if (top == null)
				return;
			if (top.State == 5)
				top.PerformStart();
			if (top.State != 3)
				top.PerformResume();
			if (top.OptionsMenu == null)
			{
				var menu = new Android.Views.Menu();
				top.CreateOptionsMenu(menu);
				top.OptionsMenu = menu;
			}
		}

		internal static bool IsWindowRoot(View view) => Stack.Any(a => a.ContentRoot == view) || Dialogs.Any(d => d.ContentView == view);

		// ---- the user ----

		static Activity Front() => Resumed ?? throw new HostException("no activity is in front (the app is closed)");

		// The shown view with that id name: in the dialog in front if one is open, else on the activity's screen.
		public static View Find(string idName) => Get(() => FindShown(idName));

		static View FindShown(string idName)
		{
			var id = AppRes.Id("id", idName);
			if (id == 0)
				throw new HostException("the app has no id " + idName);
			var dialog = Dialogs.LastOrDefault();
			var root = dialog != null ? dialog.ContentView : Front().ContentRoot;
			return Shown(root).FirstOrDefault(v => v.Id == id)
				?? throw new HostException("no view " + idName + " is shown" + (dialog != null ? " in the open dialog" : " on " + Front().GetType().Name));
		}

		// The views a user sees, parents first.
		internal static IEnumerable<View> Shown(View view)
		{
			if (view == null || view.Visibility != ViewStates.Visible)
				yield break;
			yield return view;
			if (view is ViewGroup g)
				foreach (var c in ShownChildren(g))
					foreach (var v in Shown(c))
						yield return v;
		}

		internal static IEnumerable<View> ShownChildren(ViewGroup g) => g is IPagedChildren p ? p.ShownChildren : g.Children.ToList();

		// Taps a view: the first of it and its parents that takes clicks gets the click.
		public static void Tap(string idName) => Act(() =>
		{
			var view = FindShown(idName);
			if (!view.Enabled)
				throw new HostException(idName + " is disabled");
			for (var v = view; v != null; v = v.Parent)
			{
				if (v.Parent is AdapterView list)
				{
					list.TapRow(list.Children.IndexOf(v), false);
					return;
				}
				if (v.PerformClick())
					return;
			}
		});

		// Types into an EditText: its text becomes TEXT (TextChanged runs).
		public static void Type(string idName, string text) => Act(() =>
		{
			var view = FindShown(idName) as EditText ?? throw new HostException(idName + " is not an EditText");
			view.Text = text;
		});

		// Taps (or long-taps) row N of a list.
		public static void Item(string idName, int row, bool longTap = false) => Act(() =>
		{
			var view = FindShown(idName);
			if (!(view is AdapterView || view is IRowList))
				throw new HostException(idName + " is not a list");
			var count = ((ViewGroup)view).ChildCount;
			if (row < 0 || row >= count)
				throw new HostException(idName + " shows " + count + " rows");
			if (view is AdapterView list)
				list.TapRow(row, longTap);
			else
				((IRowList)view).TapRow(row, longTap);
		});

		// The back key: closes the dialog in front (if cancelable), else the activity handles it.
		public static void Back() => Act(() =>
		{
			var dialog = Dialogs.LastOrDefault();
			if (dialog != null)
			{
				if (dialog.Cancelable)
					dialog.Cancel();
				return;
			}
			// An open drawer closes first (DrawerLayout takes the back key).
			var drawer = All(Front().ContentRoot).OfType<AndroidX.DrawerLayout.Widget.DrawerLayout>().FirstOrDefault(d => d.AnyOpen);
			if (drawer != null)
				drawer.CloseDrawers();
			else
				Front().OnBackPressed();
		});

		// Picks an options-menu item of the front activity by id name ("home" is the Up button).
		public static void Menu(string idName) => Act(() =>
		{
			var a = Front();
			IMenuItem item;
			if (idName == "home")
			{
				if (!((a as AndroidX.AppCompat.App.AppCompatActivity)?.SupportActionBar?.HomeAsUp ?? false))
					throw new HostException("the action bar shows no Up button");
				item = new MenuItem { ItemId = Android.Resource.Id.Home };
			}
			else
			{
				var id = AppRes.Id("id", idName);
				item = a.OptionsMenu?.FindItem(id);
				if (item == null)
					throw new HostException("the options menu shows no " + idName);
			}
			a.DispatchOptionsItem(item);
		});

		// Presses a button of the dialog in front: "positive", "negative" or "neutral".
		public static void Button(string which) => Act(() =>
		{
			var dialog = Dialogs.LastOrDefault() ?? throw new HostException("no dialog is open");
			var w = which == "positive" ? DialogButtonType.Positive : which == "negative" ? DialogButtonType.Negative : which == "neutral" ? DialogButtonType.Neutral : 0;
			if (!dialog.Buttons.ContainsKey(w))
				throw new HostException("the dialog has no " + which + " button");
			dialog.Press(w);
		});

		// Answers the time picker in front with hour:minute.
		public static void Time(int hour, int minute) => Act(() =>
		{
			var picker = Dialogs.LastOrDefault() as TimePickerDialog ?? throw new HostException("no time picker is open");
			picker.UpdateTime(hour, minute);
			picker.Press(DialogButtonType.Positive);
		});

		// Picks an item (by id name) of the front activity's navigation drawer.
		public static void Nav(string idName) => Act(() =>
		{
			var nav = All(Front().ContentRoot).OfType<Google.Android.Material.Navigation.NavigationView>().FirstOrDefault()
				?? throw new HostException(Front().GetType().Name + " has no navigation drawer");
			var item = nav.Menu.FindItem(AppRes.Id("id", idName));
			if (item == null)
				throw new HostException("the drawer has no item " + idName);
			nav.Select(item);
		});

		// Picks tab N (from 0) of the shown TabLayout.
		public static void Tab(int n) => Act(() =>
		{
			var tabs = Shown(Front().ContentRoot).OfType<Google.Android.Material.Tabs.TabLayout>().FirstOrDefault()
				?? throw new HostException("no tabs are shown");
			(tabs.GetTabAt(n) ?? throw new HostException("there are " + tabs.TabCount + " tabs")).Select();
		});

		// Pulls the SwipeRefreshLayout with that id name down.
		public static void Swipe(string idName) => Act(() =>
			(FindShown(idName) as AndroidX.SwipeRefreshLayout.Widget.SwipeRefreshLayout ?? throw new HostException(idName + " is no SwipeRefreshLayout")).Pull());

		// Changes a preference shown on the settings screen (a list entry's value or text, true/false, a text).
		public static void Pref(string key, string value) => Act(() => FindPref(key).Change(value));

		// Clicks a preference shown on the settings screen.
		public static void PrefClick(string key) => Act(() => FindPref(key).Click());

		static AndroidX.Preference.Preference FindPref(string key)
		{
			return Shown(Front().ContentRoot).OfType<AndroidX.Preference.PreferenceFragmentCompat.PreferenceRow>().Select(r => r.Preference).FirstOrDefault(x => x.Key == key)
				?? throw new HostException("no preference " + key + " is shown");
		}

		static IEnumerable<View> All(View view) => new[] { view }.Concat(view is ViewGroup g ? g.Children.ToList().SelectMany(All) : Enumerable.Empty<View>());

		// ---- the screen ----

		// The screen as text: the front activity, its shown views, lists' rows, options menu and the dialog in front.
		public static string Screen() => Get(() =>
		{
			var sb = new StringBuilder();
			var a = Resumed;
			if (a == null)
				return "(no activity: the app is closed)\n";
			sb.Append("activity ").Append(a.GetType().Name).Append(" \"").Append(a.Title).Append("\"");
			if (a.Theme.StyleId != 0)
				sb.Append(" theme ").Append(AppRes.Name(a.Theme.StyleId));
			sb.AppendLine();
			foreach (var c in a.ContentRoot.Children)
				Describe(c, sb, 1);
			if (a.OptionsMenu is Android.Views.Menu m && m.Items.Any())
				sb.AppendLine("  menu: " + string.Join(", ", m.Items.Select(i => AppRes.Name(i.ItemId) + " \"" + i.Title + "\"")));
			foreach (var d in Dialogs)
			{
				sb.AppendLine("dialog " + DescribeDialogLine(d));
				Describe(d.ContentView, sb, 1);
			}
			return sb.ToString();
		});

		internal static string DescribeDialogLine(Dialog d)
		{
			var parts = new List<string>();
			if (d.TitleText != null)
				parts.Add("\"" + d.TitleText + "\"");
			if (d.MessageText != null)
				parts.Add(d.MessageText);
			if (d is TimePickerDialog t)
				parts.Add($"time {t.Hour:00}:{t.Minute:00}");
			foreach (var b in d.Buttons.OrderByDescending(b => b.Key))
				parts.Add("[" + (b.Key == DialogButtonType.Positive ? "positive" : b.Key == DialogButtonType.Negative ? "negative" : "neutral") + " \"" + b.Value.Text + "\"]");
			return parts.Count == 0 ? "(untitled)" : string.Join(" ", parts);
		}

		static void Describe(View view, StringBuilder sb, int depth)
		{
			if (view == null || view.Visibility != ViewStates.Visible)
				return;
			var text = view.Describe();
			var name = view.Id > 0 ? AppRes.Name(view.Id) : null;
			if (name != null || text != null)
			{
				sb.Append(' ', depth * 2).Append(name ?? "-").Append(' ').Append(view.GetType().Name);
				if (text != null)
					sb.Append(' ').Append(text);
				if (!view.Enabled)
					sb.Append(" (disabled)");
				sb.AppendLine();
				depth++;
			}
			if (view is AdapterView || view is IRowList)
			{
				var rows = ((ViewGroup)view).Children;
				for (var i = 0; i < rows.Count; i++)
					sb.Append(' ', depth * 2).Append("row ").Append(i).Append(": ").AppendLine(RowText(rows[i]));
				return;
			}
			if (view is ViewGroup g)
				foreach (var c in ShownChildren(g))
					Describe(c, sb, depth);
		}

		// A list row in one line: the texts of its shown views.
		internal static string RowText(View row) => string.Join(" | ", Shown(row).Where(v => !(v is ViewGroup) || v is IRowList)
			.Select(v => v is TextView t && !(v is CompoundButton) ? t.Text : v.Describe()).Where(t => !string.IsNullOrEmpty(t))) + (row.Alpha < 1 ? " (dimmed)" : "")
			+ (row.Background is Android.Graphics.Drawables.ColorDrawable c ? " (background " + c.Color + ")" : "");
	}

	// A view group that shows only some of its children (a pager's current page, a closed drawer's content).
	internal interface IPagedChildren
	{
		IEnumerable<View> ShownChildren { get; }
	}

	// A list whose rows are its children and are tapped by position (RecyclerView).
	internal interface IRowList
	{
		void TapRow(int position, bool longTap);
	}
}
