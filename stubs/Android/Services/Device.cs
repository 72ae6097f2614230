// Stand-in for the phone's device state: Xamarin.Essentials Connectivity/Permissions and Android.Locations.LocationManager, switched by the host runner.
using System.Threading.Tasks;

namespace Android.StandIn
{
    /// <summary>Device switches the host runner (or a test) sets: network, location permission, GPS provider.</summary>
    public static class DeviceState
    {
        public static volatile bool NetworkOn = true;
        public static volatile bool LocationPermissionGranted = true;
        public static volatile bool GpsOn = true;
    }
}

namespace Xamarin.Essentials
{
    using Android.StandIn;

    public enum NetworkAccess { None, ConstrainedInternet, Internet }

    public enum PermissionStatus { Denied, Granted }

    public static class Connectivity
    {
        public static NetworkAccess NetworkAccess => DeviceState.NetworkOn ? NetworkAccess.Internet : NetworkAccess.None;
    }

    public static class Permissions
    {
        public abstract class BasePermission
        {
            public abstract Task<PermissionStatus> CheckStatusAsync();
            public abstract Task<PermissionStatus> RequestAsync();
        }

        // As the app's own permission check: declared in the manifest and allowed by the user (the runner's "permission on|off"),
        // which is also the user's answer to a request.
        public class LocationWhenInUse : BasePermission
        {
            public override Task<PermissionStatus> CheckStatusAsync() => Task.FromResult(
                AndroidX.Core.Content.ContextCompat.CheckSelfPermission(Android.App.Application.Context, Android.Manifest.Permission.AccessFineLocation) == Android.Content.PM.Permission.Granted ? PermissionStatus.Granted : PermissionStatus.Denied);
            public override Task<PermissionStatus> RequestAsync() => CheckStatusAsync();
        }

        public static Task<PermissionStatus> CheckStatusAsync<TPermission>() where TPermission : BasePermission, new() => new TPermission().CheckStatusAsync();

        public static Task<PermissionStatus> RequestAsync<TPermission>() where TPermission : BasePermission, new() => new TPermission().RequestAsync();
    }
}

namespace Android.Locations
{
    using Android.StandIn;

    public class LocationManager : Java.Lang.Object
    {
        public const string GpsProvider = "gps";

        public bool IsProviderEnabled(string provider) => provider == GpsProvider && DeviceState.GpsOn;
    }
}
