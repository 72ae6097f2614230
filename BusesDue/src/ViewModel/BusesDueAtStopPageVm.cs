/*
 * Backs a page that shows live bus arrivals for one stop, identified by NaptanId, and can also
 * show one route's stops in each direction. Stored settings are read before each stop load: the
 * refresh interval, the display type and the stop's highlighted routes. Those settings decide how
 * the arrivals built from the service response are shown. A one-second timer counts down the
 * refresh interval, reports the text to show, and raises OnRefreshCountdownComplete at zero.
 * Calling LoadBusArrivalTimes then merges fresh arrivals into the existing collection rather than
 * replacing it. Each load runs as async void, so results and error messages come back only through
 * completion events, and four busy flags combine into IsBusy.
 */
using BusesDue.DataModel;
using BusesDue.ServiceAgents;
using CalraLor.Library.Common;
using CalraLor.Library.ServiceAgents;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Timers;

namespace BusesDue.ViewModel
{
    public class BusesDueAtStopPageVm : BusStopVm
    {
        #region PROPERTIES
        protected readonly IStorageHelper _storageHelper;
        private readonly BusesDue.ServiceAgents.BusesDueService _busesDueService;

        /// <summary>
        /// Maps a stop id to its highlighted route names; it is replaced from storage in
        /// LoadSettings and written back whole by ToggleBusArrivalFilter.
        /// </summary>
        private Dictionary<string, List<string>> _busFilters = new Dictionary<string, List<string>>();
        /// <summary>
        /// Routes highlighted at the current stop; an empty list means every arrival is
        /// highlighted. After LoadSettings it may be the same list object held in _busFilters, so
        /// changes to it also change that entry.
        /// </summary>
        private List<string> _highlightedBusRoutes = new List<string>();
        private Timer _timer;
        /// <summary>
        /// Seconds left before the next refresh signal; reset to AutoRefreshTime by LoadSettings
        /// and by a successful arrival load.
        /// </summary>
        private int _timerCountdown;

        public BusesDueAtStopPageVm(BusesDue.ServiceAgents.BusesDueService busesDueService, IStorageHelper storageHelper, IAnalyticsService analyticsService) : base(analyticsService)
        {
            _storageHelper = storageHelper;
            _busesDueService = busesDueService;

            this.BusArrivalList = new ObservableCollection<BusArrivalVm>();
            this.BusDisruptionList = new ObservableCollection<BusDisruptionVm>();
        }

        private BusStop _busStop;
        public BusStop BusStop
        {
            get { return _busStop; }
            set { SetProperty(ref _busStop, value, () => BusStop); }
        }

        private int _autoRefreshTime;
        public int AutoRefreshTime
        {
            get { return _autoRefreshTime; }
            set { SetProperty(ref _autoRefreshTime, value, () => AutoRefreshTime); }
        }
        private bool _enableLiveTiles;
        public bool EnableLiveTiles
        {
            get { return _enableLiveTiles; }
            set { SetProperty(ref _enableLiveTiles, value, () => EnableLiveTiles); }
        }
        private string _refreshingText;
        public string RefreshingText
        {
            get { return _refreshingText; }
            set { SetProperty(ref _refreshingText, value, () => RefreshingText); }
        }
        private DateTime _lastRefreshed;
        public DateTime LastRefreshed
        {
            get { return _lastRefreshed; }
            set { SetProperty(ref _lastRefreshed, value, () => LastRefreshed); }
        }
        private ObservableCollection<BusArrivalVm> _busArrivalList;
        public ObservableCollection<BusArrivalVm> BusArrivalList
        {
            get { return _busArrivalList; }
            set { SetProperty(ref _busArrivalList, value, () => BusArrivalList); }
        }
        private ObservableCollection<BusDisruptionVm> _busDisruptionList;
        public ObservableCollection<BusDisruptionVm> BusDisruptionList
        {
            get { return _busDisruptionList; }
            set { SetProperty(ref _busDisruptionList, value, () => BusDisruptionList); }
        }

