/*
 * Base for pages with a map, holding the user's location, the stop markers and map settings.
 * GetCurrentPositionAsync asks the device geolocator for a position, writes it to MyLocation as
 * invariant "lat,lon" text and saves it under the MyLastLatLon setting. Derived pages then call
 * CenterMap, which raises OnCenterMap so the view can re-centre. LoadSettings reads the stored
 * stop count and last position and fixes the desired accuracy at 100 metres.
 */
using BusesDue.DataModel;
using CalraLor.Library.Common;
using CalraLor.Library.ServiceAgents;
using CalraLor.Library.ViewModel;
using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Threading.Tasks;

namespace BusesDue.ViewModel
{
    public class MapPageVmBase : ViewModelBase
    {
        protected readonly IStorageHelper _storageHelper;

        public MapPageVmBase(IStorageHelper storageHelper, IAnalyticsService analyticsService)
            : base(analyticsService)
        {
            _storageHelper = storageHelper;

            this.BusStopVmList = new ObservableCollection<BusStopMarkerControlVm>();
        }

        private string _myLocation;
        public string MyLocation
        {
            get { return _myLocation; }
            set { SetProperty(ref _myLocation, value, () => MyLocation); }
        }

        private ObservableCollection<BusStopMarkerControlVm> _busStopVmList;
        public ObservableCollection<BusStopMarkerControlVm> BusStopVmList
        {
            get { return _busStopVmList; }
            set { SetProperty(ref _busStopVmList, value, () => BusStopVmList); }
        }

        private int _numberOfStopsOnMap;
        public int NumberOfStopsOnMap
        {
            get { return _numberOfStopsOnMap; }
            set { SetProperty(ref _numberOfStopsOnMap, value, () => NumberOfStopsOnMap); }
        }

        private uint _desiredAccuracyInMeters;
        public uint DesiredAccuracyInMeters
        {
            get { return _desiredAccuracyInMeters; }
            set { SetProperty(ref _desiredAccuracyInMeters, value, () => DesiredAccuracyInMeters); }
        }

        private string _myLastLatLon;
        public string MyLastLatLon
        {
            get { return _myLastLatLon; }
            set { SetProperty(ref _myLastLatLon, value, () => MyLastLatLon); }
        }

        /// <summary>
        /// If LoadSetting returns null for the stop count, .Value throws InvalidOperationException,
        /// so that setting must exist before this runs.
        /// </summary>
        protected void LoadSettings()
        {
            this.NumberOfStopsOnMap = _storageHelper.LoadSetting<int?>("NumberOfStopsPerMap").Value;
            DesiredAccuracyInMeters = 100;

            MyLastLatLon = _storageHelper.LoadSetting<string>("MyLastLatLon");
        }

        /// <summary>
        /// Copies the same map heading onto every stop marker in the list.
        /// </summary>
        public void MapHeading(double heading)
        {
            foreach (var b in BusStopVmList)
                b.Heading = heading;
        }

        /// <summary>
        /// Tries the last known fix first and asks for a fresh one, with a 30-second timeout, only
        /// when there is none and geolocation is available. An unsupported or disabled geolocator
        /// yields null without an exception.
        /// </summary>
        protected async Task<Position> GetCurrentPositionAsync()
        {
            Position currentPosition = null;

            try
            {
                if (CrossGeolocator.IsSupported)
                {
                    var locator = CrossGeolocator.Current;
                    locator.DesiredAccuracy = DesiredAccuracyInMeters;

                    if (locator.IsGeolocationEnabled)
                    {
                        currentPosition = await locator.GetLastKnownLocationAsync();
                        if (currentPosition == null && locator.IsGeolocationAvailable)
                            currentPosition = await locator.GetPositionAsync(timeout: TimeSpan.FromSeconds(30));
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception is reported to analytics and then handled the same way as having
                // no position.
                _analyticsService.SendException("GetCurrentPositionAsync - " + ex.Message);
            }

            if (currentPosition == null)
            {
                // MyLastLatLon is cleared here, while the stored setting is written from
                // MyLocation, which still holds any earlier fix.
                MyLastLatLon = null;
                _storageHelper.SaveSetting("MyLastLatLon", MyLocation);

                StatusMessage = "Unable to locate your current location.";
                return null;
            }

            // For example, latitude 51.5 and longitude -0.12 are stored as "51.5,-0.12", whatever
            // the device's culture.
            MyLocation = string.Format(CultureInfo.InvariantCulture, "{0},{1}", currentPosition.Latitude, currentPosition.Longitude);
            _storageHelper.SaveSetting("MyLastLatLon", MyLocation);

            return currentPosition;
        }

        public delegate void CenterMapDelegate();
        /// <summary>
        /// Raised by CenterMap with no arguments; JourneyPlannerPageVm raises it only after a
        /// position has been stored in MyLocation.
        /// </summary>
        public event CenterMapDelegate OnCenterMap;

        protected void CenterMap()
        {
            OnCenterMap?.Invoke();
        }
    }
}
