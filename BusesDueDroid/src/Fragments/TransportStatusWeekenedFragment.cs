/*
 * Shows planned weekend line statuses in an expandable list. Loading starts on resume, on the
 * reload button or on a swipe. The view model reports back through OnLineStatusesWeekendComplete,
 * which either shows an error toast and the reload button or fills the list. The progress bar
 * belongs to the activity and is shared with the now tab, so it is hidden only when neither load
 * is busy.
 */
using Android.OS;
using Android.Views;
using Android.Widget;
using BusesDue.Droid.Adapters;
using BusesDue.Droid.Common;
using BusesDue.Droid.ViewModel;
using BusesDue.ViewModel;
using System;
using System.Linq;
using AndroidX.SwipeRefreshLayout.Widget;
using BusesDue.DataModel;
using AndroidX.Fragment.App;

namespace BusesDue.Droid.Fragments
{
    public class TransportStatusWeekenedFragment : Fragment
    {
        readonly TransportStatusPageVm _vm = ViewModelLocator.TransportStatusPageVm;

        private ExpandableListView _statusesExpandableList;
        private ProgressBar _progressBar;
        private SwipeRefreshLayout _swipeRefreshLayout;
        private Button _reloadButton;

        public static TransportStatusWeekenedFragment NewInstance()
            => new TransportStatusWeekenedFragment { Arguments = new Bundle() };
        
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = base.OnCreateView(inflater, container, savedInstanceState);

            var inflatedView = inflater.Inflate(Resource.Layout.transport_status_weekend, null);

            _statusesExpandableList = inflatedView.FindViewById<ExpandableListView>(Resource.Id.weekend_expandable_list);

            _progressBar = Activity.FindViewById<ProgressBar>(Resource.Id.progress_bar);

            _swipeRefreshLayout = inflatedView.FindViewById<SwipeRefreshLayout>(Resource.Id.transport_swiperefresh);

            _reloadButton = inflatedView.FindViewById<Button>(Resource.Id.reload_button);
            _reloadButton.Click += _reloadButton_Click;

            return inflatedView;
        }

        private void _reloadButton_Click(object sender, EventArgs e)
        {
            LoadStatuses();
        }

        public override void OnResume()
        {
            base.OnResume();

            // Handlers are added on resume and removed on pause, so each is attached once per
            // resume and no completion reaches a paused fragment.
            _swipeRefreshLayout.Refresh += _swipeContainer_Refresh;
            _vm.OnLineStatusesWeekendComplete += _vm_OnLineStatusesWeekenedComplete;

            LoadStatuses();
        }

        /// <summary>
        /// When offline, no load starts and only the reload button is shown. The button is hidden
        /// again only after a successful load.
        /// </summary>
        private void LoadStatuses()
        {
            var isConnected = this.Activity.CheckInternetIsConnected();
            if (isConnected)
            {
                _vm.LoadLineStatusesWeekend();

                _progressBar.Visibility = Android.Views.ViewStates.Visible;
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
            _vm.OnLineStatusesWeekendComplete -= _vm_OnLineStatusesWeekenedComplete;
        }

        /// <summary>
        /// When offline, the spinner is stopped at once, since no completion event will come to
        /// stop it.
        /// </summary>
        private void _swipeContainer_Refresh(object sender, EventArgs e)
        {
            var isConnected = Activity.CheckInternetIsConnected();

            if (isConnected)
                _vm.LoadLineStatusesWeekend();
            else
            {
                _swipeRefreshLayout.Refreshing = false;
                _reloadButton.Visibility = ViewStates.Visible;
            }
        }

        /// <summary>
        /// Returns early when the fragment is no longer attached, because there is no activity to
        /// show views or toasts in. The swipe spinner stops on every result, success or failure.
        /// </summary>
        private void _vm_OnLineStatusesWeekenedComplete(string errorMessage = null)
        {
            if (Activity is null)
                return;

            _swipeRefreshLayout.Refreshing = false;

            if (!string.IsNullOrEmpty(errorMessage))
            {
                // Called as a static method here, this is the string extension that shows the
                // toast at the top.
                ToastHelper.ShowTop(errorMessage, ToastLength.Long);

                if (!_vm.IsBusyNow && !_vm.IsBusyWeekend)
                    _progressBar.Visibility = Android.Views.ViewStates.Gone;

                _reloadButton.Visibility = ViewStates.Visible;
            }
            else
            {
                SetStatusMessages();
            }
        }

        public void SetStatusMessages()
        {
            if (Activity is null)
                return;

            // Posted to the UI thread so the views are changed there, whichever thread raised the
            // completion.
            Activity.RunOnUiThread(() =>
            {
                // Only the first entry's value is shown. With no entries the current adapter is
                // kept, but the progress bar and reload button are still updated.
                var statusesWeekend = _vm.LineStatusesWeekend.ToList();
                if (statusesWeekend.Any())
                {
                    var lineStatuses = statusesWeekend[0].Value.Select(ls => new LineStatusJO(ls)).ToList();
                    
                    var adapter = new TransportStatusExpandableListAdapter(Activity, lineStatuses);

                    _statusesExpandableList.SetAdapter(adapter);
                }

                if (!_vm.IsBusyNow && !_vm.IsBusyWeekend)
                    _progressBar.Visibility = Android.Views.ViewStates.Gone;

                _reloadButton.Visibility = ViewStates.Gone;
            });
        }
    }
}