        private bool _isBusRouteSelected;
        public bool IsBusRouteSelected
        {
            get { return _isBusRouteSelected; }
            set { SetProperty(ref _isBusRouteSelected, value, () => IsBusRouteSelected); }
        }

        private string _selectedBusRoute;
        public string SelectedBusRoute
        {
            get { return _selectedBusRoute; }
            set { SetProperty(ref _selectedBusRoute, value, () => SelectedBusRoute); }
        }

        private bool _isCurrentStopOnInboundRoute;
        public bool IsCurrentStopOnInboundRoute
        {
            get { return _isCurrentStopOnInboundRoute; }
            set { SetProperty(ref _isCurrentStopOnInboundRoute, value, () => IsCurrentStopOnInboundRoute); }
        }

        private bool _isCurrentStopOnOutboundRoute;
        public bool IsCurrentStopOnOutboundRoute
        {
            get { return _isCurrentStopOnOutboundRoute; }
            set { SetProperty(ref _isCurrentStopOnOutboundRoute, value, () => IsCurrentStopOnOutboundRoute); }
        }

        private string _inboundBusRouteText;
        public string InboundBusRouteText
        {
            get { return _inboundBusRouteText; }
            set { SetProperty(ref _inboundBusRouteText, value, () => InboundBusRouteText); }
        }

        private string _outboundBusRouteText;
        public string OutboundBusRouteText
        {
            get { return _outboundBusRouteText; }
            set { SetProperty(ref _outboundBusRouteText, value, () => OutboundBusRouteText); }
        }

        public BusRoute InboundBusRoute { get; private set; }

        public BusRoute OutboundBusRoute { get; private set; }

        private bool _busStopAndArrivalTimesIsBusy;
        public bool BusStopAndArrivalTimesIsBusy
        {
            get { return _busStopAndArrivalTimesIsBusy; }
            // These four busy setters store the flag and recompute IsBusy instead of going through
            // SetProperty.
            set { _busStopAndArrivalTimesIsBusy = value; SetVmIsBusy(); }
        }

        private bool _arrivalTimesIsBusy;
        public bool ArrivalTimesIsBusy
        {
            get { return _arrivalTimesIsBusy; }
            set { _arrivalTimesIsBusy = value; SetVmIsBusy(); }
        }

        private bool _busRoutesIsBusy;
        public bool BusRoutesIsBusy
        {
            get { return _busRoutesIsBusy; }
            set { _busRoutesIsBusy = value; SetVmIsBusy(); }
        }

        private bool _busDisruptionsIsBusy;
        public bool BusDisruptionsIsBusy
        {
            get { return _busDisruptionsIsBusy; }
            set { _busDisruptionsIsBusy = value; SetVmIsBusy(); }
        }

        private DateTime _lastUpdated;

        /// <summary>
        /// IsBusy stays true while any of the stop, arrival, route or disruption loads is still
        /// marked busy.
        /// </summary>
        private void SetVmIsBusy()
        {
            IsBusy = BusStopAndArrivalTimesIsBusy || ArrivalTimesIsBusy || BusRoutesIsBusy || BusDisruptionsIsBusy;
        }
        #endregion

        #region LOAD BUS ROUTE
        /// <summary>
        /// A null errorMessage means the load succeeded; on failure it carries the service's
        /// friendly message.
        /// </summary>
        public delegate void LoadBusRouteComplete(string errorMessage = null);
        public event LoadBusRouteComplete OnLoadBusRouteComplete;

        /// <summary>
        /// Returns at once; the outcome arrives later through OnLoadBusRouteComplete.
        /// </summary>
        public void LoadBusRoute(string busRoute)
        {
            // Don't allow more than one call at a time
            if (BusRoutesIsBusy) return;

            LoadBusRouteAsync(busRoute);
        }

