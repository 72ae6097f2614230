/*
 * Holds the state of the journey planning form: the From and To places, the chosen modes of
 * transport, and the date, time and depart/arrive choice. Load fills the mode lists from the
 * service, starts a background location lookup and resets the date and time to now. To pick a
 * place, first set SelectingPlaceDirection and then call SetLocation, SetStop or SetAddress, which
 * writes the matching Place. Stop and address searches run in the background, fill their result
 * lists and raise OnSearchComplete, and IsValid checks the form before routes are requested.
 */
using BusesDue.DataModel;
using BusesDue.ServiceAgents;
using CalraLor.Library.Common;
using CalraLor.Library.ServiceAgents;
using CalraLor.Library.ViewModel;
using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;

namespace BusesDue.ViewModel
{
    public class JourneyPlannerPageVm : JourneyPlannerVmBase
    {
        public JourneyPlannerPageVm(BusesDueService busesDueService, IStorageHelper storageHelper, IAnalyticsService analyticsService)
            : base(busesDueService, storageHelper, analyticsService)
        {
            // Starts with empty places rather than null, so IsValid can read From.Id and To.Id
            // before any place is chosen.
            this.From = new Place();
            this.To = new Place();

            this.ValidModeOfTransportList = new ObservableCollection<ModeOfTransportVm>();
            this.ModeOfTransportList = new ObservableCollection<ModeOfTransportVm>();
            this.StopSearchResultList = new ObservableCollection<SearchResult>();
            this.AddressSearchResultList = new ObservableCollection<SearchResult>();
        }

        private Place _from;
        public Place From
        {
            get { return _from; }
            set { SetProperty(ref _from, value, () => From); }
        }

        private Place _to;
        public Place To
        {
            get { return _to; }
            set { SetProperty(ref _to, value, () => To); }
        }

        private ObservableCollection<ModeOfTransportVm> _validModeOfTransportList;
        public ObservableCollection<ModeOfTransportVm> ValidModeOfTransportList
        {
            get { return _validModeOfTransportList; }
            set { SetProperty(ref _validModeOfTransportList, value, () => ValidModeOfTransportList); }
        }

        private ObservableCollection<ModeOfTransportVm> _modeOfTransportList;
        public ObservableCollection<ModeOfTransportVm> ModeOfTransportList
        {
            get { return _modeOfTransportList; }
            set { SetProperty(ref _modeOfTransportList, value, () => ModeOfTransportList); }
        }

        private System.TimeSpan _time;
        public System.TimeSpan Time
        {
            get { return _time; }
            set { SetProperty(ref _time, value, () => Time); }
        }

        private System.DateTimeOffset _date;
        public System.DateTimeOffset Date
        {
            get { return _date; }
            set { SetProperty(ref _date, value, () => Date); }
        }

        private bool _departing;
        public bool Departing
        {
            get { return _departing; }
            set { SetProperty(ref _departing, value, () => Departing); }
        }

        /// <summary>
        /// Chooses which end SetLocation, SetStop and SetAddress write, so it must be set before
        /// those calls.
        /// </summary>
        public EnumDirection SelectingPlaceDirection { get; set; }

        private string _stopSearchText;
        public string StopSearchText
        {
            get { return _stopSearchText; }
            set { SetProperty(ref _stopSearchText, value, () => StopSearchText); }
        }

        private ObservableCollection<SearchResult> _stopSearchResultList;
        public ObservableCollection<SearchResult> StopSearchResultList
        {
            get { return _stopSearchResultList; }
            set { SetProperty(ref _stopSearchResultList, value, () => StopSearchResultList); }
        }

        private string _addressSearchText;
        public string AddressSearchText
        {
            get { return _addressSearchText; }
            set { SetProperty(ref _addressSearchText, value, () => AddressSearchText); }
        }

        private ObservableCollection<SearchResult> _addressSearchResultList;
        public ObservableCollection<SearchResult> AddressSearchResultList
        {
            get { return _addressSearchResultList; }
            set { SetProperty(ref _addressSearchResultList, value, () => AddressSearchResultList); }
        }

        /// <summary>
        /// Stops Load from starting a second location lookup while one is still waiting for a
        /// position.
        /// </summary>
        public bool GetLocationIsBusy { get; set; }

