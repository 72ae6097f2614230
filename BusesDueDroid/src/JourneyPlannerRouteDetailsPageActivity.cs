/*
 * Shows one journey picked on the routes page. OnCreate only reads the shared view model's
 * Journey: its duration becomes the toolbar title, and its parts and end part go to the recycler
 * adapter.
 */
using Android.App;
using Android.OS;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using BusesDue.Droid.Adapters;
using BusesDue.Droid.ViewModel;
using BusesDue.ViewModel;

namespace BusesDue.Droid
{
    /// <summary>
    /// The parts of the journey loaded into JourneyPlannerRouteDetailsPageVm, then its arrival.
    /// </summary>
    [Activity(Label = "Journey details", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class JourneyPlannerRouteDetailsPageActivity : BaseActivity
    {
        /// <summary>
        /// This is the shared locator instance. The routes page calls its Load with the tapped
        /// journey before it starts this activity, so Journey is already set when OnCreate reads
        /// it.
        /// </summary>
        private readonly JourneyPlannerRouteDetailsPageVm _vm = ViewModelLocator.JourneyPlannerRouteDetailsPageVm;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.JourneyPlannerRouteDetailsPage);

            SetSupportActionBar(FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.toolbar));
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            SupportActionBar.Title = _vm.Journey.Duration;

            var partsList = FindViewById<RecyclerView>(Resource.Id.journeyPartsList);
            partsList.SetLayoutManager(new LinearLayoutManager(this));
            partsList.SetAdapter(new JourneyPartsRecyclerViewAdapter(this, _vm.DataSourceProvider, _vm.Journey.JourneyParts, _vm.Journey.JourneyPartsEnd));
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // The toolbar's up arrow finishes this activity and returns to the journey list. The
            // base handler still runs, and its result is returned.
            if (item.ItemId == Android.Resource.Id.Home)
                Finish();

            return base.OnOptionsItemSelected(item);
        }
    }
}
