/*
 * Shows the transport status screen as a swipeable pager with a tab strip; its pages are a "now"
 * fragment and a weekend fragment. The activity sets up the toolbar with an up arrow that finishes
 * it. It then gives a tabs adapter to the ViewPager and links the TabLayout to the pager, so the
 * tabs take their titles from the adapter. The titles come from a string array resource, and the
 * page count equals that array's length.
 */
using System;

using Android.App;
using Android.Views;
using Google.Android.Material.Tabs;
using AndroidX.Fragment.App;
using AndroidX.ViewPager.Widget;
using Android.Content;
using BusesDue.Droid.Fragments;
using AndroidX.AppCompat.Widget;
using Android.OS;
using AndroidX.Preference;
using CalraLor.Library.ViewModel;
using BusesDue.ViewModel;
using BusesDue.Common;
using BusesDue.DataModel;
using Java.Util;

namespace BusesDue.Droid
{
	/// <summary>
	/// SingleTop reuses this activity when it is already on top instead of stacking a copy. The
	/// orientation is fixed to portrait.
	/// </summary>
	[Activity(Label = "@string/transportStatus_title", MainLauncher = false, LaunchMode = Android.Content.PM.LaunchMode.SingleTop, ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
	public class TransportStatusPageActivity : BaseActivity
	{
		private ViewPager _pager;
		private TabsAdapter _adapter;

		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);

			SetContentView(Resource.Layout.activity_transport_status);

			var toolbar = FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.toolbar);
			// The toolbar is optional. Without it, no action bar is set, so the up-arrow handling
			// below never fires.
			if (toolbar != null)
			{
				SetSupportActionBar(toolbar);
				SupportActionBar.SetDisplayHomeAsUpEnabled(true);
			}

			_adapter = new TabsAdapter(this, SupportFragmentManager);
			_pager = FindViewById<ViewPager>(Resource.Id.container);

			var tabs = FindViewById<TabLayout>(Resource.Id.tabs);

			_pager.Adapter = _adapter;
			tabs.SetupWithViewPager(_pager);
			// Up to two pages on each side stay alive, so both pages are kept created while the
			// user swipes between them.
			_pager.OffscreenPageLimit = 2;
		}

		public override bool OnOptionsItemSelected(IMenuItem item)
		{
			switch (item.ItemId)
			{
				// The up arrow closes this activity and returns to the one beneath it. The event
				// still falls through to the base handler.
				case Android.Resource.Id.Home:
					Finish();
					break;
			}

			return base.OnOptionsItemSelected(item);
		}

		private class TabsAdapter : FragmentStatePagerAdapter
		{
			private string[] titles;
			public override int Count => titles.Length;

			/// <summary>
			/// Each fragment is created once per adapter, and every GetItem call returns that same
			/// instance.
			/// </summary>
			private readonly TransportStatusNowFragment _transportStatusNowFragment = TransportStatusNowFragment.NewInstance();
			private readonly TransportStatusWeekenedFragment _transportStatusWeekendFragment = TransportStatusWeekenedFragment.NewInstance();

			public TabsAdapter(Context context, AndroidX.Fragment.App.FragmentManager fm) : base(fm)
			{
				titles = context.Resources.GetTextArray(Resource.Array.transportStatus_tabs);
			}

			public override Java.Lang.ICharSequence GetPageTitleFormatted(int position)
			{
				return new Java.Lang.String(titles[position]);
			}

			public override AndroidX.Fragment.App.Fragment GetItem(int position)
			{
				switch (position)
				{
					case 0:
						return _transportStatusNowFragment;

					case 1:
						return _transportStatusWeekendFragment;

					default:
						// Only positions 0 and 1 map to a fragment; any other position returns
						// null.
						return null;
				}
			}

			public override int GetItemPosition(Java.Lang.Object frag)
			{
				// PositionNone marks every page as changed whenever the adapter is notified, so
				// the pager rebuilds all its pages.
				return PositionNone;
			}
		}
	}
}
