/*
 * Lists the disruption messages for the current stop and refreshes them each time the view model
 * reports that the stop and arrival times have loaded. The shared progress bar is shown when the
 * activity is created and hidden after each refresh. The handler is attached only between OnResume
 * and OnPause.
 */
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using BusesDue.Droid.Adapters;
using BusesDue.ViewModel;
using System.Linq;

namespace BusesDue.Droid.Fragments
{
    public class StopDisruptionsFragment : Fragment
    {
        readonly BusesDueAtStopPageVm _vm = ViewModel.ViewModelLocator.BusesDueAtStopPageVm;

        ListView _disruptionsListView;
        TextView _statusText;

        ProgressBar _progressBar;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            View fragment = inflater.Inflate(Resource.Layout.PageStopDisruptionsFragment, null);

            _disruptionsListView = fragment.FindViewById<ListView>(Resource.Id.list_disruptions);
            _statusText = fragment.FindViewById<TextView>(Resource.Id.textstatus);

            return fragment;
        }

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);
            // The progress bar lives in the host activity's layout, so it is found through
            // Activity and turned on until the first refresh.
            _progressBar = Activity.FindViewById<ProgressBar>(
                Resource.Id.hintprogressbar);
            _progressBar.Visibility = ViewStates.Visible;
        }

        public override void OnStart()
        {
            base.OnStart();
        }

        public override void OnResume()
        {
            base.OnResume();

            _vm.OnLoadBusStopAndArrivalTimesComplete += _vm_OnLoadBusStopAndArrivalTimesComplete;
        }

        public override void OnPause()
        {
            base.OnPause();

            _vm.OnLoadBusStopAndArrivalTimesComplete -= _vm_OnLoadBusStopAndArrivalTimesComplete;
        }

        public static StopDisruptionsFragment NewInstance()
        {
            var frag = new StopDisruptionsFragment { Arguments = new Bundle() };
            return frag;
        }

        #region ViewModel Update Handlers

        /// <summary>
        /// The error message is ignored, and the list is rebuilt from whatever BusDisruptionList
        /// holds, even after a failed load.
        /// </summary>
        private void _vm_OnLoadBusStopAndArrivalTimesComplete(string errorMessage)
        {
            SetDisruptionMessages();
        }

        #endregion

        #region View Updates

        public void SetDisruptionMessages()
        {
            // Skipped when the fragment has no activity, such as after it has been detached.
            if (Activity == null)
                return;

            Activity.RunOnUiThread(() =>
            {
                // A copied list, so the adapter isn't affected by later changes to
                // BusDisruptionList.
                var disruptions = _vm.BusDisruptionList.ToList();

                // With one or more disruptions the list shows and the status text hides; with
                // none, the status text shows instead.
                if (disruptions.Any())
                {
                    var adapter = new DisruptionsListViewAdapter(Activity, disruptions);
                    _disruptionsListView.Adapter = adapter;
                    _statusText.Visibility = ViewStates.Gone;
                }
                else
                {
                    // The old disruptions are cleared when the list turns empty.
                    _disruptionsListView.Adapter = null;
                    _statusText.Visibility = ViewStates.Visible;
                }

                // Hidden in both branches once the list is up to date.
                _progressBar.Visibility = ViewStates.Gone;
            });
        }

        #endregion
    }
}
