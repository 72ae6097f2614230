/*
 * Carries the journeys planned by TflDataSource.GetJourneys. The parameterless constructor leaves
 * Journeys null, and that is what GetAsync's failure replies carry.
 */
using System.Collections.Generic;
using BusesDue.DataModel;
using CalraLor.Library.ServiceAgents.DataSources.Responses;

namespace BusesDue.ServiceAgents.DataSources.Responses
{
    public class JourneysResponse : ResponseBase
    {
        public JourneysResponse()
        {
        }

        public JourneysResponse(EnumResponseResult result)
        {
            Result = result;
            Journeys = new List<Journey>();
        }

        public List<Journey> Journeys { get; set; }
    }
}
