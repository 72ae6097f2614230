/*
 * Holds every transport mode plus a separate valid subset. With no parameterless constructor, it
 * cannot meet GetAsync's new() constraint.
 */
using System.Collections.Generic;
using BusesDue.DataModel;
using CalraLor.Library.ServiceAgents.DataSources.Responses;

namespace BusesDue.ServiceAgents.DataSources.Responses
{
    public class ModesOfTransportResponse : ResponseBase
    {
        /// <summary>
        /// Both lists must exist here because GetModesOfTransport fills them with collection
        /// initializers, which call Add on them.
        /// </summary>
        public ModesOfTransportResponse(EnumResponseResult result)
        {
            Result = result;
            ValidModesOfTransport = new List<ModeOfTransport>();
            ModesOfTransport = new List<ModeOfTransport>();
        }

        public List<ModeOfTransport> ValidModesOfTransport { get; set; }
        public List<ModeOfTransport> ModesOfTransport { get; set; }
    }
}
