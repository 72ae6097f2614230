/*
 * A disruption notice for a route and destination, with its message text.
 */
namespace BusesDue.DataModel
{
    public class BusDisruption
    {
        public string Route { get; set; }
        public string To { get; set; }
        public string DisruptionMessage { get; set; }
    }
}
