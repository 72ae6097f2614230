namespace BusesDue.DataModel
{
    /// <summary>
    /// A journey end: Type is "stop", "locator" or "coord" and Id the value of that type.
    /// </summary>
    public class Place
    {
        public Place()
        {
        }

        public Place(object id, string description, string type, double lat, double lon)
        {
            Id = id?.ToString();
            Description = description;
            Type = type;
            Lat = lat;
            Lon = lon;
        }

        public string Id { get; set; }
        public string Description { get; set; }
        public string Type { get; set; }
        public double Lat { get; set; }
        public double Lon { get; set; }
    }
}
