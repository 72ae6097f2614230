/*
 * Extension helpers that check network access, location permission and device location. They show
 * alert dialogs that point the user to settings when something is off.
 */
using Android.App;
using Android.Content;
using Android.Locations;
using AndroidX.AppCompat.App;
using AndroidX.Fragment.App;
using BusesDue.ServiceAgents;
using System;
using Xamarin.Essentials;

namespace BusesDue.Droid
{
    public static class AndroidDeviceServicesExtension
    {
        /// <summary>
        /// Shared by every activity, so only one offline dialog is tracked at a time.
        /// </summary>
        private static AndroidX.AppCompat.App.AlertDialog dialog;

        /// <summary>
        /// Returns true only with full or constrained internet access. While the offline dialog is
        /// still showing, it returns false at once without checking again, so repeated calls do not
        /// stack dialogs.
        /// </summary>
        public static bool CheckInternetIsConnected(this Activity activity) { 
            if( dialog != null && dialog.IsShowing )
            {
                return false;
            }

            if (Connectivity.NetworkAccess != Xamarin.Essentials.NetworkAccess.Internet &&
                Connectivity.NetworkAccess != Xamarin.Essentials.NetworkAccess.ConstrainedInternet)
            {
                AndroidX.AppCompat.App.AlertDialog.Builder alert = new AndroidX.AppCompat.App.AlertDialog.Builder(activity);
                alert.SetTitle("You are offline");
                alert.SetMessage("Turn off Aeroplane mode and turn on Mobile data.");

                alert.SetPositiveButton("Check settings", (senderAlert, args) => {
                    // Opens the Android settings panel for internet connectivity instead of the
                    // full settings app.
                    Intent panelIntent = new Intent("android.settings.panel.action.INTERNET_CONNECTIVITY");
                    activity.StartActivity(panelIntent);
                });

                alert.SetNegativeButton("Cancel", (senderAlert, args) => { });

                dialog = alert.Create();
                dialog.Show();
                return false;
            }
            return true;
        }

        /// <summary>
        /// async void: the caller cannot await this, and exceptions are not returned to it. The
        /// callback runs after a permission request only when the user granted it, and is not
        /// called when permission was already granted.
        /// </summary>
        public static async void CheckAppLocationPremissionGranted(this AndroidX.Fragment.App.Fragment fragment, IAlertService alertService, Action permissionGrantedCallback) {

            PermissionStatus status = await Xamarin.Essentials.Permissions.CheckStatusAsync<Permissions.LocationWhenInUse>();

            if (status != PermissionStatus.Granted)
            {
                // The toast is shown before the system permission prompt appears.
                alertService.ShowToastLong("Location access needed.");

                status = await Permissions.RequestAsync<Permissions.LocationWhenInUse>();

                if (status == PermissionStatus.Granted)
                    permissionGrantedCallback();
            }
        }

        /// <summary>
        /// Checks only the GPS provider, so a device with only network location turned on still
        /// gets the dialog. The caller decides what "Check settings" does through callToAction;
        /// Cancel just closes the dialog.
        /// </summary>
        public static void CheckDeviceLocationIsEnabled(this AndroidX.Fragment.App.Fragment fragment, System.Action callToAction) { 
            LocationManager locationManager = (LocationManager)Application.Context.GetSystemService(Android.Content.Context.LocationService);
            bool gpsProviderEnabled = locationManager.IsProviderEnabled(LocationManager.GpsProvider);

            if (!gpsProviderEnabled)
            {
                AndroidX.AppCompat.App.AlertDialog.Builder alert = new AndroidX.AppCompat.App.AlertDialog.Builder(fragment.Activity);
                alert.SetTitle("Device location unknown");
                alert.SetMessage("Turn on your device's location and allow Buses Due access in App location permissions.");

                alert.SetPositiveButton("Check settings", (senderAlert, args) => {
                    callToAction();
                });

                alert.SetNegativeButton("Cancel", (senderAlert, args) => { });

                // This dialog is not stored in the static field, so the one-at-a-time check in
                // CheckInternetIsConnected does not cover it.
                var d = alert.Create();
                d.Show();
            }
        }
    }
}
