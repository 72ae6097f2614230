/*
 * Holds the disruptions and a Date for a stop. GetAsync sets Result once the reply arrives.
 */
using System;
using System.Collections.Generic;
using BusesDue.DataModel;
using CalraLor.Library.ServiceAgents.DataSources.Responses;

namespace BusesDue.ServiceAgents.DataSources.Responses
{
    public class BusDisruptionResponse : ResponseBase
    {
        public BusDisruptionResponse()
        {
        }

        /// <summary>
        /// Used when the outcome is already known, so the list starts empty instead of null.
        /// </summary>
        public BusDisruptionResponse(EnumResponseResult result)
        {
            Result = result;
            BusDisruptionList = new List<BusDisruption>();
        }

        public DateTime Date { get; set; }
        public List<BusDisruption> BusDisruptionList { get; set; }
    }
}
