namespace BusesDue.DataModel
{
    /// <summary>
    /// One status of a line, e.g. "Minor Delays" and why.
    /// </summary>
    public class Status
    {
        public string Description { get; set; }
        public string Reason { get; set; }
    }
}
