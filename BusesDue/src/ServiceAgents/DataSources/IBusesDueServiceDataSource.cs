/*
 * Contract for a source of stop, arrival, disruption, route, line status, search and journey data.
 * Every method returns its response object through a Task, except GetModesOfTransport. Each
 * implementation exposes an identifying DataSourceId.
 */
using BusesDue.ServiceAgents.DataSources.Responses;
using System.Threading.Tasks;

namespace BusesDue.ServiceAgents.DataSources
{
    public interface IBusesDueServiceDataSource
    {
        string DataSourceId { get; }

        Task<SearchResultResponse> SearchBusStop(string code);
        Task<BusStopResponse> GetBusStopAndArrivalTimes(string naptanId);
        Task<BusArrivalResponse> GetBusArrivalTimesAsync(string naptanId);
        Task<BusDisruptionResponse> GetBusDisruptions(string naptanId);
        Task<BusRouteResponse> GetBusRoute(string busRoute);
        Task<BusStopsResponse> GetNearestBusStops(double latitude, double longitude, int numberOfStopsPerMap);
        Task<SearchResultResponse> SearchAddress(string searchText);
        Task<SearchResultResponse> SearchStop(string searchText);
        /// <summary>
        /// The only method that returns its response directly instead of through a Task.
        /// </summary>
        ModesOfTransportResponse GetModesOfTransport();
        Task<JourneysResponse> GetJourneys(DataModel.Place from, DataModel.Place to, System.Collections.Generic.IEnumerable<int> modeOfTransport, bool isDeparting, System.DateTimeOffset dateTimeOffset);
        Task<LineStatusesResponse> GetLineStatuses(bool weekend);
    }
}
