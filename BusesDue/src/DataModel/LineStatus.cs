using System.Collections.Generic;

namespace BusesDue.DataModel
{
    /// <summary>
    /// A line (Id such as "central", Name such as "Central") and its current statuses.
    /// </summary>
    public class LineStatus
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public List<Status> Statuses { get; set; }
    }
}
