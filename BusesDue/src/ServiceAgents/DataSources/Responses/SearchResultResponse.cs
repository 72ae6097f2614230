/*
 * Shared result type for the stop-code, address and stop searches in TflDataSource. Failure
 * replies that GetAsync builds through the parameterless constructor carry a null SearchResults.
 */
using System.Collections.Generic;
using BusesDue.DataModel;
using CalraLor.Library.ServiceAgents.DataSources.Responses;

namespace BusesDue.ServiceAgents.DataSources.Responses
{
    public class SearchResultResponse : ResponseBase
    {
        public SearchResultResponse()
        {
        }

        public SearchResultResponse(EnumResponseResult result)
        {
            Result = result;
            SearchResults = new List<SearchResult>();
        }

        public List<SearchResult> SearchResults { get; set; }
    }
}
