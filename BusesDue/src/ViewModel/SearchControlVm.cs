/*
 * Drives a bus stop search panel through a fixed sequence. ShowSearchType shows the list of search
 * types. ChooseSearchType resets the text and results and records the chosen type. Search then
 * starts one asynchronous lookup through BusesDueService. SearchType sets both the minimum text
 * length and which service call runs, and IsBusy keeps a second search from starting while one is
 * in flight. Results land in SearchResultList, and OnSearchComplete tells the view that the lookup
 * has finished. Every StatusMessage assignment raises OnStatusUpdated, so the view can redraw the
 * status text.
 */
using BusesDue.DataModel;
using BusesDue.ServiceAgents;
using BusesDue.ServiceAgents.DataSources.Responses;
using CalraLor.Library.ServiceAgents;
using CalraLor.Library.ServiceAgents.DataSources.Responses;
using CalraLor.Library.ViewModel;
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;

namespace BusesDue.ViewModel
{
    public class SearchControlVm : ViewModelBase
    {
        /// <summary>
        /// Assigned once in the constructor and used only by SearchAsync.
        /// </summary>
        private BusesDueService _busesDueService;

        public SearchControlVm(ViewModelBase parent, BusesDueService busesDueService, IAnalyticsService analyticsService)
            : base(parent, analyticsService)
        {
            _busesDueService = busesDueService;
            // The list is created once; later code clears and adds to this same instance rather
            // than assigning a new one, so observers of the collection see each change.
            SearchResultList = new ObservableCollection<SearchResult>();
        }

        #region Public Properties

        private bool _showSearchTypes;
        public bool ShowSearchTypes
        {
            get => _showSearchTypes;
            set => SetProperty(ref _showSearchTypes, value, () => ShowSearchTypes);
        }

        private string _searchText;
        public string SearchText
        {
            get => _searchText;
            set => SetProperty(ref _searchText, value, () => SearchText);
        }

        private ObservableCollection<SearchResult> _searchResultList;
        public ObservableCollection<SearchResult> SearchResultList
        {
            get => _searchResultList;
            set => SetProperty(ref _searchResultList, value, () => SearchResultList);
        }

        /// <summary>
        /// A plain auto-property with no change notification, unlike its neighbours;
        /// ChooseSearchType sets it and Search reads it.
        /// </summary>
        public EnumSearchType SearchType { get; set; }

        /// <summary>
        /// Only the setter is overridden, so the getter comes from the base class. OnStatusUpdated
        /// fires on every assignment, even when the text is unchanged.
        /// </summary>
        public override string StatusMessage
        {
            set
            {
                base.StatusMessage = value;
                OnStatusUpdated?.Invoke();
            }
        }

        private string _searchTypeMessage;
        public string SearchTypeMessage
        {
            get => _searchTypeMessage;
            set => SetProperty(ref _searchTypeMessage, value, () => SearchTypeMessage);
        }
        #endregion

        #region Public Events

        public delegate void SearchComplete();
        public event SearchComplete OnSearchComplete;

        public delegate void LoadMoreBusStopsDelegate(double lat, double lon);
        public event LoadMoreBusStopsDelegate OnLoadMoreBusStops;

        public delegate void StatusUpdatedDelegate();
        public event StatusUpdatedDelegate OnStatusUpdated;

        public delegate void SearchTypeChosenDelegate();
        public event SearchTypeChosenDelegate OnSearchTypeChosen;
        #endregion

        #region Public Methods

        /// <summary>
        /// Expects "lat,lon" as produced by an address search result, e.g. "54.4209,-004.7284"
        /// gives 54.4209 and -4.7284, whatever the device's culture; text without a comma throws.
        /// </summary>
        public void LoadBusStopsNearAddress(string latLon)
        {
            double lat = double.Parse(latLon.Split(',')[0], CultureInfo.InvariantCulture);
            double lon = double.Parse(latLon.Split(',')[1], CultureInfo.InvariantCulture);

            // With no handler attached, the parsed coordinates are dropped without any effect.
            OnLoadMoreBusStops?.Invoke(lat, lon);
        }

        public void ShowSearchType()
        {
            StatusMessage = "Search for a bus stop by...";
            ShowSearchTypes = true;
        }

        /// <summary>
        /// The state is fully reset, with the message, empty text, new type, hidden type list and
        /// cleared results, before OnSearchTypeChosen fires, so handlers see a clean panel.
        /// </summary>
        public void ChooseSearchType(EnumSearchType searchType)
        {
            SearchTypeMessage = $"Search for a bus stop by {SearchTypeDescription(searchType)}";
            SearchText = "";
            SearchType = searchType;
            ShowSearchTypes = false;
            SearchResultList.Clear();
            OnSearchTypeChosen?.Invoke();
        }

