using System.Collections.Generic;

namespace BusesDue.DataModel
{
    /// <summary>
    /// One direction of a route: its stops in order and, when known, the stop the user came from.
    /// </summary>
    public class BusRoute
    {
        public BusRoute(string description, List<BusStop> busStops, BusStop currentBusStop)
        {
            Description = description;
            BusStops = busStops;
            CurrentBusStop = currentBusStop;
        }

        public string Description { get; set; }
        public List<BusStop> BusStops { get; set; }
        public BusStop CurrentBusStop { get; set; }
    }
}
