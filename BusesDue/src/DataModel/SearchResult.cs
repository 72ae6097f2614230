namespace BusesDue.DataModel
{
    /// <summary>
    /// One search hit. Value is what choosing it acts on: a stop id or code, a "lat,lon" text for
    /// an address, or a BusRoute.
    /// </summary>
    public class SearchResult
    {
        public SearchResult(string text, object value, double latitude, double longitude)
        {
            Text = text;
            Value = value;
            Latitude = latitude;
            Longitude = longitude;
        }

        public string Text { get; set; }
        public object Value { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }
}
