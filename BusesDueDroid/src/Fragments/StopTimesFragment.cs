/*
 * Shows the arrival times at one stop, identified by the NaptanId extra on the host activity's
 * intent. OnStart reads that id, and OnResume attaches the view-model handlers and then asks the
 * view model to load the stop and its times. The completion handler fills the header and the times
 * list. After that, the view model's countdown event reloads arrival times only, while swipe and
 * the reload button reload the whole stop if it hasn't loaded yet. Tapping an arrival toggles a
 * filter in the view model, and the timer is stopped when the fragment is destroyed.
 */
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using AndroidX.Core.Widget;
using AndroidX.Fragment.App;
using AndroidX.SwipeRefreshLayout.Widget;
using BusesDue.Droid.Adapters;
using BusesDue.Droid.Common;
using BusesDue.ViewModel;
using CalraLor.Library.ViewModel;
using System.Linq;

namespace BusesDue.Droid.Fragments
{
    public class StopTimesFragment : Fragment
    {
        readonly BusesDueAtStopPageVm _vm = ViewModel.ViewModelLocator.BusesDueAtStopPageVm;

        RelativeLayout _busStopHeaderRelativeLayout;
        ProgressBar _progressBar;
        SwipeRefreshLayout _swipeRefreshLayout;
        ListView _timesList;
        TextView _busStopNameText;
        TextView _busesCallingText;
        TextView _stopLetterText;
        TextView _moreInfoText;
        Button _reloadButton;

