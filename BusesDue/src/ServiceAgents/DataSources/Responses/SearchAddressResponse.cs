/*
 * Holds address results in a list that the constructor creates. It has no parameterless
 * constructor, so it cannot meet GetAsync's new() constraint.
 */
using System.Collections.Generic;
using BusesDue.DataModel;
using CalraLor.Library.ServiceAgents.DataSources.Responses;

namespace BusesDue.ServiceAgents.DataSources.Responses
{
    public class SearchAddressResponse : ResponseBase
    {
        public SearchAddressResponse(EnumResponseResult result)
        {
            Result = result;
            Addresses = new List<Address>();
        }

        public List<Address> Addresses { get; set; }
    }
}