        /// <summary>
        /// Runs as async void, so an exception from the service call is not returned to
        /// LoadBusRoute, and the result is reported only through the event.
        /// </summary>
        private async void LoadBusRouteAsync(string busRoute)
        {
            BusRoutesIsBusy = true;

            // Loading data from service
            StatusMessage = "Loading bus route...";

            // Load data from service
            BusesDue.ServiceAgents.DataSources.Responses.BusRouteResponse busRouteResponse = await _busesDueService.SearchBusRouteAsync(busRoute);


            // Check for errors
            if (busRouteResponse.Result == CalraLor.Library.ServiceAgents.DataSources.Responses.EnumResponseResult.Failure)
            {
                // Clears the busy flag before raising the event so a handler can start another
                // route load straight away.
                BusRoutesIsBusy = false;
                StatusMessage = "";

                // check if message returned to user
                OnLoadBusRouteComplete?.Invoke(busRouteResponse.FriendlyErrorMessage);

                return;
            }

            // The selection is only recorded after a successful response, so a failed search
            // leaves the previous route in place.
            IsBusRouteSelected = true;
            SelectedBusRoute = busRoute;

            // Highlight current bus stop id on inbound route
            var inboundBusStop = busRouteResponse.InboundBusStops.FirstOrDefault(x => x.NaptanId == NaptanId);

            // Check stop is on inbound route
            IsCurrentStopOnInboundRoute = inboundBusStop != null;

            // The last stop in the list is the destination shown as "towards"; a route that does not
            // run in this direction has none.
            InboundBusRouteText = busRouteResponse.InboundBusStops.LastOrDefault()?.Name;

            // If the direction has no stops, the text is null and interpolation renders it as
            // empty: for route 25 the title becomes "Route 25 towards ".
            InboundBusRoute = new BusRoute($"Route {SelectedBusRoute} towards {InboundBusRouteText}", busRouteResponse.InboundBusStops, inboundBusStop);

            // Highlight current bus stop id on outbound route
            var outboundBusStop = busRouteResponse.OutboundBusStops.FirstOrDefault(x => x.NaptanId == NaptanId);

            // Check stop is on outbound route
            IsCurrentStopOnOutboundRoute = outboundBusStop != null;

            // Built the same way as the inbound text: the last outbound stop's name, or null when
            // the list is empty.
            OutboundBusRouteText = busRouteResponse.OutboundBusStops.LastOrDefault()?.Name;

            OutboundBusRoute = new BusRoute($"Route {SelectedBusRoute} towards {OutboundBusRouteText}", busRouteResponse.OutboundBusStops, outboundBusStop);


            BusRoutesIsBusy = false;
            StatusMessage = "";

            OnLoadBusRouteComplete?.Invoke();

        }
        #endregion

        // Load BUS STOP AND ARRIVAL TIMES
        #region LoadSettings

        public void LoadSettings(string naptanId)
        {
            // load settings
            AutoRefreshTime = _storageHelper.LoadSetting<int?>("AutoRefreshTime").Value;

            // setting timer defaults
            this._timerCountdown = AutoRefreshTime;

            EnableLiveTiles = _storageHelper.LoadSetting<bool?>("EnableLiveTiles").Value;

            _ = _storageHelper.LoadSetting<bool?>("DisableLockScreen").Value;

            // load highlights
            _highlightedBusRoutes.Clear();

            // The whole filter dictionary is reloaded from storage, replacing any copy held from
            // an earlier stop.
            _busFilters = _storageHelper.LoadSetting<Dictionary<string, List<string>>>("BusFilters");

            // load highlights list for current bus stop
            if (_busFilters.ContainsKey(naptanId.ToString()))
            {
                // The per-stop list is used directly rather than copied, so later toggles edit
                // this dictionary entry. If the stop has no entry, the list cleared above stays
                // empty and every arrival is highlighted.
                _highlightedBusRoutes = _busFilters[naptanId.ToString()];
            }

            // Load Bus Countdown
            BusArrivalDisplayType = _storageHelper.LoadSetting<string>("BusArrivalDisplayType");
        }
        #endregion
        #region LoadBusStopInfoAndArrivalTimes
        public async void PinToStart()
        {
        }

