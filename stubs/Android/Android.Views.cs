// Stand-in for the Android host: Android.Views of Mono.Android (views as in-memory objects, layout inflation from the app's XML, menus).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Android.Content;
using Android.StandIn;
using AndroidX.Fragment.App;

namespace Android.Views
{
	/// <summary>
	/// Models views as plain in-memory objects that are never measured or drawn. The layout
	/// inflater builds them from the app's layout XML by matching tag names, through reflection, to
	/// view and fragment types. Menus are filled from menu XML the same way.
	/// </summary>
	public enum ViewStates
	{
		Visible = 0, Invisible = 4, Gone = 8
	}

	[Flags]
	public enum GravityFlags
	{
		Top = 48, Bottom = 80
	}

	public class View : Java.Lang.Object
	{
		public const int NoId = -1;
		IOnClickListener _clickListener;
		internal readonly Dictionary<string, string> Attrs = new Dictionary<string, string>();

		public View(Context context)
		{
			Context = context;
		}

		public Context Context { get; }
		public virtual int Id { get; set; } = NoId;
		public virtual ViewStates Visibility { get; set; }
		public virtual bool Enabled { get; set; } = true;
		public float Alpha { get; set; } = 1f;
		public ViewGroup Parent { get; internal set; }
		public Android.Graphics.Drawables.Drawable Background { get; set; }

		// Visible, and so are all its parents, up to an activity's window.
		public bool IsShown => Visibility == ViewStates.Visible && (Parent == null ? Host.IsWindowRoot(this) : Parent.IsShown && Host.ShownChildren(Parent).Contains(this));

		public event EventHandler Click;
		public event EventHandler<LongClickEventArgs> LongClick;

		public void SetOnClickListener(IOnClickListener l) => _clickListener = l;

		public virtual bool PerformClick()
		{
			if (Click == null && _clickListener == null)
				return false;
			// Both the Click handlers and a listener set by SetOnClickListener run here. In
			// Xamarin.Android, Click is carried by the view's single OnClickListener, so either
			// one replaces the other.
			Click?.Invoke(this, EventArgs.Empty);
			_clickListener?.OnClick(this);
			return true;
		}

		public void PerformLongClick() => LongClick?.Invoke(this, new LongClickEventArgs());

		public virtual View FindViewById(int id) => Id == id ? this : null;

		public T FindViewById<T>(int id) where T : View => (T)FindViewById(id);

		public ViewPropertyAnimator Animate() => new ViewPropertyAnimator(this);

		public void SetBackgroundColor(Android.Graphics.Color color) => Background = new Android.Graphics.Drawables.ColorDrawable(color);

		public void SetBackgroundResource(int resid) => Background = resid == 0 ? null : new Android.Graphics.Drawables.Drawable(AppRes.Drawable(resid));

		public bool Post(Action action)
		{
			MainThread.Post(action);
			return true;
		}

		// Called by the inflater once the view and its children are built from XML (Attrs holds the XML attributes).
		protected internal virtual void OnFinishInflate() { }

		// What the host shows of this view on the screen; null to show nothing of it.
		internal virtual string Describe() => null;

		public interface IOnClickListener : Java.Lang.IJavaObject
		{
			void OnClick(View v);
		}

		public class LongClickEventArgs : EventArgs
		{
		}
	}

	public class ViewGroup : View
	{
		internal readonly List<View> Children = new List<View>();

		public ViewGroup(Context context) : base(context) { }

		public int ChildCount => Children.Count;
		public View GetChildAt(int index) => index >= 0 && index < Children.Count ? Children[index] : null;

		public virtual void AddView(View child)
		{
			if (child.Parent != null)
				throw new Java.Lang.IllegalStateException("The specified child already has a parent. You must call removeView() on the child's parent first.");
			child.Parent = this;
			Children.Add(child);
		}

		public virtual void RemoveView(View view)
		{
			if (Children.Remove(view))
				view.Parent = null;
		}

		public virtual void RemoveAllViews()
		{
			foreach (var c in Children)
				c.Parent = null;
			Children.Clear();
		}

		public override View FindViewById(int id)
		{
			if (Id == id)
				return this;
			foreach (var c in Children)
				if (c.FindViewById(id) is View v)
					return v;
			return null;
		}
	}

	public class ViewPropertyAnimator : Java.Lang.Object
	{
		readonly View _view;
		float? _alpha;
		Java.Lang.IRunnable _endAction;

		internal ViewPropertyAnimator(View view)
		{
			_view = view;
		}

		public ViewPropertyAnimator Alpha(float value) { _alpha = value; return this; }
		public ViewPropertyAnimator SetDuration(long duration) => this;
		public ViewPropertyAnimator WithEndAction(Java.Lang.IRunnable runnable) { _endAction = runnable; return this; }

		// The animation ends at once: the view takes its end values, then the end action runs.
		public void Start()
		{
			if (_alpha.HasValue)
				_view.Alpha = _alpha.Value;
			_endAction?.Run();
		}
	}

	// Builds views from the app's layout XML. Fragments in a layout go to the fragment manager that owns the inflater.
	public class LayoutInflater : Java.Lang.Object
	{
		static Dictionary<string, Type> _viewTypes;
		readonly FragmentManager _fragments;

		internal LayoutInflater(Context context, FragmentManager fragments)
		{
			Context = context;
			_fragments = fragments;
		}

		public Context Context { get; }

		public static LayoutInflater From(Context context) => new LayoutInflater(context, (context as FragmentActivity)?.SupportFragmentManager);

