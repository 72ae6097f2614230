using System.Collections.Generic;
using System.Collections.ObjectModel;
using BusesDue.DataModel;

namespace BusesDue.Common
{
    /// <summary>
    /// Keys of the stored settings, and the defaults of those the code reads with .Value,
    /// iterates or switches on.
    /// </summary>
    public static class StorageSettingKeys
    {
        public const string AdSettings = "AdSettings";
        public const string AdSettingsSet = "AdSettingsSet";

        // Built on each read, so the default lists and dictionaries are never shared.
        public static ReadOnlyDictionary<string, object> DefaultValues => new ReadOnlyDictionary<string, object>(new Dictionary<string, object>
        {
            { "NumberOfStopsPerMap", 20 },
            { "AutoRefreshTime", 30 },
            { "EnableLiveTiles", false },
            { "DisableLockScreen", false },
            { "BusFilters", new Dictionary<string, List<string>>() },
            { "Favourites", new List<BusStop>() },
            { "BusArrivalDisplayType", "Countdown" },
            { "AppThemeSelected", AppThemeSelectedSetting.Automatic }
        });
    }
}
