/*
 * Holds the arrivals and a Date returned by the web service. GetAsync sets Result afterwards, and
 * the constructor that takes a result starts the list empty rather than null.
 */
using System;
using System.Collections.Generic;
using BusesDue.DataModel;
using CalraLor.Library.ServiceAgents.DataSources.Responses;

namespace BusesDue.ServiceAgents.DataSources.Responses
{
    public class BusArrivalResponse : ResponseBase
    {
        public BusArrivalResponse()
        {
        }

        public BusArrivalResponse(EnumResponseResult result)
        {
            Result = result;
            BusArrivalList = new List<BusArrival>();
        }

        public DateTime Date { get; set; }
        public List<BusArrival> BusArrivalList { get; set; }
    }
}
