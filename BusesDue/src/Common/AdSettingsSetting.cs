/*
 * String constants for the ad setting; each value equals its name, and NonPersonalisedAds is
 * marked obsolete.
 */
namespace BusesDue.Common
{
    public class AdSettingsSetting
    {
        public const string PersonalisedAds = "PersonalisedAds";

        [System.Obsolete("Managed through UMP")]
        public const string NonPersonalisedAds = "NonPersonalisedAds";

        public const string NoAds = "NoAds";
    }
}
