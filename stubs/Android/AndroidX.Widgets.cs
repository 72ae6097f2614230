// Stand-in for the Android host: AndroidX ViewPager (+ FragmentStatePagerAdapter), RecyclerView, SwipeRefreshLayout, DrawerLayout, Core.View.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.StandIn;
using Android.Views;
using AndroidX.Fragment.App;

namespace AndroidX.ViewPager.Widget
{
	public abstract class PagerAdapter : Java.Lang.Object
	{
		public const int PositionUnchanged = -1;
		public const int PositionNone = -2;

		public abstract int Count { get; }
		public abstract bool IsViewFromObject(View view, Java.Lang.Object @object);
		public virtual Java.Lang.Object InstantiateItem(ViewGroup container, int position) => throw new NotSupportedException();
		public virtual void DestroyItem(ViewGroup container, int position, Java.Lang.Object @object) => throw new NotSupportedException();

		public virtual void FinishUpdate(ViewGroup container) { }

		public virtual Java.Lang.ICharSequence GetPageTitleFormatted(int position) => null;
		public virtual int GetItemPosition(Java.Lang.Object @object) => PositionUnchanged;
	}

	// Shows its current page; keeps the pages within OffscreenPageLimit of it made (once on a window).
	public class ViewPager : ViewGroup, IPagedChildren
	{
		PagerAdapter _adapter;
		int _current, _limit = 1;
		readonly Dictionary<int, Java.Lang.Object> _items = new Dictionary<int, Java.Lang.Object>();

		public ViewPager(Context context) : base(context) { }

		internal event Action PagesChanged;

		public PagerAdapter Adapter
		{
			get => _adapter;
			set
			{
				_adapter = value;
				_items.Clear();
				_current = 0;
				Post(Populate);
			}
		}

		public int OffscreenPageLimit
		{
			get => _limit;
			set { _limit = Math.Max(1, value); Post(Populate); }
		}

		public int CurrentItem
		{
			get => _current;
			set => SetCurrentItem(value, true);
		}

		/// <summary>
		/// smoothScroll is ignored here; ViewPager in AndroidX animates to the page when it is
		/// true.
		/// </summary>
		public void SetCurrentItem(int item, bool smoothScroll)
		{
			if (_adapter == null)
				return;
			item = Math.Max(0, Math.Min(item, _adapter.Count - 1));
			if (item == _current)
				return;
			_current = item;
			Populate();
			PagesChanged?.Invoke();
		}

		void Populate()
		{
			if (_adapter == null || !IsOnWindow())
				return;
			for (var p = Math.Max(0, _current - _limit); p <= Math.Min(_adapter.Count - 1, _current + _limit); p++)
				if (!_items.ContainsKey(p))
					_items[p] = _adapter.InstantiateItem(this, p);
			foreach (var p in _items.Keys.Where(p => Math.Abs(p - _current) > _limit).ToList())
			{
				_adapter.DestroyItem(this, p, _items[p]);
				_items.Remove(p);
			}
			_adapter.FinishUpdate(this);
		}

		bool IsOnWindow()
		{
			View v = this;
			while (v.Parent != null)
				v = v.Parent;
			return Host.IsWindowRoot(v);
		}

		IEnumerable<View> IPagedChildren.ShownChildren => _items.TryGetValue(_current, out var page) ? Children.Where(c => _adapter.IsViewFromObject(c, page)).ToList() : Enumerable.Empty<View>();

		internal override string Describe() => _adapter == null ? null : "page " + (_current + 1) + " of " + _adapter.Count;
	}
}

namespace AndroidX.Fragment.App
{
	using AndroidX.ViewPager.Widget;

	// Pages that are fragments, added to the given fragment manager into the pager (and removed when out of reach).
	public abstract class FragmentStatePagerAdapter : PagerAdapter
	{
		readonly FragmentManager _manager;
		readonly Dictionary<int, AndroidX.Fragment.App.Fragment> _fragments = new Dictionary<int, AndroidX.Fragment.App.Fragment>();
		FragmentTransaction _transaction;

		protected FragmentStatePagerAdapter(FragmentManager fm)
		{
			_manager = fm;
		}

		public abstract AndroidX.Fragment.App.Fragment GetItem(int position);

		public override Java.Lang.Object InstantiateItem(ViewGroup container, int position)
		{
			if (_fragments.TryGetValue(position, out var f))
				return f;
			// A pager made again gets back, as its saved state would give them, the pages that its manager has kept.
			f = _manager.Added.FirstOrDefault(x => x.ContainerId == container.Id && x.PagerPosition == position);
			if (f != null)
				return _fragments[position] = f;
			f = GetItem(position) ?? throw new NullReferenceException("GetItem(" + position + ") returned null");
			_fragments[position] = f;
			f.PagerPosition = position;
			(_transaction ??= _manager.BeginTransaction()).Add(container.Id, f);
			return f;
		}

		public override void DestroyItem(ViewGroup container, int position, Java.Lang.Object @object)
		{
			// The page's state is not saved in this stub; AndroidX keeps the removed fragment's
			// saved state and restores it when that page is made again.
			_fragments.Remove(position);
			(_transaction ??= _manager.BeginTransaction()).Remove((AndroidX.Fragment.App.Fragment)@object);
		}

