/*
 * View model for a map page of bus stops, which loads stops near the device's position or near a
 * given coordinate and turns each into a marker view model. It owns a search control view model.
 * That control's load request clears the markers and reloads around the chosen point, and its
 * status updates re-raise this page's status. One busy flag stops a new load from starting while
 * another is running, and it is copied to the base IsBusy. Each load ends by raising
 * LoadBusStopsComplete with an error text or the response's friendly message.
 */
using BusesDue.DataModel;
using BusesDue.ServiceAgents;
using BusesDue.ServiceAgents.DataSources.Responses;
using CalraLor.Library.Common;
using CalraLor.Library.ServiceAgents;
using Plugin.Geolocator.Abstractions;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace BusesDue.ViewModel
{
    public class BusStopsPageVm : MapPageVmBase
    {
        #region Protected Fields

        protected readonly IAlertService _alertService;

        #endregion Protected Fields

        #region Private Fields

        private readonly BusesDueService _busesDueService;

        /// <summary>
        /// Backing field for LoadBusStopsIsBusy; it is written through the property so that IsBusy
        /// stays in step.
        /// </summary>
        private bool _loadBusStopsIsBusy;

        #endregion Private Fields

        #region Public Constructors

        public BusStopsPageVm(BusesDueService busesDueService, IStorageHelper storageHelper, IAnalyticsService analyticsService, IAlertService alertService)
            : base(storageHelper, analyticsService)
        {
            _busesDueService = busesDueService;
            _alertService = alertService;
            // The search control gets this page as its parent, and its events are wired here for
            // the whole life of the page.
            SearchControlVm = new SearchControlVm(this, _busesDueService, _analyticsService);
            SearchControlVm.OnLoadMoreBusStops += SearchControlVm_OnLoadMoreBusStops;
            SearchControlVm.OnStatusUpdated += RefreshStatusMessage;
        }

        #endregion Public Constructors

        #region Public Delegates

        /// <summary>
        /// The argument carries either a local error text or the service response's
        /// FriendlyErrorMessage.
        /// </summary>
        public delegate void LoadBusStopsCompleteDelegate(string errorMsg = null);

        public delegate void LocationNotFoundDelegate();

        #endregion Public Delegates

        #region Public Events

        public event LoadBusStopsCompleteDelegate LoadBusStopsComplete;

        public event LocationNotFoundDelegate LocationNotFound;

        #endregion Public Events

        #region Public Properties

        public SearchControlVm SearchControlVm { get; set; }


        public bool LoadBusStopsIsBusy
        {
            get { return _loadBusStopsIsBusy; }
            set
            {
                _loadBusStopsIsBusy = value;
                SetVmIsBusy();
            }
        }


        public bool ShowSearchControl
        {
            get { return _showSearchControl; }
            set { SetProperty(ref _showSearchControl, value, () => ShowSearchControl); }
        }
        private bool _showSearchControl;

        /// <summary>
        /// While the search control is shown, its own status text takes the place of this page's
        /// message.
        /// </summary>
        public override string StatusMessage
        {
            get
            {
                if (ShowSearchControl)
                    return SearchControlVm.StatusMessage;
                return _statusMessage;
            }
        }

        #endregion Public Properties

        #region Public Methods

        /// <summary>
        /// Only opening the search runs ShowSearchType. The status is refreshed in both directions
        /// because the source of StatusMessage changes.
        /// </summary>
        public void ToggleSearch()
        {
            ShowSearchControl = !ShowSearchControl;
            if(ShowSearchControl)
                SearchControlVm.ShowSearchType();
            RefreshStatusMessage();
        }

        #endregion Public Methods

        #region Private Methods

        private void SetVmIsBusy()
        {
            IsBusy = LoadBusStopsIsBusy;
        }

        #endregion Private Methods

        #region Private Methods

        private void RefreshStatusMessage()
        {
            RaisePropertyChanged("StatusMessage");
        }

        /// <summary>
        /// Clearing first makes a search result replace the current markers rather than add to
        /// them. Passing true centres the map on the new stops.
        /// </summary>
        private void SearchControlVm_OnLoadMoreBusStops(double lat, double lon)
        {
            BusStopVmList.Clear();
            LoadMoreBusStops(lat, lon, true);
        }

        #endregion Private Methods

        #region Load

        /// <summary>
        /// This call is skipped while a load is running, so repeated taps cannot start overlapping
        /// requests.
        /// </summary>
        public void LoadBusStops()
        {
            if (!LoadBusStopsIsBusy)
            {
                LoadBusStopsFromLocationAsync();
            }
        }

        /// <summary>
        /// The last saved location is shown at once, and the live position is then awaited. A null
        /// position ends the load with an error and raises LocationNotFound.
        /// </summary>
        private async Task LoadBusStopsFromLocationAsync()
        {
            LoadBusStopsIsBusy = true;

            LoadSettings();
            MyLocation = MyLastLatLon;

            Position position = await GetCurrentPositionAsync();
            if (position == null)
            {
                LoadBusStopsIsBusy = false;
                LoadBusStopsComplete?.Invoke("Could not find your location.");
                LocationNotFound?.Invoke();

                return;
            }
            else
            {
                StatusMessage = "Loading bus stops...";
                _alertService.ShowToastShort(this.StatusMessage);

                BusStopsResponse response = await _busesDueService.GetNearestBusStopsAsync(position.Latitude, position.Longitude, NumberOfStopsOnMap);
                IEnumerable<BusStopMarkerControlVm> vms = response.BusStops.Select(bs => new BusStopMarkerControlVm(bs, true));
                // This load replaces the whole collection, unlike the coordinate load, which
                // appends to it.
                BusStopVmList = new ObservableCollection<BusStopMarkerControlVm>(vms);

                LoadBusStopsIsBusy = false;

                // If no stops came back, the "Loading bus stops..." text stays as the status.
                if (BusStopVmList.Any())
                {
                    StatusMessage = "Click on a bus stop to see arrival times.";
                }

                CenterMap();
                LoadBusStopsComplete?.Invoke(response.FriendlyErrorMessage);
            }
        }

        /// <summary>
        /// The status and toast are set even when a load is already running and the new request is
        /// skipped.
        /// </summary>
        public void LoadMoreBusStops(double latitude, double longitude, bool centerMap = false)
        {
            if (!LoadBusStopsIsBusy)
            {
                LoadBusStopsFromCoordinateAsync(latitude, longitude, centerMap);
            }
            StatusMessage = "Loading more bus stops...";
            _alertService.ShowToastShort(this.StatusMessage);
        }

        private async Task LoadBusStopsFromCoordinateAsync(double latitude, double longitude, bool centerMap = true)
        {
            LoadBusStopsIsBusy = true;
            LoadSettings();

            BusStopsResponse response = await _busesDueService.GetNearestBusStopsAsync(latitude, longitude, NumberOfStopsOnMap);

            // Stops are merged by NaptanId. For example, with A and B on the map and a response of
            // B and C, only C is added.
            foreach (BusStop busStop in response.BusStops)
            {
                if (!BusStopVmList.Any(x => x.NaptanId == busStop.NaptanId))
                    BusStopVmList.Add(new BusStopMarkerControlVm(busStop, true));
            }

            LoadBusStopsIsBusy = false;

            // This test uses the response's stops, not the number added, so a response made only
            // of duplicates still sets the hint.
            if (response.BusStops.Any())
            {
                StatusMessage = "Click on a bus stop to see arrival times.";
            }

            if (centerMap)
                CenterMap();

            LoadBusStopsComplete?.Invoke(response.FriendlyErrorMessage);
        }

        /// <summary>
        /// Returns true only when the search is hidden, so the caller may go ahead with its own
        /// back handling. While the search is open the press is always consumed, and the search
        /// closes only once its own GoBack reports true.
        /// </summary>
        public bool GoBack()
        {
            if(ShowSearchControl)
            {
                if (SearchControlVm.GoBack())
                {
                    ShowSearchControl = false;
                    RefreshStatusMessage();
                    return false;
                }
                return false;
            }
            return true;
        }

        #endregion Load

    }
}