        /// <summary>
        /// Stop id read in OnStart, which runs before OnResume, so it is set by the time the first
        /// load starts.
        /// </summary>
        string _naptanId;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override void OnStart()
        {
            base.OnStart();

            Activity.CheckInternetIsConnected();

            _naptanId = Activity.Intent.GetStringExtra("NaptanId");
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = base.OnCreateView(inflater, container, savedInstanceState);

            //Define Stop Arrival Times layout
            View fragment = inflater.Inflate(Resource.Layout.PageStopTimesFragment, null);

            _busStopHeaderRelativeLayout = fragment.FindViewById<RelativeLayout>(Resource.Id.StopHeaderRelativeLayout);

            _swipeRefreshLayout = fragment.FindViewById<SwipeRefreshLayout>(Resource.Id.swipe_container_arrivaltimes);

            _timesList = fragment.FindViewById<ListView>(Resource.Id.list_arrivaltimes);

            _busStopNameText = fragment.FindViewById<TextView>(Resource.Id.text_busstop_name);
            TextViewCompat.SetTextAppearance(_busStopNameText, Resource.Style.TextAppearance_AppCompat_Medium);
            // The colour is set after the text appearance so it replaces any colour the style
            // applies.
            _busStopNameText.SetTextColor(ContextCompat.GetColorStateList(Context, Resource.Color.colorPrimary));

            _busesCallingText = fragment.FindViewById<TextView>(Resource.Id.text_buses);
            _stopLetterText = fragment.FindViewById<TextView>(Resource.Id.text_busstop_letter);
            _moreInfoText = fragment.FindViewById<TextView>(Resource.Id.text_more_info);

            _reloadButton = fragment.FindViewById<Button>(Resource.Id.btn_reload_stop);
            // Attached once per created view, not in OnResume, so it isn't detached on pause.
            _reloadButton.Click += _reloadButton_Click;

            return fragment;
        }

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);
            _progressBar = Activity.FindViewById<ProgressBar>(Resource.Id.hintprogressbar);
        }

        public override void OnResume()
        {
            base.OnResume();

            _swipeRefreshLayout.Refresh += _swipeContainer_Refresh;
            _timesList.ItemClick += _listViewTimes_ItemClick;

            // The handlers are attached before the load starts, so they are in place when it
            // completes.
            _vm.OnLoadBusStopAndArrivalTimesComplete += _vm_OnLoadBusStopAndArrivalTimesComplete;
            _vm.OnLoadBusArrivalTimesComplete += _vm_OnLoadBusArrivalTimesComplete;
            _vm.OnSetRefreshingTextComplete += _vm_OnSetRefreshingTextComplete;
            _vm.OnRefreshCountdownComplete += _vm_OnRefreshCountdownComplete;

            // Runs on every resume, so coming back to the page reloads the stop and its times.
            _vm.LoadBusStopAndArrivalTimes(this._naptanId);
            _progressBar.Visibility = ViewStates.Visible;
        }

        private void _vm_OnRefreshCountdownComplete()
        {
            // The countdown event comes from the view model's timer. Work moves to the UI thread,
            // and only arrival times are reloaded, not the stop.
            Activity.RunOnUiThread(() =>
            {
                //Ensure there's an internet connection
                Activity.CheckInternetIsConnected();

                _vm.LoadBusArrivalTimes();
            });
        }

        public override void OnPause()
        {
            base.OnPause();

            _swipeRefreshLayout.Refresh -= _swipeContainer_Refresh;
            _timesList.ItemClick -= _listViewTimes_ItemClick;

            _vm.OnLoadBusStopAndArrivalTimesComplete -= _vm_OnLoadBusStopAndArrivalTimesComplete;
            _vm.OnLoadBusArrivalTimesComplete -= _vm_OnLoadBusArrivalTimesComplete;
            _vm.OnSetRefreshingTextComplete -= _vm_OnSetRefreshingTextComplete;
            _vm.OnRefreshCountdownComplete -= _vm_OnRefreshCountdownComplete;
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            // In this fragment the view-model timer is stopped only here, not in OnPause. While
            // paused, its countdown reaches no handler here because they were detached.
            _vm.StopTimer();
        }

        public static StopTimesFragment NewInstance()
        {
            var frag = new StopTimesFragment { Arguments = new Bundle() };
            return frag;
        }

        #region ViewModel Update Handlers

        private void _vm_OnLoadBusStopAndArrivalTimesComplete(string errorMessage = null)
        {
            if (Activity == null)
                return;

            // Ends a swipe-refresh spinner whichever way the load went.
            _swipeRefreshLayout.Refreshing = false;

            if (!string.IsNullOrEmpty(errorMessage))
            { 
                ToastHelper.ShowTop(errorMessage, ToastLength.Long);
                // The button leads to ReloadStop, which repeats the full stop load while the view
                // model's Loaded is false.
                _reloadButton.Text = "Try again";
                _reloadButton.Visibility = ViewStates.Visible;
            }
            else
            {
                // SetBusStop fills the header first, then SetArrivalTimes builds the times list.
                SetBusStop();
                SetArrivalTimes();
            }

            _progressBar.Visibility = ViewStates.Gone;
        }

        private void _reloadButton_Click(object sender, System.EventArgs e)
        {
            ReloadStop();
        }

        private void ReloadStop()
        {
            //Check if the bus stop load was successful
            if (!_vm.Loaded)
            {
                // Connection is checked before the full load of stop and times is repeated with
                // the progress bar showing.
                Activity.CheckInternetIsConnected();
                _vm.LoadBusStopAndArrivalTimes(this._naptanId);
                _progressBar.Visibility = ViewStates.Visible;

                return;
            }

            // Reached only when the stop loaded before, so just the times are fetched, and no
            // progress bar is shown here.
            _vm.LoadBusArrivalTimes();
        }

        private void _swipeContainer_Refresh(object sender, System.EventArgs e)
        {
            ReloadStop();
        }

        private void _listViewTimes_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            // The cast holds because TimesListViewAdapter is the only adapter this fragment sets
            // on the list.
            var adapter = (TimesListViewAdapter)_timesList.Adapter;
            var selectedArrival = adapter[e.Position];
            // The tapped arrival's filter is toggled in the view model, then the same adapter is
            // told to redraw its rows.
            _vm.ToggleBusArrivalFilter(selectedArrival);
            adapter.NotifyDataSetChanged();
        }

        private void _vm_OnLoadBusArrivalTimesComplete(string errorMessage = null)
        {
            if (Activity == null)
                return;
            _swipeRefreshLayout.Refreshing = false;

            Activity.RunOnUiThread(() =>
            {
                // Called with no argument from SetArrivalTimes, errorMessage is null and the
                // success branch runs.
                if (!string.IsNullOrEmpty(errorMessage))
                {
                    ToastHelper.ShowTop(errorMessage, ToastLength.Long);
                    // The button then goes through ReloadStop, which refreshes times only if the
                    // view model reports Loaded.
                    _reloadButton.Text = "Update arrival times";
                    _reloadButton.Visibility = ViewStates.Visible;
                }
                else
                {
                    _reloadButton.Visibility = ViewStates.Gone;

                    _busStopHeaderRelativeLayout.Visibility = ViewStates.Visible;

                    // A new adapter over a copied list replaces the old one on each successful
                    // load.
                    var adapter = new TimesListViewAdapter(Activity, _vm.BusArrivalList.ToList());
                    _timesList.Adapter = adapter;
                }

                _progressBar.Visibility = ViewStates.Gone;
            });
        }

        private void _vm_OnSetRefreshingTextComplete(string refreshingText)
        {
            if (Activity == null)
                return;

            Activity.RunOnUiThread(() =>
            {
                // With code 12345 and refreshing text "updating in 30s", the line reads "Code
                // 12345, updating in 30s". If BusStop is null, the code part is empty.
                _moreInfoText.Text = $"Code {_vm?.BusStop?.Code}, {refreshingText}";
            });
        }



        #endregion

        #region View Updates

        public void SetBusStop()
        {
            if (!IsAdded)
                return;

            _busStopNameText.Text = _vm.BusStop.Name;

            // Route names are joined and then uppercased: ["n73", "25"] gives "Buses: N73, 25".
            var busesCsv = string.Join(", ", _vm.BusStop.BusRouteList).ToUpper();
            _busesCallingText.Text = $"Buses: {busesCsv}";

            // Letter and code are written only when present. A missing letter or a zero code
            // leaves the view's earlier text.
            if (!string.IsNullOrEmpty(_vm.BusStop.Letter))
            {
                _stopLetterText.Text = _vm.BusStop.Letter;
            }

            if (_vm.BusStop.Code != 0)
            {
                _moreInfoText.Text = $"Code {_vm.BusStop.Code}";
            }

            // A stop that loaded hides any retry button left from an earlier failure.
            _reloadButton.Visibility = ViewStates.Gone;
        }

        public void SetArrivalTimes()
        {
            if (!IsAdded)
                return;

            // Reuses the arrival-times handler with no error message, so the list is built through
            // the same UI-thread path.
            _vm_OnLoadBusArrivalTimesComplete();
        }

        #endregion
    }
}
