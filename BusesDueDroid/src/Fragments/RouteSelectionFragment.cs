/*
 * Shows the bus routes calling at a stop, lets the user pick a direction for the chosen route, and
 * opens that route on the route page. Nothing here starts a load. The route list is filled when
 * the view model reports that the stop and arrival times have loaded. When the view model raises
 * its route-loaded event, the list is swapped for the inbound and outbound buttons, and cancel
 * swaps it back. Button and view-model handlers are attached in OnResume and detached in OnPause,
 * so they run only while the fragment is in the foreground.
 */
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using BusesDue.Droid.Adapters;
using BusesDue.Droid.Common;
using BusesDue.ViewModel;
using System;
using System.Linq;

namespace BusesDue.Droid.Fragments
{
    public class RouteSelectionFragment : Fragment
    {
        /// <summary>
        /// Stop-page view model from the locator. Its load events drive the list and direction
        /// views here, and its InboundBusRoute and OutboundBusRoute feed the direction buttons.
        /// </summary>
        readonly BusesDueAtStopPageVm _vm = ViewModel.ViewModelLocator.BusesDueAtStopPageVm;
        ProgressBar _progressBar;
        TextView _infoText;
        ListView _routesListView;
        LinearLayout _routeDirectionLinearLayout;
        Button _inboundButton;
        Button _outboundButton;
        Button _cancelButton;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = base.OnCreateView(inflater, container, savedInstanceState);

            // The layout is inflated here and returned. Every view field below must be found
            // before OnResume attaches handlers to the buttons.
            View fragment = inflater.Inflate(Resource.Layout.PageBusRouteSelectionFragment, null);

            _infoText = fragment.FindViewById<TextView>(Resource.Id.textview_selectroutelabel);

            _routesListView = fragment.FindViewById<ListView>(Resource.Id.list_routes);
            _routeDirectionLinearLayout = fragment.FindViewById<LinearLayout>(Resource.Id.RouteDirectionLinearLayout);

            _inboundButton = fragment.FindViewById<Button>(Resource.Id.InboundButton);
            _outboundButton = fragment.FindViewById<Button>(Resource.Id.OutboundButton);
            _cancelButton = fragment.FindViewById<Button>(Resource.Id.CancelButton);

            return fragment;
        }

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);
            // The progress bar belongs to the host activity's layout, not this fragment's, so it
            // is looked up through Activity once the activity exists.
            _progressBar = Activity.FindViewById<ProgressBar>(Resource.Id.hintprogressbar);
        }

        public override void OnResume()
        {
            base.OnResume();

            // Attached here and detached in OnPause, so each resume adds one handler per event.
            // Without the matching removal, a click or load event would run its handler once more
            // after every further resume.
            _inboundButton.Click += _btnInbound_Click;
            _outboundButton.Click += _btnOutbound_Click;
            _cancelButton.Click += _btnCancel_Click;

            _vm.OnLoadBusRouteComplete += _vm_OnLoadBusRouteComplete;
            _vm.OnLoadBusStopAndArrivalTimesComplete += _vm_OnLoadBusStopAndArrivalTimesComplete;
        }

        public override void OnPause()
        {
            base.OnPause();

            _inboundButton.Click -= _btnInbound_Click;
            _outboundButton.Click -= _btnOutbound_Click;
            _cancelButton.Click -= _btnCancel_Click;

            _vm.OnLoadBusRouteComplete -= _vm_OnLoadBusRouteComplete;
            _vm.OnLoadBusStopAndArrivalTimesComplete -= _vm_OnLoadBusStopAndArrivalTimesComplete;
        }

        private void _vm_OnLoadBusStopAndArrivalTimesComplete(string errorMessage = null)
        {
            // On a failed load nothing changes, so the route list keeps whatever adapter it had
            // before.
            if (string.IsNullOrEmpty(errorMessage))
            {
                SetBusRoutes();
            }
        }

        public static RouteSelectionFragment NewInstance()
        {
            var frag = new RouteSelectionFragment { Arguments = new Bundle() };
            return frag;
        }

        #region Click handlers

        private void _btnOutbound_Click(object sender, EventArgs e)
        {
            // The route reaches the next page through a static property on BusRoutePageVm rather
            // than the intent, so it must be set before StartActivity.
            BusRoutePageVm.SelectedBusRoute = _vm.OutboundBusRoute;

            // When the view model has no outbound route, the user gets a toast and no page opens.
            if (BusRoutePageVm.SelectedBusRoute == null)
            {
                ToastHelper.ShowTop("Unable to show bus route.", ToastLength.Long);
                return;
            }

            var intent = new Intent(Activity, typeof(BusRoutePageActivity));
            StartActivity(intent);
        }

        private void _btnInbound_Click(object sender, EventArgs e)
        {
            // Same flow as the outbound handler, using the inbound route.
            BusRoutePageVm.SelectedBusRoute = _vm.InboundBusRoute;

            if (BusRoutePageVm.SelectedBusRoute == null)
            {
                ToastHelper.ShowTop("Unable to show bus route.", ToastLength.Long);
                return;
            }

            var intent = new Intent(Activity, typeof(BusRoutePageActivity));
            StartActivity(intent);
        }

        #endregion

        void InitListViewAdapter()
        {
            // The event may arrive after the fragment is detached, when Activity is null and no UI
            // can be touched.
            if (Activity == null)
                return;

            Activity.RunOnUiThread(() =>
            {
                // ToList hands the adapter its own list, so later changes to BusRouteList don't
                // reach the shown rows until a new adapter is built.
                var adapter = new RoutesListViewAdapter(Activity, _vm.BusRouteList.ToList(), _vm, _progressBar);
                _routesListView.Adapter = adapter;
                _progressBar.Visibility = ViewStates.Gone;
            });
        }

        private void _btnCancel_Click(object sender, EventArgs e)
        {
            // Clearing the selection flag and restoring the label undo what the route-loaded
            // handler set, before the list is shown again.
            _vm.IsBusRouteSelected = false;
            _infoText.Text = Resources.GetString(Resource.String.buses_to);

            _routesListView.Visibility = ViewStates.Visible;
            _routeDirectionLinearLayout.Visibility = ViewStates.Gone;
        }

        private void _vm_OnLoadBusRouteComplete(string errorMessage = null)
        {
            if (Activity == null)
                return;

            Activity.RunOnUiThread(() =>
            {
                // On error only a toast shows; the list stays visible and the direction buttons
                // stay hidden.
                if (!string.IsNullOrEmpty(errorMessage))
                    ToastHelper.ShowTop(errorMessage, ToastLength.Long);
                else
                {
                    // If SelectedBusRoute formats as 73, the label reads "Route 73 towards",
                    // followed by the two direction buttons.
                    _infoText.Text = $"Route {_vm.SelectedBusRoute} towards";

                    _inboundButton.Text = _vm.InboundBusRouteText;
                    _outboundButton.Text = _vm.OutboundBusRouteText;

                    _routesListView.Visibility = ViewStates.Gone;
                    _routeDirectionLinearLayout.Visibility = ViewStates.Visible;
                }

                // Hidden in both branches, so a failed route load doesn't leave the bar spinning.
                _progressBar.Visibility = ViewStates.Gone;
            });
        }

        #region View Updates

        public void SetBusRoutes()
        {
            // IsAdded is false once the fragment is detached from its activity, and then no list
            // is built.
            if (!IsAdded)
                return;

            InitListViewAdapter();
        }

        #endregion
    }
}