        /// <summary>
        /// Runs fire-and-forget from Load. The flag is cleared on both outcomes, and the map is
        /// asked to centre only when a position was found, which GetCurrentPositionAsync has
        /// already stored in MyLocation.
        /// </summary>
        private async void GetLocationAsync()
        {
            GetLocationIsBusy = true;

            var currentPosition = await GetCurrentPositionAsync();

            if (currentPosition == null)
            {
                GetLocationIsBusy = false;
                return;
            }

            GetLocationIsBusy = false;

            CenterMap();
        }

        public void Load()
        {
            // The lookup is not awaited, so the mode lists below are filled while the position is
            // still being found.
            if (!GetLocationIsBusy)
                GetLocationAsync();

            var response = _busesDueService.GetModesOfTransport();

            ValidModeOfTransportList.Clear();
            foreach (var ot in response.ValidModesOfTransport)
                ValidModeOfTransportList.Add(new ModeOfTransportVm(ot));

            ModeOfTransportList.Clear();
            foreach (var ot in response.ModesOfTransport)
                ModeOfTransportList.Add(new ModeOfTransportVm(ot));

            // Ticks each mode whose Id also appears in the valid list. For example, with valid ids
            // 1 and 3 and all modes 1, 2 and 3, modes 1 and 3 start checked and mode 2 starts
            // unchecked.
            foreach (var mot in ModeOfTransportList)
                if (ValidModeOfTransportList.Any(x => x.Id == mot.Id))
                    mot.IsChecked = true;

            Departing = true;
            // DateTime.Now.Date is midnight today in local time, and the time elapsed since then
            // goes into Time, so at 14:30 Time becomes 14:30 plus the current seconds.
            Date = System.DateTime.Now.Date;
            Time = System.DateTime.Now - System.DateTime.Now.Date;

            StatusMessage = "";
            IsBusy = false;
        }

        /// <summary>
        /// Expects MyLocation as "lat,lon", the form written by GetCurrentPositionAsync. If it is unset or
        /// either half fails to parse, no place is set, but the busy state and message are still cleared.
        /// </summary>
        public void SetLocation()
        {
            // The && stops at the first failed parse, so the second Split runs only once
            // MyLocation is known to be non-null.
            if (double.TryParse(MyLocation?.Split(',')[0], CultureInfo.InvariantCulture, out double lat) && double.TryParse(MyLocation.Split(',')[1], CultureInfo.InvariantCulture, out double lon))
                SetLocation("My location", lat, lon);

            SetIsBusy(false);
            StatusMessage = "";
        }

        /// <summary>
        /// Builds a coordinate place whose Id is the invariant-culture "lat,lon" text, so lat 53.4
        /// and lon -2.98 give Id "53.4,-2.98" with a decimal point on every culture. If
        /// SelectingPlaceDirection is neither From nor To, no place changes, but the busy state and
        /// message are still cleared.
        /// </summary>
        public void SetLocation(string addressName, double lat, double lon)
        {
            switch (SelectingPlaceDirection)
            {
                case EnumDirection.From:
                    From = new Place(string.Format(CultureInfo.InvariantCulture, "{0},{1}", lat, lon), addressName, "coord", lat, lon);
                    break;
                case EnumDirection.To:
                    To = new Place(string.Format(CultureInfo.InvariantCulture, "{0},{1}", lat, lon), addressName, "coord", lat, lon);
                    break;
            }

            SetIsBusy(false);
            StatusMessage = "";
        }

        /// <summary>
        /// Checks From, then To, then the modes, and stops at the first gap, leaving that gap's
        /// message in StatusMessage. A place counts as chosen once its Id is non-null, and at least
        /// one mode must be checked.
        /// </summary>
        public async Task<bool> IsValid()
        {
            if (From.Id == null)
            {
                StatusMessage = "Select a place to depart from.";
                return false;
            }

            if (To.Id == null)
            {
                StatusMessage = "Select a place to go to.";
                return false;
            }

            if (!ModeOfTransportList.Any(x => x.IsChecked))
            {
                StatusMessage = "Select your modes of transport.";
                return false;
            }

            return true;
        }

        /// <summary>
        /// Uses the search result's Value as the place Id and marks the place as "stop", taking
        /// latitude and longitude straight from the result.
        /// </summary>
        public void SetStop(SearchResult result)
        {
            switch (SelectingPlaceDirection)
            {
                case EnumDirection.From:
                    From = new Place(result.Value, result.Text, "stop", result.Latitude, result.Longitude);
                    break;
                case EnumDirection.To:
                    To = new Place(result.Value, result.Text, "stop", result.Latitude, result.Longitude);
                    break;
            }

            SetIsBusy(false);
            StatusMessage = "";
        }

