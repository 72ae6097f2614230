/*
 * Drives the bus stops page from BusStopsPageVm and its SearchControlVm. Views are looked up once
 * in OnCreateView. OnResume attaches the click, text and view-model handlers and refreshes the
 * lists and panel, and OnPause removes exactly the same handlers, so the two must be kept in step.
 * View-model events are moved onto the UI thread with RunOnUiThread. Choosing a search result
 * loads stops near an address, opens a route page or opens a stop page, depending on the chosen
 * search type.
 */
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using AndroidX.RecyclerView.Widget;
using Google.Android.Material.Navigation;
using BusesDue.DataModel;
using BusesDue.Droid.Adapters;
using BusesDue.Droid.Common;
using BusesDue.ViewModel;
using System;
using System.ComponentModel;
using System.Linq;

namespace BusesDue.Droid.Fragments
{
    /// <summary>
    /// The bus stops near the device's location, with a search panel for stops near an address,
    /// a bus route or a stop code.
    /// </summary>
    public class BusStopsPageFragment : Fragment
    {
        readonly BusStopsPageVm _vm = ViewModel.ViewModelLocator.BusStopsPageVm;

        TextView _statusText;
        Button _toggleSearchButton;
        View _searchPanel;
        View _searchTypes;
        View _searchForm;
        Button[] _searchTypeButtons;
        TextView _searchTypeText;
        EditText _searchText;
        Button _searchButton;
        ListView _searchResultsList;
        RecyclerView _busStopsList;
        /// <summary>
        /// Set on the first resume of this fragment instance and never cleared, so later resumes
        /// skip the load.
        /// </summary>
        bool _loaded;

        public static BusStopsPageFragment NewInstance()
        {
            return new BusStopsPageFragment { Arguments = new Bundle() };
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View fragment = inflater.Inflate(Resource.Layout.PageBusStopsFragment, null);

            _statusText = fragment.FindViewById<TextView>(Resource.Id.text_status_message);
            _toggleSearchButton = fragment.FindViewById<Button>(Resource.Id.btn_toggle_search);
            _searchPanel = fragment.FindViewById(Resource.Id.search_panel);
            _searchTypes = fragment.FindViewById(Resource.Id.search_types);
            _searchForm = fragment.FindViewById(Resource.Id.search_form);
            // Buttons in the order address, route, stop code; the click handler tells them apart
            // by view id, not by this order.
            _searchTypeButtons = new[] { Resource.Id.btn_search_address, Resource.Id.btn_search_route, Resource.Id.btn_search_stopcode }
                .Select(id => fragment.FindViewById<Button>(id)).ToArray();
            _searchTypeText = fragment.FindViewById<TextView>(Resource.Id.text_search_type);
            _searchText = fragment.FindViewById<EditText>(Resource.Id.edit_search);
            _searchButton = fragment.FindViewById<Button>(Resource.Id.btn_search);
            _searchResultsList = fragment.FindViewById<ListView>(Resource.Id.list_search_results);
            _busStopsList = fragment.FindViewById<RecyclerView>(Resource.Id.list_busstops);
            _busStopsList.SetLayoutManager(new LinearLayoutManager(Activity));

            return fragment;
        }

        public override void OnResume()
        {
            base.OnResume();

            // Marks this page's entry in the host activity's navigation drawer as checked.
            Activity.FindViewById<NavigationView>(Resource.Id.nav_view).SetCheckedItem(Resource.Id.nav_busstops);

            _toggleSearchButton.Click += _toggleSearchButton_Click;
            foreach (var button in _searchTypeButtons)
                button.Click += _searchTypeButton_Click;
            _searchText.TextChanged += _searchText_TextChanged;
            _searchButton.Click += _searchButton_Click;
            _searchResultsList.ItemClick += _searchResultsList_ItemClick;

            _vm.PropertyChanged += _vm_PropertyChanged;
            _vm.SearchControlVm.PropertyChanged += _vm_PropertyChanged;
            _vm.LoadBusStopsComplete += _vm_LoadBusStopsComplete;
            _vm.SearchControlVm.OnSearchTypeChosen += _vm_OnSearchTypeChosen;
            _vm.SearchControlVm.OnSearchComplete += SetSearchResults;

            // The lists and panel are rebuilt from the view model on every resume, since events
            // raised while paused were not received.
            SetBusStops();
            SetSearchResults();
            UpdateView();

            // The stops are loaded once per page; the page keeps them (or an address's stops)
            // when the user comes back from a stop.
            if (!_loaded)
            {
                _loaded = true;
                // The permission check gets LoadBusStops as its callback, and the device check
                // gets a callback that opens the system location settings; the stops are also
                // loaded at once.
                this.CheckAppLocationPremissionGranted(ViewModel.ViewModelLocator._alertService, _vm.LoadBusStops);
                this.CheckDeviceLocationIsEnabled(() => StartActivity(new Intent("android.settings.LOCATION_SOURCE_SETTINGS")));
                _vm.LoadBusStops();
            }
        }

