/*
 * Location accuracy choices as string constants; referencing the obsolete Normal or Off gives a
 * build warning.
 */
namespace BusesDue.Common
{
    public class LocationDataAccuracySetting
    {
        public const string High = "High";
        public const string Default = "Default";

        [System.Obsolete("WP8")]
        public const string Normal = "Normal";
        [System.Obsolete("WP8")]
        public const string Off = "Off";
    }
}
