/*
 * Combines a single stop with its arrivals, disruptions and a Date in one reply, matching the
 * single request made by TflDataSource.GetBusStopAndArrivalTimes.
 */
using System;
using System.Collections.Generic;
using BusesDue.DataModel;
using CalraLor.Library.ServiceAgents.DataSources.Responses;

namespace BusesDue.ServiceAgents.DataSources.Responses
{
    public class BusStopResponse : ResponseBase
    {
        /// <summary>
        /// Leaves BusStop and both lists null. GetAsync calls this constructor through its new()
        /// constraint when it builds a failure reply.
        /// </summary>
        public BusStopResponse()
        {
        }

        public BusStopResponse(EnumResponseResult result)
        {
            Result = result;
            BusArrivalList = new List<BusArrival>();
            BusDisruptionList = new List<BusDisruption>();
        }

        public BusStop BusStop { get; set; }
        public DateTime Date { get; set; }
        public List<BusArrival> BusArrivalList { get; set; }
        public List<BusDisruption> BusDisruptionList { get; set; }
    }
}
