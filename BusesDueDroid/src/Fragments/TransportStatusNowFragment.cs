/*
 * Shows the current status of transport lines in an expandable list, loaded through the
 * transport-status view model. On each resume, retry button press and swipe refresh, a connection
 * check comes first. When offline, no request is sent and the retry button appears. The view
 * model's completion event either reports an error with a toast and the retry button, or hands off
 * to SetStatusMessages, which builds the list from the first group of statuses. The completion and
 * swipe handlers are attached only between OnResume and OnPause.
 */
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Core.View;
using AndroidX.Fragment.App;
using AndroidX.SwipeRefreshLayout.Widget;
using BusesDue.DataModel;
using BusesDue.Droid.Adapters;
using BusesDue.Droid.Common;
using BusesDue.ViewModel;
using System.Linq;

namespace BusesDue.Droid.Fragments
{
    public class TransportStatusNowFragment : Fragment
    {
        readonly TransportStatusPageVm _vm = ViewModel.ViewModelLocator.TransportStatusPageVm;

        ExpandableListView _statusesExpandableList;
        ProgressBar _progressBar;
        SwipeRefreshLayout _swipeRefreshLayout;
        Button _reloadButton;

        public static TransportStatusNowFragment NewInstance()
        {
            var frag = new TransportStatusNowFragment { Arguments = new Bundle() };
            return frag;
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = base.OnCreateView(inflater, container, savedInstanceState);

            View fragment = inflater.Inflate(Resource.Layout.PageTransportStatusNowFragment, null);

            _statusesExpandableList = fragment.FindViewById<ExpandableListView>(Resource.Id.TransportStatusLists);
            // The progress bar is in the host activity's layout, found through Activity as soon as
            // the view is created.
            _progressBar = Activity.FindViewById<ProgressBar>(Resource.Id.progress_bar);
            _swipeRefreshLayout = fragment.FindViewById<SwipeRefreshLayout>(Resource.Id.TransportStatusSwipeContainer);

            _reloadButton = fragment.FindViewById<Button>(Resource.Id.btn_reload_status);
            // Set when the view is made, not on resume, so it isn't detached on pause.
            _reloadButton.Click += _reloadButton_Click;

            return fragment;
        }

        private void _reloadButton_Click(object sender, System.EventArgs e)
        {
            LoadStatuses();
        }

        public override void OnResume()
        {
            base.OnResume();

            _swipeRefreshLayout.Refresh += _swipeContainer_Refresh;

            _vm.OnLineStatusesNowComplete += _vm_OnLineStatusesNowComplete;

            // Every resume starts a fresh load.
            LoadStatuses();
        }

        private void LoadStatuses()
        {
            // The result decides between sending the request with the progress bar showing and
            // offering the retry button.
            bool isConnected = Activity.CheckInternetIsConnected();

            if (isConnected)
            {
                _vm.LoadLineStatusesNow();
                _progressBar.Visibility = ViewStates.Visible;
            }
            else
            {
                _reloadButton.Visibility = ViewStates.Visible;
            }
        }

        public override void OnPause()
        {
            base.OnPause();

            _swipeRefreshLayout.Refresh -= _swipeContainer_Refresh;

            _vm.OnLineStatusesNowComplete -= _vm_OnLineStatusesNowComplete;
        }

        private void _swipeContainer_Refresh(object sender, System.EventArgs e)
        {
            //Ensure there's an internet connection
            // When offline no request is made and the retry button is shown instead.
            if (Activity.CheckInternetIsConnected())
                _vm.LoadLineStatusesNow();
            else
            {
                _swipeRefreshLayout.Refreshing = false;
                _reloadButton.Visibility = ViewStates.Visible;
            }
        }

        private void _vm_OnLineStatusesNowComplete(string errorMessage = null)
        {
            if (Activity == null)
                return;

            // Stops the swipe spinner whichever way the load ended.
            _swipeRefreshLayout.Refreshing = false;

            if (!string.IsNullOrEmpty(errorMessage))
            {
                ToastHelper.ShowTop(errorMessage, ToastLength.Long);

                // The bar is left showing while the view model still reports a current or weekend
                // load as busy.
                if (!_vm.IsBusyNow && !_vm.IsBusyWeekend)
                    _progressBar.Visibility = ViewStates.Gone;

                _reloadButton.Visibility = ViewStates.Visible;
            }
            else
            {
                SetStatusMessages();
            }

        }

        public void SetStatusMessages()
        {
            if (Activity == null)
                return;

            Activity.RunOnUiThread(() =>
            {
                var statuses = _vm.LineStatusesNow.ToList();

                // With no entries the list keeps its old adapter, but the progress bar and retry
                // button are still updated below.
                if (statuses.Any())
                {
                    // Only the first entry of LineStatusesNow is shown, and each item in its Value
                    // becomes one LineStatusJO row.
                    var lineStatuses = statuses[0].Value.Select(ls => new ViewModel.LineStatusJO(ls)).ToList();

                    var adapter = new TransportStatusExpandableListAdapter(Activity, lineStatuses);
                    _statusesExpandableList.SetAdapter(adapter);
                }

                    if (!_vm.IsBusyNow && !_vm.IsBusyWeekend)
                    _progressBar.Visibility = ViewStates.Gone;


                // A completed load hides the retry button even when no statuses came back.
                _reloadButton.Visibility = ViewStates.Gone;
            });
        }
    }
}
