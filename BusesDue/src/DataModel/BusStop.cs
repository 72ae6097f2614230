using System.Collections.Generic;

namespace BusesDue.DataModel
{
    /// <summary>
    /// A bus stop as the server sends it and as favourites are stored.
    /// </summary>
    public class BusStop
    {
        public string NaptanId { get; set; }
        public int Code { get; set; }
        public string Name { get; set; }
        public string CustomName { get; set; }
        public string Letter { get; set; }
        public string Towards { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public double? Direction { get; set; }
        public List<string> BusRouteList { get; set; } = new List<string>();
    }
}
