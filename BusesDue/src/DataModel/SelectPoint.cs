/*
 * A selectable point, given by a display name and a string id.
 */
namespace BusesDue.DataModel
{
    public class SelectPoint
    {
        public string Name { get; set; }
        public string Id { get; set; }
    }
}