        /// <summary>
        /// Null errorMessage signals success; otherwise it holds the service's friendly error text.
        /// </summary>
        public delegate void LoadBusStopAndArrivalTimesComplete(string errorMessage = null);
        public event LoadBusStopAndArrivalTimesComplete OnLoadBusStopAndArrivalTimesComplete;

        /// <summary>
        /// Settings are loaded on the calling thread before the async work starts, so the highlight
        /// list and display type are ready before any arrivals are built.
        /// </summary>
        public void LoadBusStopAndArrivalTimes(string naptanId)
        {
            // Don't allow more than one call at a time
            if (BusStopAndArrivalTimesIsBusy) return;

            // load settings
            LoadSettings(naptanId);

            LoadBusStopAndArrivalTimesAsync(naptanId);
        }

        /// <summary>
        /// Clears the previously shown stop first so stale details are not left on screen during
        /// the call. NaptanId is set before the request, and the later route and arrival loads read
        /// it.
        /// </summary>
        private async void LoadBusStopAndArrivalTimesAsync(string naptanId)
        {
            BusStopAndArrivalTimesIsBusy = true;

            // Loading data from service
            StatusMessage = "Loading bus arrival times...";

            // Clear previous bus stop
            BusArrivalList.Clear();
            BusRouteList.Clear();
            Name = "";
            Code = 0;
            Letter = "";
            Towards = "";
            NaptanId = naptanId;

            // Load data from service
            BusesDue.ServiceAgents.DataSources.Responses.BusStopResponse busStopAndArrivalTimesResponse = await _busesDueService.GetBusStopAndArrivalTimesAsync(naptanId);


            // Check for errors
            if (busStopAndArrivalTimesResponse.Result == CalraLor.Library.ServiceAgents.DataSources.Responses.EnumResponseResult.Failure)
            {
                BusStopAndArrivalTimesIsBusy = false;
                StatusMessage = "";
                // Loaded is false after a failed stop load; BusStop keeps its previous value,
                // which is the one LoadBusArrivalTimes checks.
                Loaded = false;

                // check if message returned to user
                OnLoadBusStopAndArrivalTimesComplete?.Invoke(busStopAndArrivalTimesResponse.FriendlyErrorMessage);

                return;
            }

            // Set Bus stop
            BusStop = busStopAndArrivalTimesResponse.BusStop;

            // Set simple props
            Name = busStopAndArrivalTimesResponse.BusStop.Name;
            Code = busStopAndArrivalTimesResponse.BusStop.Code;
            Letter = busStopAndArrivalTimesResponse.BusStop.Letter;
            Towards = busStopAndArrivalTimesResponse.BusStop.Towards;
            // The route names are copied into a new collection rather than shared with the
            // response's list.
            BusRouteList = new ObservableCollection<string>(busStopAndArrivalTimesResponse.BusStop.BusRouteList);

            // Set Bus List
            SetBusArrivalList(busStopAndArrivalTimesResponse.BusArrivalList, busStopAndArrivalTimesResponse.Date);

            // Set bus disruptions
            var busDisruptions = busStopAndArrivalTimesResponse.BusDisruptionList?.OrderByDescending(x => _highlightedBusRoutes.Contains(x.Route)).ThenBy(x => x.Route);
            if (busDisruptions != null)
            {
                this.BusDisruptionList = new ObservableCollection<BusDisruptionVm>(busDisruptions.Select(x => new BusDisruptionVm
                {
                    To = x.To,
                    Route = x.Route,
                    DisruptionMessage = x.DisruptionMessage
                }));
            }

            // set last updated value
            _lastUpdated = busStopAndArrivalTimesResponse.Date;

            // Start timer
            InitTimer();

            BusStopAndArrivalTimesIsBusy = false;
            StatusMessage = "";
            Loaded = true;

            OnLoadBusStopAndArrivalTimesComplete?.Invoke();
        }

