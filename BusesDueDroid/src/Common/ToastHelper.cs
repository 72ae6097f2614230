/*
 * Extension method that shows a string as a toast near the top of the current activity. It posts
 * to the UI thread, so callers on any thread can use it. The toast is placed twice the
 * toast_offset dimension below the top edge.
 */
using Android.App;
using Android.Views;
using Android.Widget;
using Plugin.CurrentActivity;

namespace BusesDue.Droid.Common
{
    static class ToastHelper
    {
        public static void ShowTop(this string statusMessage, ToastLength toastLength)
        {
            var activity = CrossCurrentActivity.Current.Activity;
            activity.RunOnUiThread(() =>
            {
                var toast = Toast.MakeText(activity, statusMessage, toastLength);

                var offset = Application.Context.Resources.GetDimensionPixelSize(Resource.Dimension.toast_offset);

                toast.SetGravity(GravityFlags.Top, 0, offset * 2);

                toast.Show();
            });
        }
    }
}
