/*
 * Map display modes as string constants, each value identical to its name, so a stored setting can
 * be compared directly with them.
 */
namespace BusesDue.Common
{
    public class MapModeSetting
    {
        public const string None = "None";
        public const string Road = "Road";
        public const string Aerial = "Aerial";
        public const string AerialWithRoads = "AerialWithRoads";
        public const string Terrain = "Terrain";
        public const string Aerial3D = "Aerial3D";
        public const string Aerial3DWithRoads = "Aerial3DWithRoads";
        public const string Custom = "Custom";
    }
}