		public View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);

		public View Inflate(int resource, ViewGroup root, bool attachToRoot)
		{
			if (AppRes.Kind(resource) != "layout")
				throw new Android.Content.Res.Resources.NotFoundException("Resource ID #0x" + resource.ToString("x") + " is not a layout");
			var view = Create(AppRes.Xml(resource), root);
			if (root != null && attachToRoot)
			{
				root.AddView(view);
				return root;
			}
			return view;
		}

		static string Attr(XElement e, string name)
		{
			return e.Attributes().FirstOrDefault(x => x.Name.LocalName == name && x.Name.Namespace == AppRes.AndroidNs)?.Value;
		}

		static int RefId(string value, string kind)
		{
			var r = AppRes.Ref(value) ?? throw new InflateException("not a resource reference: " + value);
			return AppRes.Id(kind, r.Name, kind == "id");
		}

		View Create(XElement e, ViewGroup parent)
		{
			var name = e.Name.LocalName;
			var line = ((System.Xml.IXmlLineInfo)e).LineNumber;
			if (name == "fragment")
			{
				var fragmentClass = Attr(e, "name");
				var id = RefId(Attr(e, "id"), "id");
				if (_fragments == null)
					throw new InflateException("line " + line + ": <" + name + "> needs a FragmentActivity or Fragment to host " + fragmentClass);
				return _fragments.Inflated(ViewType(fragmentClass, line, typeof(Fragment)), id, parent);
			}
			var type = ViewType(name, line, typeof(View));
			var view = (View)Activator.CreateInstance(type, Context);
			foreach (var a in e.Attributes())
				view.Attrs[(a.Name.Namespace == AppRes.AndroidNs ? "android:" : "app:") + a.Name.LocalName] = a.Value;
			if (Attr(e, "id") is string idRef)
				view.Id = RefId(idRef, "id");
			if (Attr(e, "visibility") is string visibility)
				view.Visibility = Visibility(visibility);
			if (view is ViewGroup group)
				foreach (var c in e.Elements())
					group.AddView(Create(c, group));
			view.OnFinishInflate();
			return view;
		}

		/// <summary>
		/// Any value but "gone", including "invisible", gives Visible here; Android makes an
		/// "invisible" view Invisible.
		/// </summary>
		static ViewStates Visibility(string value) => value == "gone" ? ViewStates.Gone : ViewStates.Visible;

		// Short names are android.widget classes; others are the bindings' full names.
		static Type ViewType(string javaName, int line, Type baseType)
		{
			if (_viewTypes == null)
			{
				var types = new Dictionary<string, Type>();
				foreach (var asm in new[] { typeof(View).Assembly, AppRes.App })
					foreach (var t in asm.GetTypes().Where(t => !t.IsAbstract && (typeof(View).IsAssignableFrom(t) || typeof(Fragment).IsAssignableFrom(t))))
						types[t.FullName.Replace('+', '.').ToLowerInvariant()] = t;
				_viewTypes = types;
			}
			var n = (javaName ?? "").ToLowerInvariant();
			// Names are matched case-insensitively, and a short name is looked up only under
			// android.widget. Android's inflater also tries android.view, android.webkit and
			// android.app for short names, so a short View or ViewStub tag fails here.
			var c = n.Contains('.') ? n : "android.widget." + n;
			if (_viewTypes.TryGetValue(c, out var type) && baseType.IsAssignableFrom(type))
				return type;
			throw new InflateException("Binary XML file line #" + line + ": Error inflating class " + javaName);
		}
	}

	public class InflateException : Java.Lang.RuntimeException
	{
		public InflateException(string message) : base(message) { }
	}

	public interface IMenuItem : Java.Lang.IJavaObject
	{
		int ItemId { get; }
	}

	public interface IMenu : Java.Lang.IJavaObject
	{
		IMenuItem FindItem(int id);
	}

	// Inflates Resources/menu/&lt;name&gt;.xml into a menu (items of groups are listed in order).
	public class MenuInflater : Java.Lang.Object
	{
		public MenuInflater(Context context) { }

		public void Inflate(int menuRes, IMenu menu) => Add(AppRes.Xml(menuRes), (Menu)menu);

		static void Add(XElement xml, Menu menu)
		{
			// Only each item's id and title are read, and an item's nested menu is not walked.
			// Android's inflater also reads attributes such as icon, order and checkable, and
			// turns a nested menu into a submenu.
			foreach (var e in xml.Elements())
			{
				string A(string n) => (string)e.Attribute(AppRes.AndroidNs + n);
				var id = A("id") is string r ? AppRes.Id("id", AppRes.Ref(r).Value.Name, true) : 0;
				if (e.Name.LocalName == "group")
				{
					Add(e, menu);
					continue;
				}
				menu.Add(id, AppRes.Text(A("title")));
			}
		}
	}

	internal class Menu : Java.Lang.Object, IMenu
	{
		internal readonly List<MenuItem> Items = new List<MenuItem>();
		public IMenuItem FindItem(int id) => Items.FirstOrDefault(i => i.ItemId == id);

		public void Add(int itemId, string title) => Items.Add(new MenuItem { ItemId = itemId, Title = title });
	}

	internal class MenuItem : Java.Lang.Object, IMenuItem
	{
		public int ItemId { get; set; }
		public string Title { get; set; }
		public bool IsChecked { get; private set; }
		public MenuItem SetChecked(bool @checked) { IsChecked = @checked; return this; }
	}
}