        private static string SearchTypeDescription(EnumSearchType searchType)
        {
            switch (searchType)
            {
                case EnumSearchType.Address:
                    return "address or postcode";
                case EnumSearchType.Route:
                    return "bus route";
                case EnumSearchType.BusStopCode:
                // BusStopCode and any value not listed above share this text.
                default:
                    return "5 digit bus stop code";
            }
        }

        /// <summary>
        /// An empty search text clears the results but does not return; when forceSearch is true,
        /// an empty string still reaches the search. A null text is searched only when forced.
        /// </summary>
        public void Search(string searchText, bool forceSearch)
        {
            if (string.IsNullOrEmpty(searchText))
                SearchResultList.Clear();

            // The minimum is 5 characters for BusStopCode and 3 for every other type. For example,
            // "1234" does not search by stop code but "12345" does. A null text gives a null
            // length, which compares as false.
            var minimumSearchLength = SearchType == EnumSearchType.Address ? 3 : SearchType == EnumSearchType.BusStopCode ? 5 : 3;
            if (forceSearch || searchText?.Length >= minimumSearchLength)
            {
                // Only one search runs at a time: while busy, new text is ignored, but the busy
                // flag and the status message are still set again. They are set before the search
                // starts, so a search that ends at once clears them.
                var isSearching = IsBusy;
                this.SetIsBusy(true);
                StatusMessage = $"Searching by {SearchTypeDescription(SearchType)}...";

                // The search type is read here and passed in, so changing SearchType while the
                // lookup is awaited does not switch branches.
                if (!isSearching)
                    SearchAsync(searchText, SearchType);
            }
        }

        /// <summary>
        /// Results are cleared first, and each branch adds results only on Success. A failed call
        /// therefore leaves the list empty and ends in the "Unable to find any results." message
        /// below.
        /// </summary>
        private async void SearchAsync(string searchText, EnumSearchType searchType)
        {
            SearchResultList.Clear();

            switch (searchType)
            {
                case EnumSearchType.Address:
                    var addressResponse = await _busesDueService.SearchAddressAsync(searchText);
                    if (addressResponse.Result == EnumResponseResult.Success)
                    {
                        foreach (var searchResult in addressResponse.SearchResults)
                            SearchResultList.Add(searchResult);

                        StatusMessage = "Select an address to see nearby bus stops.";
                    }
                    break;
                case EnumSearchType.Route:
                    // The route is queried with the raw search text; the response's BusRoute
                    // value, not the text, is what appears in the result titles.
                    var routeResponse = await _busesDueService.SearchBusRouteAsync(searchText);
                    if (routeResponse.Result == EnumResponseResult.Success)
                    {
                        // A route yields two results, inbound then outbound, each titled by the
                        // last stop in its list; an empty stop list gives no end point.
                        var endPoint = routeResponse.InboundBusStops.LastOrDefault()?.Name;
                        var text = $"Route {routeResponse.BusRoute} towards {endPoint}";
                        var busRoute = new BusRoute(text, routeResponse.InboundBusStops, null);
                        SearchResultList.Add(new SearchResult(text, busRoute, 0, 0));

                        endPoint = routeResponse.OutboundBusStops.LastOrDefault()?.Name;
                        text = $"Route {routeResponse.BusRoute} towards {endPoint}";
                        busRoute = new BusRoute(text, routeResponse.OutboundBusStops, null);
                        SearchResultList.Add(new SearchResult(text, busRoute, 0, 0));

                        StatusMessage = "Please select a bus route.";
                    }
                    break;
                case EnumSearchType.BusStopCode:
                    // The null check on SearchResults means a successful response with no result
                    // list simply adds nothing.
                    var busStopResponse = await _busesDueService.SearchBusStopAsync(searchText);
                    if (busStopResponse.Result == EnumResponseResult.Success && busStopResponse.SearchResults != null)
                    {
                        foreach (var searchResult in busStopResponse.SearchResults)
                            SearchResultList.Add(searchResult);

                        StatusMessage = "Bus stop found.";
                    }
                    break;
            }

            // Busy is cleared before the empty-result message and the completion event, so
            // OnSearchComplete handlers see the search as finished and can start another.
            this.SetIsBusy(false);

            // This overwrites any success message when nothing was added. A successful route
            // search always adds two results, so it never reaches this message.
            if (!SearchResultList.Any())
                StatusMessage = "Unable to find any results.";

            OnSearchComplete?.Invoke();
        }

        /// <summary>
        /// From the text-entry view, this returns to the type list and returns false. When the type
        /// list is already shown, it returns true, so a second back press reports that the panel
        /// has nothing more to undo.
        /// </summary>
        public bool GoBack()
        {
            if (!ShowSearchTypes)
            {
                ShowSearchType();
                return false;
            }

            return true;
        }
        #endregion
    }
}
