// Stand-in for Plugin.Geolocator's CrossGeolocator (Xam.Plugin.Geolocator): the entry point to the device's locator.
namespace Plugin.Geolocator
{
    public static class CrossGeolocator
    {
        public static bool IsSupported => true;

        public static Abstractions.IGeolocator Current { get; } = new GeolocatorImplementation();
    }
}
