/*
 * A planned journey: duration, fare texts and its parts, whose list starts empty rather than null.
 */
using System.Collections.Generic;

namespace BusesDue.DataModel
{
    public class Journey
    {
        public string Duration { get; set; }
        public string FareCost { get; set; }
        public string FareCostFrom { get; set; }
        public List<JourneyPart> JourneyParts { get; set; } = new List<JourneyPart>();
    }
}
