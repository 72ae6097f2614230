// Stand-in for Plugin.Geolocator's device locator: the position is the one the host runner or a test
// sets in DevicePosition; while it is null the device's location is off and there is no fix.
using System;
using System.Threading.Tasks;
using Plugin.Geolocator.Abstractions;

namespace Plugin.Geolocator
{
    public class GeolocatorImplementation : IGeolocator
    {
        public static Position DevicePosition { get; set; }

        public double DesiredAccuracy { get; set; }

        public bool IsGeolocationAvailable => true;

        public bool IsGeolocationEnabled => DevicePosition != null;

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
            return p == null ? null : new Position(p.Latitude, p.Longitude);
        }
    }
}
