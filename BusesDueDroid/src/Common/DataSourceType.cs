namespace BusesDue.Droid.Common
{
    /// <summary>
    /// Ids of the data sources; each equals the DataSourceId of its data source.
    /// </summary>
    public static class DataSourceType
    {
        public const string Tfl = "Tfl";
    }
}