        /// <summary>
        /// The timer is created and subscribed only once, so repeated stop loads do not attach
        /// OnTimerElapsed again. A load only decides whether to start the countdown or show a fixed
        /// time.
        /// </summary>
        private void InitTimer()
        {
            // add timer
            if (_timer == null)
            {
                // Update to 'Updating in' every second

                _timer = new Timer();
                _timer.Interval = 1000; // 1 Sec
                _timer.Elapsed += OnTimerElapsed;

                // AutoReset keeps the one-second ticks going until StopTimer is called.
                _timer.AutoReset = true;
            }

            // Start timer
            if (AutoRefreshTime > 0)
            {
                SetRefreshingText();
                StartTimer();
            }
            else // Set 'last updated at' text
            {
                // When auto refresh is off (zero or less), no countdown runs and the text shows
                // the response time instead, e.g. ", last updated at 14:05".
                RefreshingText = $", last updated at {_lastUpdated.ToString("HH:mm")}";

                // set text
                OnSetRefreshingTextComplete?.Invoke(RefreshingText);
            }
        }

        /// <summary>
        /// Shows the current count and then decrements it. With AutoRefreshTime 3, ticks show
        /// "updating in 3", "updating in 2" and "updating in 1", and the third tick brings the
        /// count to 0 and raises OnRefreshCountdownComplete.
        /// </summary>
        private void OnTimerElapsed(object sender, ElapsedEventArgs e)
        {
            // Skips a tick while arrivals are loading; LoadBusArrivalTimesAsync also stops the
            // timer during that time.
            if (ArrivalTimesIsBusy) return;

            // Always update the 'Updating in ...' text every second
            SetRefreshingText();

            // Decrement counter
            _timerCountdown = _timerCountdown - 1;

            // if at end of counter then refresh
            if (_timerCountdown == 0)
            {
                // Refresh
                OnRefreshCountdownComplete();
            }
        }

        public delegate void SetRefreshingTextComplete(string txt);
        public event SetRefreshingTextComplete OnSetRefreshingTextComplete;

        public delegate void RefreshCountdownComplete();
        public event RefreshCountdownComplete OnRefreshCountdownComplete;

        /// <summary>
        /// Reports the count without storing it in RefreshingText, unlike the "updated at" paths,
        /// which set the property as well.
        /// </summary>
        private void SetRefreshingText()
        {
            // set text
            OnSetRefreshingTextComplete?.Invoke($"updating in {_timerCountdown}");
        }
        #endregion

        #region LoadArrivalTimes

        public delegate void LoadBusArrivalTimesComplete(string errorMessage = null);
        public event LoadBusArrivalTimesComplete OnLoadBusArrivalTimesComplete;

        /// <summary>
        /// Needs a stop from an earlier successful stop load, because the request uses NaptanId and
        /// rebuilds the list shown for that stop.
        /// </summary>
        public void LoadBusArrivalTimes()
        {
            if (BusStop == null) return;

            // Don't allow more than one call at a time
            if (ArrivalTimesIsBusy) return;

            LoadBusArrivalTimesAsync();
        }

