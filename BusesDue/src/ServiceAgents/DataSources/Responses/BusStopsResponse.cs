/*
 * Lists stops, such as the nearest ones from GetNearestBusStops. Unlike the other responses that
 * have a parameterless constructor, both constructors here create the list, so GetAsync's failure
 * replies still carry an empty list.
 */
using System.Collections.Generic;
using BusesDue.DataModel;
using CalraLor.Library.ServiceAgents.DataSources.Responses;

namespace BusesDue.ServiceAgents.DataSources.Responses
{
    public class BusStopsResponse : ResponseBase
    {
        public BusStopsResponse()
        {
            BusStops = new List<BusStop>();
        }

        public BusStopsResponse(EnumResponseResult result)
        {
            Result = result;
            BusStops = new List<BusStop>();
        }

        public List<BusStop> BusStops { get; set; }
    }
}