        /// <summary>
        /// Swaps the two ends through a temporary variable, so the same Place objects move and no
        /// place data is copied.
        /// </summary>
        public void ChangeDirections()
        {
            var tempPlace = From;
            From = To;
            To = tempPlace;
        }

        /// <summary>
        /// Works like SetStop but marks the place as "locator", for results of the address search.
        /// </summary>
        public void SetAddress(SearchResult result)
        {
            switch (SelectingPlaceDirection)
            {
                case EnumDirection.From:
                    From = new Place(result.Value, result.Text, "locator", result.Latitude, result.Longitude);
                    break;
                case EnumDirection.To:
                    To = new Place(result.Value, result.Text, "locator", result.Latitude, result.Longitude);
                    break;
            }

            SetIsBusy(false);
            StatusMessage = "";
        }

        /// <summary>
        /// An empty or null text clears the old results. A search starts when forced or when the
        /// text has at least three characters; null text searches only when forced, because the
        /// null-conditional length comparison is then false.
        /// </summary>
        public void SearchStop(string searchText, bool forceSearch)
        {
            if (string.IsNullOrEmpty(searchText))
                StopSearchResultList.Clear();

            if (forceSearch || searchText?.Length >= 3)
            {
                // While a search is in flight, the new text is not searched, but the busy flag and
                // message are still set. They are set before the search starts, so a search that
                // ends at once clears them.
                var isSearching = IsBusy;
                SetIsBusy(true);
                StatusMessage = "Searching for stops...";

                if (!isSearching)
                    SearchStopAsync(searchText);
            }
        }

        /// <summary>
        /// Old results stay visible until the response arrives and are cleared only then. A
        /// non-success response leaves the list empty, and so does a success with no results, so
        /// both end with "Unable to find any results." in place of "Select a stop.".
        /// </summary>
        private async void SearchStopAsync(string searchText)
        {
            var response = await _busesDueService.SearchStopAsync(searchText);

            StopSearchResultList.Clear();

            if (response.Result == CalraLor.Library.ServiceAgents.DataSources.Responses.EnumResponseResult.Success)
            {
                foreach (var o in response.SearchResults)
                    StopSearchResultList.Add(new SearchResult(o.Text, o.Value, o.Latitude, o.Longitude));

                StatusMessage = "Select a stop.";
            }

            SetIsBusy(false);
            if (!StopSearchResultList.Any())
                StatusMessage = "Unable to find any results.";

            // Raised after each search finishes, once the busy flag and message hold their final
            // values.
            OnSearchComplete?.Invoke();
        }

        /// <summary>
        /// Both the stop and the address search raise this event, so a handler cannot tell from the
        /// event alone which result list changed.
        /// </summary>
        public delegate void SearchComplete();
        public event SearchComplete OnSearchComplete;

        /// <summary>
        /// Follows the same steps as SearchStop for addresses, with the same three-character
        /// threshold, forced search and in-flight guard.
        /// </summary>
        public void SearchAddress(string searchText, bool forceSearch)
        {
            if (string.IsNullOrEmpty(searchText))
                AddressSearchResultList.Clear();

            if (forceSearch || searchText?.Length >= 3)
            {
                var isSearching = IsBusy;
                SetIsBusy(true);
                StatusMessage = "Searching for stops...";

                if (!isSearching)
                    SearchAddressAsync(searchText);
            }
        }

        /// <summary>
        /// Follows the same steps as SearchStopAsync, filling AddressSearchResultList and asking
        /// the user to select an address on success.
        /// </summary>
        private async void SearchAddressAsync(string searchText)
        {
            var response = await _busesDueService.SearchAddressAsync(searchText);

            AddressSearchResultList.Clear();

            if (response.Result == CalraLor.Library.ServiceAgents.DataSources.Responses.EnumResponseResult.Success)
            {
                foreach (var o in response.SearchResults)
                    AddressSearchResultList.Add(new SearchResult(o.Text, o.Value, o.Latitude, o.Longitude));

                StatusMessage = "Select an address.";
            }

            SetIsBusy(false);
            if (!AddressSearchResultList.Any())
                StatusMessage = "Unable to find any results.";

            OnSearchComplete?.Invoke();
        }
    }
}