		public override void FinishUpdate(ViewGroup container)
		{
			_transaction?.CommitNow();
			_transaction = null;
		}

		public override bool IsViewFromObject(View view, Java.Lang.Object @object) => ((AndroidX.Fragment.App.Fragment)@object).View == view;
	}
}

namespace AndroidX.RecyclerView.Widget
{
	// Creates and binds a holder per row (the rows are its children).
	public class RecyclerView : ViewGroup, IRowList
	{
		Adapter _adapter;
		readonly List<ViewHolder> _holders = new List<ViewHolder>();

		public RecyclerView(Context context) : base(context) { }

		public event EventHandler<ChildViewAttachedToWindowEventArgs> ChildViewAttachedToWindow;

		public int GetChildAdapterPosition(View child) => _holders.FirstOrDefault(h => h.ItemView == child)?.AdapterPosition ?? -1;

		/// <summary>
		/// The layout manager is ignored here; AndroidX's RecyclerView lays out and shows no rows
		/// without one.
		/// </summary>
		public void SetLayoutManager(LayoutManager layout) { }

		public void SetAdapter(Adapter adapter)
		{
			_adapter = adapter;
			_holders.Clear();
			Render();
		}

		void Render()
		{
			RemoveAllViews();
			// Every item gets its own holder and is bound at once, with no recycling; AndroidX
			// binds only the rows on screen and reuses holders.
			for (var i = 0; i < (_adapter?.ItemCount ?? 0); i++)
			{
				var h = _adapter.OnCreateViewHolder(this, _adapter.GetItemViewType(i));
				h.AdapterPosition = i;
				_holders.Add(h);
				_adapter.OnBindViewHolder(h, i);
				AddView(h.ItemView);
				ChildViewAttachedToWindow?.Invoke(this, new ChildViewAttachedToWindowEventArgs(h.ItemView));
			}
		}

		public class ChildViewAttachedToWindowEventArgs : EventArgs
		{
			public ChildViewAttachedToWindowEventArgs(View view) { View = view; }
			public View View { get; }
		}

		public abstract class LayoutManager : Java.Lang.Object { }

		void IRowList.TapRow(int position, bool longTap)
		{
			var row = GetChildAt(position);
			if (longTap)
				row.PerformLongClick();
			else
				row.PerformClick();
		}

		internal override string Describe() => ChildCount + " rows";

		public abstract class Adapter : Java.Lang.Object
		{
			public abstract int ItemCount { get; }
			public abstract ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType);
			public abstract void OnBindViewHolder(ViewHolder holder, int position);
			public virtual int GetItemViewType(int position) => 0;
		}

		public abstract class ViewHolder : Java.Lang.Object
		{
			protected ViewHolder(View itemView)
			{
				ItemView = itemView ?? throw new ArgumentException("itemView may not be null");
			}

			public View ItemView { get; }
			public int AdapterPosition { get; internal set; } = -1;
		}
	}
}

namespace AndroidX.RecyclerView.Widget
{
	public class LinearLayoutManager : RecyclerView.LayoutManager
	{
		public LinearLayoutManager(Context context) { }
	}
}

namespace AndroidX.SwipeRefreshLayout.Widget
{
	public class SwipeRefreshLayout : ViewGroup
	{
		public SwipeRefreshLayout(Context context) : base(context) { }

		public bool Refreshing { get; set; }

		public event EventHandler Refresh;

		// A user's pull down: the spinner shows and Refresh is raised.
		internal void Pull()
		{
			Refreshing = true;
			Refresh?.Invoke(this, EventArgs.Empty);
		}

		internal override string Describe() => Refreshing ? "(refreshing)" : null;
	}
}

namespace AndroidX.Core.View
{
	public static class GravityCompat
	{
		public const int Start = 8388611;
	}
}

namespace AndroidX.DrawerLayout.Widget
{
	// Its content, and drawers (children with layout_gravity start) shown while open.
	public class DrawerLayout : ViewGroup, IPagedChildren
	{
		readonly HashSet<View> _open = new HashSet<View>();

		public DrawerLayout(Context context) : base(context) { }

		static int Gravity(View child)
		{
			child.Attrs.TryGetValue("android:layout_gravity", out var g);
			// Only "start" marks a drawer in this stub; DrawerLayout in AndroidX also takes "end",
			// "left" and "right".
			return g == "start" ? AndroidX.Core.View.GravityCompat.Start : 0;
		}

		View Drawer(int gravity) => Children.FirstOrDefault(c => Gravity(c) == gravity)
			?? throw new ArgumentException("No drawer view found with gravity " + (gravity == AndroidX.Core.View.GravityCompat.Start ? "LEFT" : "RIGHT"));

		public void OpenDrawer(int gravity) => _open.Add(Drawer(gravity));
		public void CloseDrawers() => _open.Clear();
		internal bool AnyOpen => _open.Count > 0;

		IEnumerable<View> IPagedChildren.ShownChildren => Children.Where(c => Gravity(c) == 0 || _open.Contains(c)).ToList();

		internal override string Describe() => _open.Count > 0 ? "(drawer open)" : null;
	}
}
