// Stand-in for the Android host: Google.Android.Material (TabLayout over a ViewPager, NavigationView with its menu from Resources/menu).
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.StandIn;
using Android.Views;
using Android.Widget;
using AndroidX.ViewPager.Widget;

namespace Google.Android.Material.Tabs
{
	public class TabLayout : FrameLayout
	{
		readonly List<Tab> _tabs = new List<Tab>();
		ViewPager _pager;

		public TabLayout(Context context) : base(context) { }

		public int TabCount => _tabs.Count;
		public int SelectedTabPosition { get; private set; } = -1;
		public Tab GetTabAt(int index) => index >= 0 && index < _tabs.Count ? _tabs[index] : null;

		// A tab per page of the pager, titled by the adapter; choosing a tab turns the pager to that page.
		public void SetupWithViewPager(ViewPager viewPager)
		{
			_pager = viewPager;
			_tabs.Clear();
			var adapter = viewPager?.Adapter;
			// The tabs are made once here; Material's TabLayout rebuilds them when the adapter's
			// data changes.
			for (var i = 0; i < (adapter?.Count ?? 0); i++)
				_tabs.Add(new Tab(this, i) { Text = adapter.GetPageTitleFormatted(i)?.ToString() });
			SelectedTabPosition = _tabs.Count > 0 ? viewPager.CurrentItem : -1;
			if (viewPager != null)
				viewPager.PagesChanged += () => SelectedTabPosition = viewPager.CurrentItem;
		}

		internal void Select(Tab tab)
		{
			SelectedTabPosition = tab.Position;
			if (_pager != null)
				_pager.CurrentItem = tab.Position;
		}

		internal override string Describe() => string.Join(" ", _tabs.Select(t => t.Position == SelectedTabPosition ? "[" + t.Text + "]" : t.Text));

		public class Tab : Java.Lang.Object
		{
			readonly TabLayout _parent;

			internal Tab(TabLayout parent, int position)
			{
				_parent = parent;
				Position = position;
			}

			public int Position { get; }
			public string Text { get; set; }
			public void Select() => _parent.Select(this);
		}
	}
}

namespace Google.Android.Material.Navigation
{
	public class NavigationView : FrameLayout
	{
		readonly Menu _menu = new Menu();

		public NavigationView(Context context) : base(context) { }

		public IMenu Menu => _menu;

		public event EventHandler<NavigationItemSelectedEventArgs> NavigationItemSelected;

		protected internal override void OnFinishInflate()
		{
			if (Attrs.TryGetValue("app:menu", out var menu))
				new MenuInflater(Context).Inflate(AppRes.Id("menu", AppRes.Ref(menu).Value.Name), _menu);
		}

		public void SetCheckedItem(int id)
		{
			var item = _menu.FindItem(id) as MenuItem;
			if (item == null)
				return;
			foreach (var i in _menu.Items)
				i.SetChecked(i == item);
		}

		// The user picked the item: the listeners run, and the item becomes the checked one.
		internal void Select(IMenuItem item)
		{
			NavigationItemSelected?.Invoke(this, new NavigationItemSelectedEventArgs(item));
			if (NavigationItemSelected != null)
				SetCheckedItem(item.ItemId);
		}

		internal override string Describe() => "menu: " + string.Join(", ", _menu.Items.Select(i => (i.IsChecked ? "*" : "") + AppRes.Name(i.ItemId) + " \"" + i.Title + "\""));

		public class NavigationItemSelectedEventArgs : EventArgs
		{
			public NavigationItemSelectedEventArgs(IMenuItem menuItem)
			{
				MenuItem = menuItem;
			}

			public IMenuItem MenuItem { get; }
		}
	}
}