        public override void OnPause()
        {
            base.OnPause();

            _toggleSearchButton.Click -= _toggleSearchButton_Click;
            foreach (var button in _searchTypeButtons)
                button.Click -= _searchTypeButton_Click;
            _searchText.TextChanged -= _searchText_TextChanged;
            _searchButton.Click -= _searchButton_Click;
            _searchResultsList.ItemClick -= _searchResultsList_ItemClick;

            _vm.PropertyChanged -= _vm_PropertyChanged;
            _vm.SearchControlVm.PropertyChanged -= _vm_PropertyChanged;
            _vm.LoadBusStopsComplete -= _vm_LoadBusStopsComplete;
            _vm.SearchControlVm.OnSearchTypeChosen -= _vm_OnSearchTypeChosen;
            _vm.SearchControlVm.OnSearchComplete -= SetSearchResults;
        }

        /// <summary>
        /// The back key: false while the search panel uses it up.
        /// </summary>
        public bool GoBack() => _vm.GoBack();

        private void _toggleSearchButton_Click(object sender, EventArgs e) => _vm.ToggleSearch();

        private void _searchTypeButton_Click(object sender, EventArgs e)
        {
            var id = ((View)sender).Id;
            // Any button other than the address and route ones chooses the stop-code search.
            _vm.SearchControlVm.ChooseSearchType(id == Resource.Id.btn_search_address ? EnumSearchType.Address
                : id == Resource.Id.btn_search_route ? EnumSearchType.Route : EnumSearchType.BusStopCode);
        }

        /// <summary>
        /// Typing searches with the second argument false and the search button with true; both
        /// pass the whole current text.
        /// </summary>
        private void _searchText_TextChanged(object sender, Android.Text.TextChangedEventArgs e) => _vm.SearchControlVm.Search(_searchText.Text, false);

        private void _searchButton_Click(object sender, EventArgs e) => _vm.SearchControlVm.Search(_searchText.Text, true);

        private void _searchResultsList_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            // e.Position indexes SearchResultList directly, which matches because SetSearchResults
            // builds the rows from that same list in order.
            SearchResult result = _vm.SearchControlVm.SearchResultList[e.Position];
            switch (_vm.SearchControlVm.SearchType)
            {
                case EnumSearchType.Address:
                    // The panel closes first, so the stops near the address and their status are in view.
                    _vm.ToggleSearch();
                    _vm.SearchControlVm.LoadBusStopsNearAddress(result.Value.ToString());
                    break;
                case EnumSearchType.Route:
                    // The route goes through the static SelectedBusRoute, which
                    // BusRoutePageActivity reads in OnCreate, so it is set before the activity
                    // starts.
                    BusRoutePageVm.SelectedBusRoute = (BusRoute)result.Value;
                    StartActivity(new Intent(Activity, typeof(BusRoutePageActivity)));
                    break;
                default:
                    // Stop-code results carry the stop's NaptanId as their value.
                    OpenBusStop(result.Value.ToString());
                    break;
            }
        }

        private void OpenBusStop(string naptanId)
        {
            StartActivity(new Intent(Activity, typeof(BusStopPageActivity)).PutExtra("NaptanId", naptanId));
        }

        private void _vm_OnSearchTypeChosen()
        {
            // Clears the old query when the type changes; setting Text also raises TextChanged,
            // which starts a search with the empty text.
            Activity?.RunOnUiThread(() =>
            {
                _searchText.Text = "";
                SetSearchResults();
            });
        }

        /// <summary>
        /// Any property change on either view model redraws the whole status and panel state; once
        /// the fragment is detached Activity is null and nothing happens.
        /// </summary>
        private void _vm_PropertyChanged(object sender, PropertyChangedEventArgs e) => Activity?.RunOnUiThread(UpdateView);

        private void _vm_LoadBusStopsComplete(string errorMsg = null)
        {
            Activity?.RunOnUiThread(() =>
            {
                // A load error is shown as a long toast at the top, but the list is still rebuilt.
                if (!string.IsNullOrEmpty(errorMsg))
                    ToastHelper.ShowTop(errorMsg, ToastLength.Long);
                SetBusStops();
            });
        }

        private void UpdateView()
        {
            _statusText.Text = _vm.StatusMessage;
            _searchPanel.Visibility = _vm.ShowSearchControl ? ViewStates.Visible : ViewStates.Gone;
            _searchTypes.Visibility = _vm.SearchControlVm.ShowSearchTypes ? ViewStates.Visible : ViewStates.Gone;
            _searchForm.Visibility = _vm.SearchControlVm.ShowSearchTypes ? ViewStates.Gone : ViewStates.Visible;
            _searchTypeText.Text = _vm.SearchControlVm.SearchTypeMessage;
        }

        private void SetBusStops()
        {
            // A new adapter over a copy of the current stop list is built each time, so the
            // RecyclerView shows the view model's list as it was at this call.
            var adapter = new BusStopRecyclerViewAdapter(Activity, _vm.BusStopVmList.Cast<IBusStop>().ToList());
            adapter.OnItemClick += stop => OpenBusStop(stop.NaptanId);
            _busStopsList.SetAdapter(adapter);
        }

        private void SetSearchResults()
        {
            // Wrapped for the UI thread because this is also the OnSearchComplete handler; the
            // rows show each result's Text.
            Activity?.RunOnUiThread(() => _searchResultsList.Adapter = new ArrayAdapter<string>(Activity, Resource.Layout.RoutesListViewRow,
                _vm.SearchControlVm.SearchResultList.Select(r => r.Text).ToList()));
        }
    }
}
