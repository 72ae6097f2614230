using BusesDue.DataModel;
using CalraLor.Library.Common;
using CalraLor.Library.ServiceAgents;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace BusesDue.ViewModel
{
    /// <summary>
    /// Enapsulates the view model for a specific Bus Route
    /// </summary>
    public class BusRoutePageVm : MapPageVmBase
    {
        #region Public Static Properties

        /// <summary>
        /// Gets or sets the selected bus route.
        /// </summary>
        public static BusRoute SelectedBusRoute { get; set; }

        #endregion Public Static Properties

        #region Private Properties

        /// <summary>
        /// Backing field for CurrentBusStop
        /// </summary>
        private BusStopMarkerControlVm _currentBusStop;

        #endregion Private Properties

        #region Public Properties

        /// <summary>
        /// Gets or sets the current bus stop.
        /// </summary>
        public BusStopMarkerControlVm CurrentBusStop
        {
            get
            {
                return _currentBusStop;
            }

            set
            {
                SetProperty(ref _currentBusStop, value, () => CurrentBusStop);
            }
        }
        #endregion Public Properties

        #region Public Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="BusRoutePageVm"/> class.
        /// </summary>
        /// <param name="storageHelper">Store for persisting app settings.</param>
        /// <param name="analyticsService">Service for analytics.</param>
        public BusRoutePageVm(IStorageHelper storageHelper, IAnalyticsService analyticsService) : base(storageHelper, analyticsService)
        {
            // Starts empty so the list is never null before LoadBusStops runs.
            BusStopVmList = new ObservableCollection<BusStopMarkerControlVm>();
        }

        #endregion Public Constructor

        #region Public Methods

        /// <summary>
        /// Loads the bus stop data for a specific bus route.
        /// </summary>
        /// <param name="busRoute">The specific bus route for which to load the bus stop data.</param>
        public void LoadBusStops(BusRoute busRoute)
        {
            if (busRoute == null) { return; }

            LoadSettings();

            int index = 0;
            // Index records each stop's position in the route's order, since SetCurrentStop later
            // moves the current stop to the end of the list.
            List<BusStopMarkerControlVm> busStopVmList = (from x in busRoute.BusStops
                                                          select new BusStopMarkerControlVm(x, false) { Index = index++ }).ToList();

            // Cleared before the list is replaced so the old stop is not left current when the new
            // route has no current stop.
            CurrentBusStop = null;

            // Assigns a new collection instead of clearing the old one, so bindings see a single
            // change.
            BusStopVmList = new ObservableCollection<BusStopMarkerControlVm>(busStopVmList);

            // A route with no current stop leaves CurrentBusStop null and the map is not centred.
            if (busRoute.CurrentBusStop != null)
            {
                SetCurrentStop(busRoute.CurrentBusStop.NaptanId);
            }
            // Runs whether or not a current stop was found.
            StatusMessage = busRoute.Description;
        }

        /// <summary>
        /// Sets the current stop to the item identified by the specified naptanId.
        /// </summary>
        /// <param name="naptanId">Identifies the bus stop to become current stop.</param>
        public void SetCurrentStop(string naptanId)
        {
            foreach (var busStop in BusStopVmList)
            {
                // If two stops share a NaptanId, the last match becomes current.
                if (busStop.NaptanId == naptanId)
                {
                    CurrentBusStop = busStop;
                }
                else
                {
                    // Only the matching stop keeps its stick; every other stop has it turned off.
                    busStop.ShowStick = false;
                }
            }

            // If no stop has matched, there is no current stop to move, mark or centre on.
            if (CurrentBusStop == null) { return; }

            // Move the current bus stop to the end of the list so it is over the other stops.
            BusStopVmList.Remove(CurrentBusStop);
            // Remove and Add rely on Equals, which compares NaptanId. If no stop matched,
            // CurrentBusStop is whatever was current before, and is moved or added all the same.
            BusStopVmList.Add(CurrentBusStop);

            CurrentBusStop.ShowStick = true;

            // Called last so centring uses the stop just made current.
            CenterMap();
        }

        #endregion Public Methods
    }
}
