/*
 * Hosts the stop page. OnCreate sets up a three-tab pager whose titles come from the busStop_tabs
 * array and whose pages are the times, disruptions and route fragments, and it asks for an
 * interstitial ad. Leaving by Up or Back goes through ShowInterstitialAd with Finish as the
 * callback. The add-favourite menu item hands the loaded stop to the favourites view model.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using AndroidX.Fragment.App;
using AndroidX.ViewPager.Widget;
using BusesDue.Droid.Fragments;
using BusesDue.Droid.ViewModel;
using BusesDue.ViewModel;
using Google.Android.Material.Tabs;

namespace BusesDue.Droid
{
    /// <summary>
    /// The stop page: arrivals, disruptions and routes of the stop whose NaptanId is in the intent, in tabs.
    /// </summary>
    [Activity(Label = "@string/app_name", MainLauncher = false, ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class BusStopPageActivity : BaseActivity
    {
        readonly BusesDueAtStopPageVm _vm = ViewModelLocator.BusesDueAtStopPageVm;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.activity_bus_stop);

            SetSupportActionBar(FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.toolbar));
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);

            var pager = FindViewById<ViewPager>(Resource.Id.container);
            pager.Adapter = new TabsAdapter(this, SupportFragmentManager);
            // With two pages kept on each side of the current one, all three tabs stay alive while
            // switching.
            pager.OffscreenPageLimit = 2;
            FindViewById<TabLayout>(Resource.Id.tabs).SetupWithViewPager(pager);

            this.RequestNewInterstitial();
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.bus_stop_menu, menu);
            return true;
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Android.Resource.Id.Home:
                    // Up behaves like the Back key, so it also passes through the interstitial ad.
                    OnBackPressed();
                    return true;
                case Resource.Id.menu_add_favourite:
                    // Loading the favourites first keeps the saved ones; the loaded stop is then added to them.
                    ViewModelLocator.FavouritesPageVm.LoadFavourites(_vm.Loaded ? _vm.BusStop : null);
                    return true;
            }

            return base.OnOptionsItemSelected(item);
        }

        public override void OnBackPressed()
        {
            this.ShowInterstitialAd(Finish);
        }

        private class TabsAdapter : FragmentStatePagerAdapter
        {
            private readonly string[] _titles;
            /// <summary>
            /// One instance of each fragment is made per adapter and handed out again on every
            /// GetItem call.
            /// </summary>
            private readonly AndroidX.Fragment.App.Fragment[] _fragments = { StopTimesFragment.NewInstance(), StopDisruptionsFragment.NewInstance(), RouteSelectionFragment.NewInstance() };

            public TabsAdapter(Context context, AndroidX.Fragment.App.FragmentManager fm) : base(fm)
            {
                _titles = context.Resources.GetTextArray(Resource.Array.busStop_tabs);
            }

            /// <summary>
            /// The page count comes from the title array, so that array must have no more entries
            /// than _fragments, or GetItem goes out of range.
            /// </summary>
            public override int Count => _titles.Length;

            public override Java.Lang.ICharSequence GetPageTitleFormatted(int position) => new Java.Lang.String(_titles[position]);

            public override AndroidX.Fragment.App.Fragment GetItem(int position) => _fragments[position];
        }
    }
}
