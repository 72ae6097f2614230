using System.Collections.ObjectModel;

namespace CalraLor.Library.Common
{
    /// <summary>
    /// Key/value settings store of the app.
    /// </summary>
    public interface IStorageHelper
    {
        T LoadSetting<T>(string key);
        bool SaveSetting(string key, object value);
        bool DeleteSetting(string key);
        void SetDefaultValues(ReadOnlyDictionary<string, object> defaultValues);
    }
}
