// Replacement of the maker's web API (the server TflDataSource calls): serves every /api/tfl/<Route> with
// the core's own response classes as JSON, computed from data.json by TflData.
using BusesDue.ServiceAgents.DataSources.Responses;
using CalraLor.Library.ServiceAgents.DataSources.Responses;

namespace BusesDueApi
{
    public class Program
    {
        public static void Main(string[] args)
        {
            Build(args).Run();
        }

        /// <summary>
        /// Builds the app without starting it; pass "--urls http://127.0.0.1:0" for a free port (read app.Urls after start).
        /// </summary>
        public static WebApplication Build(string[] args)
        {
            var builder = WebApplication.CreateBuilder(args);
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            builder.Services.ConfigureHttpJsonOptions(o => o.SerializerOptions.PropertyNamingPolicy = null);
            var app = builder.Build();
            var tfl = TflData.Load(Path.Combine(AppContext.BaseDirectory, "data.json"));

            // WebDataSourceBase sends a tick value as "ts" and "BusesDue" + that value as "an".
            app.Use(async (context, next) =>
            {
                string ts = context.Request.Headers["ts"], an = context.Request.Headers["an"];
                if (string.IsNullOrEmpty(ts) || an != "BusesDue" + ts)
                {
                    context.Response.StatusCode = 401;
                    await context.Response.WriteAsJsonAsync(new { Message = "Authorization has been denied for this request." });
                    return;
                }
                await next();
            });

            var api = app.MapGroup("/api/tfl");
            var ok = EnumResponseResult.Success;

            api.MapGet("GetBusArrivalTimes", (string naptanId) => tfl.Stop(naptanId) is { } s
                ? Results.Json(new BusArrivalResponse(ok) { Date = DateTime.Now, BusArrivalList = tfl.Arrivals(s, DateTime.Now) })
                : NoStop(naptanId));

            api.MapGet("GetBusDisruptions", (string naptanId) => tfl.Stop(naptanId) is { } s
                ? Results.Json(new BusDisruptionResponse(ok) { Date = DateTime.Now, BusDisruptionList = tfl.Disruptions(s) })
                : NoStop(naptanId));

            api.MapGet("GetBusStopAndArrivalTimes", (string naptanId) =>
            {
                var s = tfl.Stop(naptanId);
                if (s == null) return NoStop(naptanId);
                var now = DateTime.Now;
                return Results.Json(new BusStopResponse(ok) { BusStop = tfl.ToBusStop(s), Date = now, BusArrivalList = tfl.Arrivals(s, now), BusDisruptionList = tfl.Disruptions(s) });
            });

            api.MapGet("GetBusRoute", (string busRoute) =>
            {
                var r = tfl.Routes.FirstOrDefault(x => string.Equals(x.Name, busRoute?.Trim(), StringComparison.OrdinalIgnoreCase));
                if (r == null) return Invalid($"Bus route {busRoute} could not be found.");
                return Results.Json(new BusRouteResponse(ok) { BusRoute = r.Name, InboundBusStops = tfl.ToBusStops(r.In), OutboundBusStops = tfl.ToBusStops(r.Out) });
            });

            api.MapGet("SearchBusStop", (string fiveDigitCode) =>
            {
                var found = tfl.Stops.Where(x => x.Code.ToString() == fiveDigitCode?.Trim()).ToList();
                if (!found.Any()) return Invalid($"No bus stop has the code {fiveDigitCode}.");
                var response = new SearchResultResponse(ok);
                response.SearchResults.AddRange(found.Select(x => tfl.Result(x, x.Code)));
                return Results.Json(response);
            });

            api.MapGet("SearchStop", (string searchText) =>
            {
                var response = new SearchResultResponse(ok);
                response.SearchResults.AddRange(tfl.Stops.Where(x => TflData.Has(x.Name, searchText)).Select(x => tfl.Result(x, x.Id)));
                return Results.Json(response);
            });

            api.MapGet("SearchAddress", (string searchText) =>
            {
                var response = new SearchResultResponse(ok);
                response.SearchResults.AddRange(tfl.FindAddresses(searchText).Select(TflData.Result));
                return Results.Json(response);
            });

            api.MapGet("GetNearestBusStops", (double latitude, double longitude, int numberOfStopsPerMap) =>
                Results.Json(new BusStopsResponse(ok) { BusStops = tfl.Stops.OrderBy(x => TflData.Km(x.Lat, x.Lon, latitude, longitude)).Take(numberOfStopsPerMap).Select(tfl.ToBusStop).ToList() }));

            api.MapGet("GetJourneys", (string fromType, string fromId, string toType, string toId, string[] modeOfTransport, bool isDeparting, string date, string time) =>
            {
                var from = tfl.Locate(fromType, fromId);
                var to = tfl.Locate(toType, toId);
                if (from == null || to == null) return Invalid($"The place {(from == null ? fromId : toId)} could not be found.");
                if (!DateTime.TryParseExact(date + time, "yyyyMMddHHmm", null, System.Globalization.DateTimeStyles.None, out var when))
                    return Invalid("The date and time are not valid.");
                var response = new JourneysResponse(ok);
                // Only buses are planned here, so a request without mode 5 (bus) has no journeys.
                if (modeOfTransport.Contains("5")) response.Journeys.AddRange(tfl.Journeys(from, to, isDeparting, when));
                return Results.Json(response);
            });

            api.MapGet("GetLineStatuses", (bool weekend) => Results.Json(new LineStatusesResponse(ok) { LineStatuses = tfl.LineStatuses(weekend) }));

            return app;
        }

        private static IResult NoStop(string naptanId)
        {
            return Invalid($"Bus stop {naptanId} could not be found.");
        }

        /// <summary>
        /// The error body of a rejected request: WebDataSourceBase shows ModelState's FriendlyErrorMessage.
        /// </summary>
        private static IResult Invalid(string message)
        {
            return Results.Json(new { Message = "The request is invalid.", ModelState = new Dictionary<string, string[]> { ["FriendlyErrorMessage"] = new[] { message } } }, statusCode: 400);
        }
    }
}
