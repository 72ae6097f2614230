/*
 * A transport mode given by a numeric id and a name, both set on construction.
 */
namespace BusesDue.DataModel
{
    public class ModeOfTransport
    {
        public ModeOfTransport(int id, string name)
        {
            Id = id;
            Name = name;
        }

        public int Id { get; set; }
        public string Name { get; set; }
    }
}
