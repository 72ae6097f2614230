/*
 * Describes one route as its name plus the stops in each direction, as returned through GetAsync.
 */
using System.Collections.Generic;
using BusesDue.DataModel;
using CalraLor.Library.ServiceAgents.DataSources.Responses;

namespace BusesDue.ServiceAgents.DataSources.Responses
{
    public class BusRouteResponse : ResponseBase
    {
        public BusRouteResponse()
        {
        }

        /// <summary>
        /// Both direction lists start empty, so they can be enumerated without a null check.
        /// </summary>
        public BusRouteResponse(EnumResponseResult result)
        {
            Result = result;
            InboundBusStops = new List<BusStop>();
            OutboundBusStops = new List<BusStop>();
        }

        public string BusRoute { get; set; }
        public List<BusStop> InboundBusStops { get; set; }
        public List<BusStop> OutboundBusStops { get; set; }
    }
}
