/*
 * Theme choices kept as string constants whose values match their names.
 */
namespace BusesDue.Common
{
    public class AppThemeSelectedSetting
    {
        public const string Automatic = "Automatic";
        public const string Light = "Light";
        public const string Dark = "Dark";
    }
}