        private async void LoadBusArrivalTimesAsync()
        {
            // Stop timer while loading data
            StopTimer();

            ArrivalTimesIsBusy = true;

            // Loading data from service
            StatusMessage = "Loading bus arrival times...";

            RefreshingText = "updating...";

            OnSetRefreshingTextComplete?.Invoke(RefreshingText);

            // Load data from service
            BusesDue.ServiceAgents.DataSources.Responses.BusArrivalResponse busArrivalTimesResponse = await _busesDueService.GetBusArrivalTimesAsync(NaptanId);

            // Check for errors
            if (busArrivalTimesResponse.Result == CalraLor.Library.ServiceAgents.DataSources.Responses.EnumResponseResult.Failure)
            {
                ArrivalTimesIsBusy = false;
                StatusMessage = "";

                // On failure the timer is not restarted on this path, and the text falls back to
                // the time of the last successful load.
                RefreshingText = $"last updated at {_lastUpdated.ToString("HH:mm")}";

                OnSetRefreshingTextComplete?.Invoke(RefreshingText);

                // check if message returned to user
                OnLoadBusArrivalTimesComplete?.Invoke(busArrivalTimesResponse.FriendlyErrorMessage);

                return;
            }

            // set last updated value
            _lastUpdated = busArrivalTimesResponse.Date;

            // Set Bus List
            SetBusArrivalList(busArrivalTimesResponse.BusArrivalList, busArrivalTimesResponse.Date);

            // restart timer
            _timerCountdown = AutoRefreshTime;

            SetRefreshingText();


            if (AutoRefreshTime > 0)
            {
                StartTimer();
            }

            StatusMessage = "";
            ArrivalTimesIsBusy = false;

            OnLoadBusArrivalTimesComplete?.Invoke();
        }

        private void StartTimer()
        {
            if (_timer != null)
            {
                _timer.Start();
            }
        }

        public void StopTimer()
        {
            if (_timer != null)
            {
                _timer.Stop();
            }
        }

        /// <summary>
        /// Builds view models in estimated-time order and then reconciles them with BusArrivalList.
        /// The first fill assigns a new collection; later loads remove rows that no longer match
        /// and insert new ones in order, so rows that have not changed stay in place.
        /// </summary>
        private void SetBusArrivalList(List<DataModel.BusArrival> busArrivalList, DateTime responseDate)
        {
            // Update all minute text

            var busArrivalVmList = new List<BusArrivalVm>();
            foreach (DataModel.BusArrival busArrival in busArrivalList
                .OrderBy(x => x.EstimatedTime)) // Time due
            {
                // Minutes due are measured from the response time, not from the device clock.
                TimeSpan span = busArrival.EstimatedTime.Subtract(responseDate);

                // Floor rounds down, so a 3.5-minute span gives 3, a 40-second span gives 0, and a
                // bus 20 seconds late gives -1; both 0 and -1 show as "Due".
                var mins = (int)Math.Floor(span.TotalMinutes);

                var busVm = new BusArrivalVm
                {
                    Route = busArrival.Route,
                    To = busArrival.To,
                    Highlight = !_highlightedBusRoutes.Any() || _highlightedBusRoutes.Contains(busArrival.Route),
                    MinsDue = mins,
                    TimeSpanDue = span
                };

                switch (BusArrivalDisplayType)
                {
                    case "Timetable":
                        // The clock time is the device's current time plus the span. For a
                        // 12-minute span at 09:50 it shows "10:02".
                        busVm.DueText1 = mins <= 0 ? "Due" : DateTime.Now.Add(span).ToString("HH:mm");
                        busVm.DueText2 = "";
                        break;
                    case "Countdown":
                    default:
                        busVm.DueText1 = mins <= 0 ? "Due" : $"{mins}";
                        // A value of exactly 1 gives " Min" and larger values give " Mins"; a bus
                        // shown as "Due" gets no suffix.
                        busVm.DueText2 = mins > 0 ? mins <= 1 ? " Min" : " Mins" : "";
                        break;
                }

                busArrivalVmList.Add(busVm);
            }

            // Set the list if it is empty
            if (!BusArrivalList.Any())
            {
                // If both lists are empty, the existing collection object is kept unchanged.
                if (busArrivalVmList.Any())
                {
                    BusArrivalList = new ObservableCollection<BusArrivalVm>(busArrivalVmList);
                }
                return;
            }


            // See if the two lists match
            var busRemoveList = new List<BusArrivalVm>();

            // A shown row is kept only if some new row has the same route, destination, minutes
            // and due texts. A change in minutes therefore counts as removing the old row and
            // adding a new one.
            foreach (var bus in BusArrivalList)
            {
                // Check if there are any matches
                if (busArrivalVmList.FirstOrDefault(x =>
                        x.Route == bus.Route
                        && x.To == bus.To
                        && x.MinsDue == bus.MinsDue
                        && x.DueText == bus.DueText
                        && x.DueText1 == bus.DueText1
                        && x.DueText2 == bus.DueText2
                        ) == null)
                {
                    busRemoveList.Add(bus);
                }
            }

            // Remove bus arrivals that don't match
            foreach (var bus in busRemoveList)
            {
                BusArrivalList.Remove(bus);
            }

            // A new row is added only if no equal row remains. Because matching only checks
            // whether an equal row exists, two identical new rows against one existing row add
            // nothing.
            var busAddList = new List<BusArrivalVm>();
            // Find busArrival times that should be added
            foreach (var bus in busArrivalVmList)
            {
                // Check if there are any matches
                if (BusArrivalList.FirstOrDefault(x =>
                        x.Route == bus.Route
                        && x.To == bus.To
                        && x.MinsDue == bus.MinsDue
                        && x.DueText == bus.DueText
                        && x.DueText1 == bus.DueText1
                        && x.DueText2 == bus.DueText2
                        ) == null)
                {
                    busAddList.Add(bus);
                }
            }

            // Add the missing bus arrivals
            foreach (var bus in busAddList)
            {
                Add(bus);
            }
        }

