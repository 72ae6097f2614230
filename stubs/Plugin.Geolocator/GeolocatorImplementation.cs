// Stand-in for Plugin.Geolocator's device locator: the position is the one the host runner or a test
// sets in DevicePosition; while it is null, or the app may not use the location, there is no fix.
using System;
using System.Threading.Tasks;
using Plugin.Geolocator.Abstractions;

namespace Plugin.Geolocator
{
    public class GeolocatorImplementation : IGeolocator
    {
        public static Position DevicePosition { get; set; }

        // The user's location permission for the app (the runner's "permission on|off").
        public static bool PermissionGranted { get; set; } = true;

        public double DesiredAccuracy { get; set; }

        public bool IsGeolocationAvailable => true;

        public bool IsGeolocationEnabled => DevicePosition != null && PermissionGranted;

        public Task<Position> GetLastKnownLocationAsync()
        {
            return Task.FromResult(Fix());
        }

        public Task<Position> GetPositionAsync(TimeSpan? timeout = null)
        {
            var fix = Fix();
            return fix != null ? Task.FromResult(fix) : Task.FromException<Position>(new TimeoutException("No location fix."));
        }

        private static Position Fix()
        {
            var p = DevicePosition;
            return p == null || !PermissionGranted ? null : new Position(p.Latitude, p.Longitude);
        }
    }
}
