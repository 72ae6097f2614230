namespace BusesDue.DataModel
{
    /// <summary>
    /// One leg of a journey; MOTType is its kind, MOT_Type the mode id, MOTName the line and MOTDestination where it goes.
    /// </summary>
    public class JourneyPart
    {
        public JPPoint From { get; set; }
        public JPPoint To { get; set; }
        public string Duration { get; set; }
        public string Description { get; set; }
        public int? MOTType { get; set; }
        public string MOTName { get; set; }
        public string MOTDestination { get; set; }
        public int? MOT_Type { get; set; }
    }
}
