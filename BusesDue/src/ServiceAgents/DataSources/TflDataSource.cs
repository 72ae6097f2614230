/*
 * Maps each query onto a GET request to the web API under BaseUrl. Each method builds the path and
 * query string and hands them to the inherited GetAsync, which sends the request and turns errors
 * into failure replies. Most methods return GetAsync's task without awaiting it. Only the two
 * search methods escape their text with Uri.EscapeDataString. GetModesOfTransport answers
 * synchronously from a fixed list and makes no request.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using BusesDue.DataModel;
using BusesDue.ServiceAgents.DataSources.Responses;
using CalraLor.Library.ServiceAgents;

namespace BusesDue.ServiceAgents.DataSources
{
    public class TflDataSource : WebDataSourceBase, IBusesDueServiceDataSource
    {
        public TflDataSource(IAnalyticsService analyticsService) : base(analyticsService)
        {
        }

        /// <summary>
        /// A constant identifier exposed through the data-source interface.
        /// </summary>
        public string DataSourceId => "Tfl";

        public Task<BusArrivalResponse> GetBusArrivalTimesAsync(string naptanId)
        {
            return GetAsync<BusArrivalResponse>($"{BaseUrl}/api/tfl/GetBusArrivalTimes?naptanId={naptanId}");
        }

        public Task<BusDisruptionResponse> GetBusDisruptions(string naptanId)
        {
            return GetAsync<BusDisruptionResponse>($"{BaseUrl}/api/tfl/GetBusDisruptions?naptanId={naptanId}");
        }

        public Task<BusRouteResponse> GetBusRoute(string busRoute)
        {
            return GetAsync<BusRouteResponse>($"{BaseUrl}/api/tfl/GetBusRoute?busRoute={busRoute}");
        }

        public Task<SearchResultResponse> SearchBusStop(string fiveDigitCode)
        {
            return GetAsync<SearchResultResponse>($"{BaseUrl}/api/tfl/SearchBusStop?fiveDigitCode={fiveDigitCode}");
        }

        public Task<BusStopResponse> GetBusStopAndArrivalTimes(string naptanId)
        {
            return GetAsync<BusStopResponse>($"{BaseUrl}/api/tfl/GetBusStopAndArrivalTimes?naptanId={naptanId}");
        }

        /// <summary>
        /// The query string is built before GetAsync runs. A null place or a null mode sequence
        /// therefore throws here, outside GetAsync's error handling, and the caller gets an
        /// exception instead of a failure reply.
        /// </summary>
        public Task<JourneysResponse> GetJourneys(Place @from, Place to, IEnumerable<int> modeOfTransport, bool isDeparting, DateTimeOffset dateTimeOffset)
        {
            // The modeOfTransport key is repeated once per mode: modes 5 and 4 give
            // modeOfTransport=5&modeOfTransport=4, and an empty sequence leaves one empty
            // modeOfTransport=. isDeparting is sent as True or False. Date and time use yyyyMMdd
            // and the 24-hour HHmm form, taken from the offset's own clock values without
            // conversion, so 14:05 becomes time=1405.
            string queryString = $"?fromType={@from.Type}&fromId={@from.Id}&toType={to.Type}&toId={to.Id}&modeOfTransport={string.Join("&modeOfTransport=", modeOfTransport)}&isDeparting={isDeparting}&date={dateTimeOffset:yyyyMMdd}&time={dateTimeOffset:HHmm}";

            return GetAsync<JourneysResponse>($"{BaseUrl}/api/tfl/GetJourneys{queryString}");
        }

        /// <summary>
        /// Makes no network call and always returns Success. The collection initializers add to the
        /// lists the constructor created. The Bus and Tram entries of ValidModesOfTransport
        /// reappear with the same ids in ModesOfTransport. A fresh response and fresh lists are
        /// built on every call, so a caller that edits them affects no other caller.
        /// </summary>
        public ModesOfTransportResponse GetModesOfTransport()
        {
            return new ModesOfTransportResponse(CalraLor.Library.ServiceAgents.DataSources.Responses.EnumResponseResult.Success)
            {
                ValidModesOfTransport =
                {
                    new ModeOfTransport(5, "Bus"),
                    new ModeOfTransport(4, "Tram")
                },
                ModesOfTransport =
                {
                    new ModeOfTransport(2, "Underground"),
                    new ModeOfTransport(1, "DLR"),
                    new ModeOfTransport(3, "Overground"),
                    new ModeOfTransport(0, "Rail"),
                    new ModeOfTransport(5, "Bus"),
                    new ModeOfTransport(4, "Tram"),
                    new ModeOfTransport(9, "River Bus"),
                    new ModeOfTransport(7, "Coach"),
                    new ModeOfTransport(8, "Cable Car")
                }
            };
        }

        /// <summary>
        /// numberOfStopsPerMap is passed through unchanged. With a provider given to string.Create,
        /// the invariant culture formats every hole in the string, BaseUrl included.
        /// </summary>
        public Task<BusStopsResponse> GetNearestBusStops(double latitude, double longitude, int numberOfStopsPerMap)
        {
            // Coordinates are formatted with the invariant culture, so a culture using a decimal
            // comma still sends "51.5" and not "51,5".
            return GetAsync<BusStopsResponse>(string.Create(CultureInfo.InvariantCulture, $"{BaseUrl}/api/tfl/GetNearestBusStops?latitude={latitude}&longitude={longitude}&numberOfStopsPerMap={numberOfStopsPerMap}"));
        }

        /// <summary>
        /// A null search text becomes an empty string. Escaping turns spaces and symbols into
        /// percent codes, so "a &amp; b" is sent as a%20%26%20b and cannot split the query into
        /// extra parameters.
        /// </summary>
        public Task<SearchResultResponse> SearchAddress(string searchText)
        {
            return GetAsync<SearchResultResponse>($"{BaseUrl}/api/tfl/SearchAddress?searchText={Uri.EscapeDataString(searchText ?? string.Empty)}");
        }

        public Task<SearchResultResponse> SearchStop(string searchText)
        {
            // Same null handling and escaping as SearchAddress, sent to the stop search endpoint.
            return GetAsync<SearchResultResponse>($"{BaseUrl}/api/tfl/SearchStop?searchText={Uri.EscapeDataString(searchText ?? string.Empty)}");
        }

        public Task<LineStatusesResponse> GetLineStatuses(bool weekend)
        {
            // The bool is interpolated with its own ToString, so the request ends in weekend=True
            // or weekend=False.
            return GetAsync<LineStatusesResponse>($"{BaseUrl}/api/tfl/GetLineStatuses?weekend={weekend}");
        }
    }
}
