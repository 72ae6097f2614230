/*
 * Lists the journeys found for the query entered on the planner page and opens the details of a
 * tapped one. OnCreate reads the query from the shared planner view model and starts the load.
 * Results arrive through OnLoadJourneysComplete, which, like the list's click handler, is
 * subscribed only between OnResume and OnPause. A tapped journey is handed over by loading it into
 * the shared details view model before that activity starts.
 */
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using BusesDue.Droid.Common;
using BusesDue.Droid.ViewModel;
using BusesDue.ViewModel;

namespace BusesDue.Droid
{
    /// <summary>
    /// The journeys for the planner page's query; a tapped journey opens its details.
    /// </summary>
    [Activity(Label = "Journeys", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class JourneyPlannerRoutesPageActivity : BaseActivity
    {
        private readonly JourneyPlannerRoutesPageVm _vm = ViewModelLocator.JourneyPlannerRoutesPageVm;
        private TextView _statusText;
        private ListView _journeyList;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.JourneyPlannerRoutesPage);

            SetSupportActionBar(FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.toolbar));
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);

            _statusText = FindViewById<TextView>(Resource.Id.txtStatus);
            _journeyList = FindViewById<ListView>(Resource.Id.journeyList);

            var planner = ViewModelLocator.JourneyPlannerPageVm;
            // Only the ids of the modes whose IsChecked is set are passed, as a new list.
            _vm.LoadJourneys(planner.From, planner.To, planner.ModeOfTransportList.Where(m => m.IsChecked).Select(m => m.Id).ToList(),
                planner.Departing, planner.Date + planner.Time);
            // This shows whatever status the view model holds right after the call. The completion
            // handler sets the text again once the load reports back.
            _statusText.Text = _vm.StatusMessage;
        }

        protected override void OnResume()
        {
            base.OnResume();

            // Attaching here and detaching in OnPause keeps each handler subscribed once per
            // resume. It also means the handlers run only while this activity is in the
            // foreground.
            _vm.OnLoadJourneysComplete += _vm_OnLoadJourneysComplete;
            _journeyList.ItemClick += _journeyList_ItemClick;
        }

        protected override void OnPause()
        {
            base.OnPause();

            _vm.OnLoadJourneysComplete -= _vm_OnLoadJourneysComplete;
            _journeyList.ItemClick -= _journeyList_ItemClick;
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == Android.Resource.Id.Home)
                Finish();

            return base.OnOptionsItemSelected(item);
        }

        private void _vm_OnLoadJourneysComplete(string errorMessage = null)
        {
            // The view updates run on the UI thread whichever thread raised the event;
            // RunOnUiThread runs them at once when already on it.
            RunOnUiThread(() =>
            {
                if (!string.IsNullOrEmpty(errorMessage))
                    ToastHelper.ShowTop(errorMessage, ToastLength.Long);

                _statusText.Text = _vm.StatusMessage;
                // Each row is the From time, a dash, the To time, two spaces and the duration. The
                // adapter is rebuilt from JourneyList in the same order, so row positions match
                // list indexes.
                _journeyList.Adapter = new ArrayAdapter<string>(this, Resource.Layout.RoutesListViewRow,
                    _vm.JourneyList.Select(j => $"{j.From.Time} - {j.To.Time}  {j.Duration}").ToList());
            });
        }

        private void _journeyList_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            // e.Position indexes JourneyList directly, which holds because the adapter was built
            // from that list in order.
            ViewModelLocator.JourneyPlannerRouteDetailsPageVm.Load(_vm.JourneyList[e.Position]);
            StartActivity(new Intent(this, typeof(JourneyPlannerRouteDetailsPageActivity)));
        }
    }
}
