/*
 * One expected bus at a stop: its route, destination and estimated arrival time.
 */
using System;

namespace BusesDue.DataModel
{
    public class BusArrival
    {
        public string Route { get; set; }
        public string To { get; set; }
        public DateTime EstimatedTime { get; set; }
    }
}
