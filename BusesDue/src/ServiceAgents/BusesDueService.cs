/*
 * Forwards every call to the data source given to the constructor and returns its task or response
 * unchanged, with no caching, checking or retry of its own. Callers await the returned tasks and
 * read the response objects themselves. Only GetModesOfTransport is synchronous. The data source
 * is fixed for the object's lifetime, and DataSourceId reports which one is in use.
 */
using BusesDue.DataModel;
using BusesDue.ServiceAgents.DataSources;
using BusesDue.ServiceAgents.DataSources.Responses;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace BusesDue.ServiceAgents
{
    public class BusesDueService
    {
        /// <summary>
        /// Protected so a subclass can reach the same data source; readonly, so it is assigned only
        /// in the constructor.
        /// </summary>
        protected readonly IBusesDueServiceDataSource _dataSource;
        /// <summary>
        /// Read through on each access rather than copied, so it matches the data source held in
        /// the field.
        /// </summary>
        public string DataSourceId => _dataSource.DataSourceId;

        /// <summary>
        /// The argument is stored without a null check, so a null source fails with a
        /// NullReferenceException on the first forwarded call rather than here.
        /// </summary>
        public BusesDueService(IBusesDueServiceDataSource dataSource)
        {
            _dataSource = dataSource;
        }

        #region ====================================BUS STOP AND ARRIVALS=====================

        public Task<BusStopResponse> GetBusStopAndArrivalTimesAsync(string naptanId)
        {
            return _dataSource.GetBusStopAndArrivalTimes(naptanId);
        }

        public Task<SearchResultResponse> SearchBusStopAsync(string code)
        {
            return _dataSource.SearchBusStop(code);
        }

        public Task<BusArrivalResponse> GetBusArrivalTimesAsync(string naptanId)
        {
            return _dataSource.GetBusArrivalTimesAsync(naptanId);
        }
        #endregion

        #region ============================BUS INFORMATION================================

        public Task<BusDisruptionResponse> GetBusDisruptionsAsync(string naptanId)
        {
            return _dataSource.GetBusDisruptions(naptanId);
        }
        #endregion

        #region =====================================SEARCHING=============================
        public Task<BusRouteResponse> SearchBusRouteAsync(string busRoute)
        {
            return _dataSource.GetBusRoute(busRoute);
        }

        public Task<BusStopsResponse> GetNearestBusStopsAsync(double latitude, double longitude, int numberOfStopsPerMap)
        {
            return _dataSource.GetNearestBusStops(latitude, longitude, numberOfStopsPerMap);
        }

        public Task<SearchResultResponse> SearchAddressAsync(string searchText)
        {
            return _dataSource.SearchAddress(searchText);
        }

        public Task<SearchResultResponse> SearchStopAsync(string searchText)
        {
            return _dataSource.SearchStop(searchText);
        }
        #endregion

        #region =================================JOURNEY PLANNER==============================
        /// <summary>
        /// Unlike the other members, this returns the response directly, so the caller waits for
        /// the data source synchronously.
        /// </summary>
        public ModesOfTransportResponse GetModesOfTransport()
        {
            return _dataSource.GetModesOfTransport();
        }

        public Task<JourneysResponse> GetJourneysAsync(Place from, Place to, IEnumerable<int> modeOfTransport, bool isDeparting, DateTimeOffset dateTimeOffset)
        {
            return _dataSource.GetJourneys(from, to, modeOfTransport, isDeparting, dateTimeOffset);
        }
        #endregion

        #region ======================================TRANSPORT STATUS=========================

        /// <summary>
        /// The flag is passed straight on. The transport status view model calls this with false
        /// for current statuses and true for weekend ones.
        /// </summary>
        public Task<LineStatusesResponse> LoadLineStatuses(bool weekend)
        {
            return _dataSource.GetLineStatuses(weekend);
        }
        #endregion

    }
}
