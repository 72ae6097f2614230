/*
 * Implements IBusesDueServiceDataSource with hard-coded sample responses, so the app can run
 * without the live service. Each method builds a new response object on every call and keeps no
 * state, so the methods can be called in any order. All methods except GetModesOfTransport wrap
 * their work in Task.Factory.StartNew, and some of them block inside that task with
 * Task.Delay(...).Wait() before building the response. Arguments are ignored, except for
 * SearchStop's search text, which filters its sample list. Every response except GetLineStatuses'
 * is constructed with EnumResponseResult.Success.
 */
using BusesDue.DataModel;
using BusesDue.ServiceAgents.DataSources.Responses;
using CalraLor.Library.ServiceAgents.DataSources.Responses;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace BusesDue.ServiceAgents.DataSources
{
    /// <summary>
    /// Offline data source that returns fixed sample data, with artificial delays on some calls so
    /// busy states can be seen.
    /// </summary>
    public class FakeBusesDueServiceDataSource : IBusesDueServiceDataSource
    {

        /// <summary>
        /// Reports the same identifier that code keyed on DataSourceId expects.
        /// </summary>
        public string DataSourceId => "tfl";

        #region Bus Stop And Arrivals
        /// <summary>
        /// Ignores naptanId. The five arrivals come back in insertion order: routes 23, 295, 7, 52
        /// and 452, due 0, 3, 5, 7 and 1 minutes from now. Any ordering by time therefore has to
        /// happen in the caller.
        /// </summary>
        public Task<BusArrivalResponse> GetBusArrivalTimesAsync(string naptanId)
        {
            // The lambda runs as a separate task, so the returned task completes only after both
            // the delay and the list building are done.
            return Task.Factory.StartNew(() =>
            {
                // Blocking wait inside a started task simulates network latency; the other calls
                // use 1 to 5 second delays, and the search calls have none.
                Task.Delay(1000).Wait();

                // Date is stamped with the local time of the call, the same clock the arrival
                // times below are based on.
                var response = new BusArrivalResponse(EnumResponseResult.Success)
                {
                    Date = DateTime.Now,
                    BusArrivalList = new List<BusArrival>()
                };

                // Estimated times are computed from DateTime.Now at call time, so the arrivals
                // always appear 0 to 7 minutes away and are deliberately out of order.
                response.BusArrivalList.Add(new BusArrival()
                {
                    Route = "23",
                    To = "fdsafs",
                    EstimatedTime = DateTime.Now
                });

                response.BusArrivalList.Add(new BusArrival()
                {
                    Route = "295",
                    To = "fdsafsa",
                    EstimatedTime = DateTime.Now.AddMinutes(3)
                });

                response.BusArrivalList.Add(new BusArrival()
                {
                    Route = "7",
                    To = "fdsafsa",
                    EstimatedTime = DateTime.Now.AddMinutes(5)
                });

                response.BusArrivalList.Add(new BusArrival()
                {
                    Route = "52",
                    To = "fdsafsa",
                    EstimatedTime = DateTime.Now.AddMinutes(7)
                });

                // Route 452 is added last but is due in 1 minute, which places it between route 23
                // (0 minutes) and route 295 (3 minutes) once sorted by time.
                response.BusArrivalList.Add(new BusArrival()
                {
                    Route = "452",
                    To = "fdsafsa",
                    EstimatedTime = DateTime.Now.AddMinutes(1)
                });

                return response;
            });
        }
        #endregion

        #region Bus Information
        /// <summary>
        /// Ignores naptanId and returns four disruptions, for routes 23, 295, 52 and 7, each with
        /// the same placeholder message.
        /// </summary>
        public Task<BusDisruptionResponse> GetBusDisruptions(string naptanId)
        {
            return Task.Factory.StartNew(() =>
            {
                // Uses the same one-second blocking delay as the arrivals call.
                Task.Delay(1000).Wait();

                var response = new BusDisruptionResponse(EnumResponseResult.Success)
                {
                    Date = DateTime.Now,
                    BusDisruptionList = new List<BusDisruption>()
                };

                response.BusDisruptionList.Add(new BusDisruption()
                {
                    Route="23",
                    DisruptionMessage="blah blah blah blah blah blah blah blah blah blah blah blah blah blah blah blah blah blah blah"
                });
                response.BusDisruptionList.Add(new BusDisruption()
                {
                    Route = "295",
                    DisruptionMessage = "blah blah blah blah blah blah blah blah blah blah blah blah blah blah blah blah blah blah blah"
                });
                response.BusDisruptionList.Add(new BusDisruption()
                {
                    Route = "52",
                    DisruptionMessage = "blah blah blah blah blah blah blah blah blah blah blah blah blah blah blah blah blah blah blah"
                });
                response.BusDisruptionList.Add(new BusDisruption()
                {
                    Route = "7",
                    DisruptionMessage = "blah blah blah blah blah blah blah blah blah blah blah blah blah blah blah blah blah blah blah"
                });

                return response;
            });
        }
        #endregion

        #region Bus Stop And Arrivals
        /// <summary>
        /// Has the longest fake latency, five seconds. It returns the stop details together with
        /// two of the arrivals that GetBusArrivalTimesAsync produces.
        /// </summary>
        public Task<BusStopResponse> GetBusStopAndArrivalTimes(string naptanId)
        {
            return Task.Factory.StartNew(() =>
            {
                Task.Delay(5000).Wait();

                var response = new BusStopResponse(EnumResponseResult.Success);

                // BusRouteList is not assigned here, so the Add calls below need BusStop itself to
                // create that list.
                response.BusStop = new BusStop();
                response.BusStop.Name = "Ladbroke grove Blah!";
                response.BusStop.Letter = "K";
                response.BusStop.Code = 54321;
                response.BusStop.Latitude = 51.517348;
                response.BusStop.Longitude = -0.209967;
                response.BusStop.BusRouteList.Add("23");
                response.BusStop.BusRouteList.Add("259");
                response.BusStop.BusRouteList.Add("7");

                // Date and the arrivals are filled in after the stop; the arrivals are route 23
                // due now and route 295 due in 3 minutes.
                response.Date = DateTime.Now;
                response.BusArrivalList = new List<BusArrival>();

                response.BusArrivalList.Add(new BusArrival()
                {
                    Route = "23",
                    To = "fdsafs",
                    EstimatedTime = DateTime.Now
                });

                response.BusArrivalList.Add(new BusArrival()
                {
                    Route = "295",
                    To = "fdsafsa",
                    EstimatedTime = DateTime.Now.AddMinutes(3)
                });

                return response;
            });
        }

        /// <summary>
        /// Returns the same single stop whatever code is passed.
        /// </summary>
        public Task<SearchResultResponse> SearchBusStop(string code)
        {
            // No delay is added, and the code argument is ignored. The result's 54321 matches the
            // Code of the stop that GetBusStopAndArrivalTimes returns.
            return Task.Factory.StartNew(() =>
            {
                // The nested collection initializer has no "new", so it calls Add on the
                // SearchResults list the constructor already created rather than assigning a new
                // list.
                var response = new SearchResultResponse(EnumResponseResult.Success)
                {
                    SearchResults =
                    {
                        new SearchResult("Kensal Blah!", 54321, 0, 0)
                    }
                };

                return response;
            });
        }

        #endregion

        #region Searching
        /// <summary>
        /// Returns two inbound and two outbound stops; both lists are non-empty, so the route
        /// search finds an end point for each.
        /// </summary>
        public Task<BusRouteResponse> GetBusRoute(string busRoute)
        {
            // Ignores busRoute and adds no delay.
            return Task.Factory.StartNew(() =>
            {
                var response = new BusRouteResponse(EnumResponseResult.Success)
                {
                    InboundBusStops = new List<BusStop>()
                };

                // Inbound and outbound stops share coordinates and directions in pairs; only their
                // names and codes 1 to 4 differ. If these lists reach SearchControlVm unchanged,
                // the last entries, "Balby" and "Stopyyy", become the end-point names in its two
                // route results.
                response.InboundBusStops.Add(new BusStop()
                {
                    Name = "KENSAL TEST ABCD 132321",
                    Letter = "A",
                    Code = 1,
                    Latitude = 54.2209,
                    Longitude = -4.5284,
                    Direction = 30
                });

                response.InboundBusStops.Add(new BusStop()
                {
                    Name = "Balby",
                    Letter = "B",
                    Code = 2,
                    Latitude = 54.4209,
                    Longitude = -4.7284,
                    Direction = 60
                });

                // The object initializer above creates only the inbound list, so the outbound list
                // has to be assigned here before the Add calls that follow.
                response.OutboundBusStops = new List<BusStop>();

                response.OutboundBusStops.Add(new BusStop()
                {
                    Name = "Stopxxx",
                    Letter = "A",
                    Code = 3,
                    Latitude = 54.2209,
                    Longitude = -4.5284,
                    Direction = 30
                });

                response.OutboundBusStops.Add(new BusStop()
                {
                    Name = "Stopyyy",
                    Letter = "B",
                    Code = 4,
                    Latitude = 54.4209,
                    Longitude = -4.7284,
                    Direction = 60
                });

                return response;
            });
        }

        /// <summary>
        /// Ignores all three arguments, so it returns two stops whatever numberOfStopsPerMap is,
        /// after a two-second blocking delay.
        /// </summary>
        public Task<BusStopsResponse> GetNearestBusStops(double latitude, double longitude, int numberOfStopsPerMap)
        {
            return Task.Factory.StartNew(() =>
            {
                Task.Delay(2000).Wait();

                // The second stop sets no Letter, so that stop keeps BusStop's default value for
                // it.
                var response = new BusStopsResponse(EnumResponseResult.Success)
                {
                    BusStops = new List<BusStop>()
                    {
                        new BusStop()
                        {
                            // Ticks in the names make each load distinguishable, which shows
                            // whether the list was refreshed.
                            Name = $"KENSAL {DateTime.Now.Ticks.ToString()}",
                            Letter = "A",
                            Code = 1,
                            Latitude = 51.524836,
                            Longitude = -0.214259,
                            Direction = 30
                        },
                        new BusStop()
                        {
                            Name = $"Ladbroke grove {DateTime.Now.Ticks.ToString()}",
                            Code = 2,
                            Latitude = 51.517348,
                            Longitude = -0.209967,
                            Direction = 60
                        },
                    }
                };

                return response;
            });
        }

        /// <summary>
        /// The second argument uses the "lat,lon" text format that LoadBusStopsNearAddress parses.
        /// </summary>
        public Task<SearchResultResponse> SearchAddress(string searchText)
        {
            // searchText is ignored and exactly one result is returned, with no delay.
            return Task.Factory.StartNew(() =>
            {
                // The numeric arguments equal the values encoded in the text, so the numeric
                // fields and the parsed text describe the same point. As with SearchBusStop, the
                // result is added to a list the response already holds.
                var response = new SearchResultResponse(EnumResponseResult.Success)
                {
                    SearchResults =
                    {
                        new SearchResult("Blah Blah Blah Blah Blah", $"54.4209,-004.7284", 54.4209, -4.7284)
                    }
                };

                return response;
            });
        }

        /// <summary>
        /// Filters the sample names case-insensitively by the search text; a null search text
        /// throws.
        /// </summary>
        public Task<SearchResultResponse> SearchStop(string searchText)
        {
            return Task.Factory.StartNew(() =>
            {
                // Worked example of the filter: "c" matches only "C blah"; "b" matches all nine
                // entries, because every entry contains "blah"; "a " with a trailing space matches
                // only "A blah"; an empty string matches all nine.
                var response = new SearchResultResponse(EnumResponseResult.Success)
                {
                    SearchResults = new List<SearchResult>()
                    {
                        new SearchResult("A blah", null, 0, 0),
                        new SearchResult("B blah", null, 0, 0),
                        new SearchResult("C blah", null, 0, 0),
                        new SearchResult("D blah", null, 0, 0),
                        new SearchResult("E blah", null, 0, 0),
                        new SearchResult("F blah", null, 0, 0),
                        new SearchResult("G blah", null, 0, 0),
                        new SearchResult("H blah", null, 0, 0),
                        new SearchResult("I blah", null, 0, 0),
                    }.Where(x => x.Text.ToLower().Contains(searchText.ToLower())).ToList()
                };

                return response;
            });
        }
        #endregion

        #region Journey Planner

        /// <summary>
        /// Bus and Tram appear as valid modes and also among all modes; the numeric ids are the
        /// values passed as modeOfTransport to GetJourneys.
        /// </summary>
        public ModesOfTransportResponse GetModesOfTransport()
        {
            // Runs synchronously, so the response is complete on return, with no task and no
            // delay.
            var response = new ModesOfTransportResponse(EnumResponseResult.Success);
            response.ValidModesOfTransport.Add(new ModeOfTransport(5, "Bus"));
            response.ValidModesOfTransport.Add(new ModeOfTransport(4, "Tram"));

            // The nine modes are added in a fixed order that is not sorted by id; Bus and Tram
            // reuse the same ids 5 and 4 as in the valid list.
            response.ModesOfTransport.Add(new ModeOfTransport(2, "Underground"));
            response.ModesOfTransport.Add(new ModeOfTransport(1, "DLR"));
            response.ModesOfTransport.Add(new ModeOfTransport(3, "Overground"));
            response.ModesOfTransport.Add(new ModeOfTransport(0, "Rail"));
            response.ModesOfTransport.Add(new ModeOfTransport(5, "Bus"));
            response.ModesOfTransport.Add(new ModeOfTransport(4, "Tram"));
            response.ModesOfTransport.Add(new ModeOfTransport(9, "River Bus"));
            response.ModesOfTransport.Add(new ModeOfTransport(7, "Coach"));
            response.ModesOfTransport.Add(new ModeOfTransport(8, "Cable Car"));

            return response;
        }

        /// <summary>
        /// Ignores every argument and returns one journey of two parts that share the same change
        /// point at 14:10.
        /// </summary>
        public Task<JourneysResponse> GetJourneys(Place from, Place to, IEnumerable<int> modeOfTransport, bool isDeparting, DateTimeOffset dateTimeOffset)
        {
            // No delay is added, so the task completes as soon as the journey has been built.
            return Task.Factory.StartNew(() =>
            {
                var response = new JourneysResponse(EnumResponseResult.Success);

                var journey = new Journey();
                // Duration is a fixed string and is not computed from the part times, which run
                // from 14:00 to 14:20.
                journey.Duration = "01:20";

                // The first part runs from Kensal at 14:00 to Hammersmith at 14:10.
                var jp1 = new JourneyPart()
                {
                    From = new JPPoint() { Name = "Kensal", Time = "14:00" },
                    To = new JPPoint() { Name = "Hammersmith blah blah blah blah", Time = "14:10" },
                    Description = "blah blah blah blah blah blah",
                    MOTType= 1,
                    Duration="7 mins"
                };
                journey.JourneyParts.Add(jp1);

                // The second part's From copies the first part's To name and time, so the parts
                // chain end to start.
                var jp2 = new JourneyPart()
                {
                    From = new JPPoint() { Name = "Hammersmith blah blah blah blah", Time = "14:10" },
                    To = new JPPoint() { Name = "Wimbledon", Time = "14:20" },
                    Description = "blah blah blah blah blah blah",
                    MOTType = 2,
                    Duration="1 min"
                };
                journey.JourneyParts.Add(jp2);

                response.Journeys.Add(journey);

                return response;
            });
        }
        #endregion

        #region ======================================TRANSPORT STATUS=========================

        /// <summary>
        /// Returns an empty response with default values; callers iterate LineStatuses, so its
        /// default value decides whether the view model loop succeeds.
        /// </summary>
        public Task<LineStatusesResponse> GetLineStatuses(bool weekend)
        {
            // No delay is added, so the task completes as soon as the empty response is created.
            return Task.Factory.StartNew(() =>
            {
                // Result is not set here, so it keeps whatever the parameterless constructor
                // gives. TransportStatusPageVm treats only Failure as an error; for any other
                // Result it clears its dictionary and iterates LineStatuses.
                return new LineStatusesResponse();
            });
        }
        #endregion
    }
}
