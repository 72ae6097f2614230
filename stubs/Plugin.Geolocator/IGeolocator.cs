// Stand-in for Plugin.Geolocator.Abstractions.IGeolocator: the members the app calls.
using System;
using System.Threading.Tasks;

namespace Plugin.Geolocator.Abstractions
{
    public interface IGeolocator
    {
        double DesiredAccuracy { get; set; }
        bool IsGeolocationAvailable { get; }
        bool IsGeolocationEnabled { get; }
        Task<Position> GetLastKnownLocationAsync();
        /// <summary>
        /// The library's GetPositionAsync also takes an optional cancellation token and a heading
        /// flag. This stub takes only the timeout.
        /// </summary>
        Task<Position> GetPositionAsync(TimeSpan? timeout = null);
    }
}
