/*
 * Groups line statuses under a string key, with each key holding a list. The constructor that
 * takes a result starts with an empty dictionary, and the parameterless one leaves it null.
 */
using System.Collections.Generic;
using BusesDue.DataModel;
using CalraLor.Library.ServiceAgents.DataSources.Responses;

namespace BusesDue.ServiceAgents.DataSources.Responses
{
    public class LineStatusesResponse : ResponseBase
    {
        public LineStatusesResponse()
        {
        }

        public LineStatusesResponse(EnumResponseResult result)
        {
            Result = result;
            LineStatuses = new Dictionary<string, List<LineStatus>>();
        }

        public Dictionary<string, List<LineStatus>> LineStatuses { get; set; }
    }
}
