/*
 * Hosts the app's pages as fragments in one content frame and switches between them from a
 * navigation drawer. OnCreate wires the drawer's item handler and asks for ad consent when needed.
 * It adds the bus stops page only on a fresh start. Each drawer choice replaces the frame's
 * fragment and is pushed on the back stack. The toolbar's home button opens the drawer instead of
 * navigating up.
 */
using Android.App;
using Android.OS;
using Android.Views;
using AndroidX.Core.View;
using AndroidX.DrawerLayout.Widget;
using BusesDue.Droid.Fragments;
using Google.Android.Material.Navigation;
using Fragment = AndroidX.Fragment.App.Fragment;

namespace BusesDue.Droid
{
    /// <summary>
    /// The start page: a navigation drawer whose items show their pages in the content frame,
    /// with the rate prompt and the banner around it. Asks for ad consent on create.
    /// </summary>
    [Activity(Label = "@string/app_name", MainLauncher = true, LaunchMode = Android.Content.PM.LaunchMode.SingleTop, ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class MainActivity : BaseActivity
    {
        /// <summary>
        /// The item handler uses this to close the drawer, and the home button uses it to open the
        /// drawer.
        /// </summary>
        private DrawerLayout _drawerLayout;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.activity_main);

            SetSupportActionBar(FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.toolbar));
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);

            _drawerLayout = FindViewById<DrawerLayout>(Resource.Id.drawer_layout);
            FindViewById<NavigationView>(Resource.Id.nav_view).NavigationItemSelected += NavigationView_NavigationItemSelected;

            // This is an extension method on the activity, so the explicit this receiver is
            // required to call it.
            this.LoadAndShowConsentFormIfRequired();

            // On a recreated activity the fragment manager restores the frame's fragment itself.
            // Adding the bus stops page again would put a second copy on top.
            if (savedInstanceState == null)
            {
                SupportFragmentManager.BeginTransaction()
                    .Replace(Resource.Id.content_frame, BusStopsPageFragment.NewInstance())
                    .Commit();
            }
        }

        private void NavigationView_NavigationItemSelected(object sender, NavigationView.NavigationItemSelectedEventArgs e)
        {
            Fragment fragment = null;
            // Every selection builds a new fragment, even for the page already shown. Choosing the
            // current item therefore adds another back-stack entry with a fresh page.
            switch (e.MenuItem.ItemId)
            {
                case Resource.Id.nav_busstops:
                    fragment = BusStopsPageFragment.NewInstance();
                    break;
                case Resource.Id.nav_favourites:
                    fragment = new FavouritesPageFragment();
                    break;
                case Resource.Id.nav_planjourney:
                    fragment = JourneyPlannerPageFragment.NewInstance();
                    break;
                case Resource.Id.nav_status:
                    fragment = TransportStatusFragment.NewInstance();
                    break;
                case Resource.Id.nav_settings:
                    fragment = SettingsPageFragment.NewInstance();
                    break;
                case Resource.Id.nav_AboutPage:
                    fragment = AboutPageFragment.NewInstance();
                    break;
            }

            // Added to the back stack, so Back returns to the previous page.
            SupportFragmentManager.BeginTransaction()
                .Replace(Resource.Id.content_frame, fragment)
                .AddToBackStack(null)
                .Commit();

            // Closes every open drawer, not only the start one, once the transaction is queued.
            _drawerLayout.CloseDrawers();
        }

        public override void OnBackPressed()
        {
            // The nearby stops page uses the back key first while its search panel is open.
            if (SupportFragmentManager.FindFragmentById(Resource.Id.content_frame) is BusStopsPageFragment page && !page.GoBack())
                return;

            // Reached when the frame holds another page, or when the bus stops page's GoBack
            // returned true to let the key through.
            base.OnBackPressed();
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // The button is shown as the up arrow by SetDisplayHomeAsUpEnabled, but here it opens
            // the drawer and consumes the event.
            if (item.ItemId == Android.Resource.Id.Home)
            {
                _drawerLayout.OpenDrawer(GravityCompat.Start);
                return true;
            }

            return base.OnOptionsItemSelected(item);
        }
    }
}
