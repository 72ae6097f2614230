namespace BusesDue.DataModel
{
    /// <summary>
    /// A leg's end point; Time is the "HH:mm" text shown.
    /// </summary>
    public class JPPoint
    {
        public string Name { get; set; }
        public string PlatformName { get; set; }
        public string Time { get; set; }
        public string PointId { get; set; }
    }
}