        /// <summary>
        /// Inserts before the first row whose TimeSpanDue is equal or greater, which keeps the list
        /// in ascending order and places ties ahead of existing equal rows. For example, inserting
        /// 5 minutes into rows of 2, 5 and 9 minutes puts it at index 1. If no row is equal or
        /// greater, it is appended.
        /// </summary>
        public void Add(BusArrivalVm busArrivalVm)
        {
            int index = 0;
            for (; index < this.BusArrivalList.Count; index++)
            {
                if (this.BusArrivalList[index].TimeSpanDue >= busArrivalVm.TimeSpanDue)
                {
                    break;
                }
            }
            this.BusArrivalList.Insert(index, busArrivalVm);
        }

        public string BusArrivalDisplayType { get; private set; }

        /// <summary>
        /// Saves the type and applies it to rows built by the next SetBusArrivalList call. Rows
        /// already shown keep their texts until a reload rebuilds them.
        /// </summary>
        public void SetBusArrivalDisplayType(string displayType)
        {
            _storageHelper.SaveSetting("BusArrivalDisplayType", displayType);
            BusArrivalDisplayType = displayType;
        }

        /// <summary>
        /// Adds the route to the highlights if absent, otherwise removes it. For example, with no
        /// highlights, toggling "25" highlights only route 25, and toggling "25" again empties the
        /// list so every row is highlighted again.
        /// </summary>
        public void ToggleBusArrivalFilter(BusArrivalVm selectedBus)
        {
            if (!_highlightedBusRoutes.Contains(selectedBus.Route))
            {
                _highlightedBusRoutes.Add(selectedBus.Route);
            }
            else
            {
                _highlightedBusRoutes.Remove(selectedBus.Route);
            }

            // Set Bus route item style
            foreach (var busArrivalVm in this.BusArrivalList)
            {
                // Check if there is a filter
                // IF NOT:
                //  highlight all
                // ELSE
                //  check whether contained within filter
                busArrivalVm.Highlight = !_highlightedBusRoutes.Any() || _highlightedBusRoutes.Contains(busArrivalVm.Route);
            }

            // save list for the specific bus stop
            if (_busFilters.ContainsKey(NaptanId.ToString()))
            {
                // The entry is set to the same list object, so later toggles continue to update
                // it. The whole dictionary, covering every stop, is then saved.
                _busFilters[NaptanId.ToString()] = _highlightedBusRoutes;
            }
            else
            {
                _busFilters.Add(NaptanId.ToString(), _highlightedBusRoutes);
            }

            // Save it in local storage
            _storageHelper.SaveSetting("BusFilters", _busFilters);
        }

        #endregion
    }
}
