/*
 * Dialog announcing new features, with a button that opens the app's store listing. The listing is
 * first opened through the market scheme. If no installed app handles that scheme, the same
 * listing opens as a web page on the Play Store site. The OK button just closes the dialog.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.Fragment.App;
using BusesDue.Droid.ViewModel;
using CalraLor.Library.Common;
using System;
using AlertDialog = AndroidX.AppCompat.App.AlertDialog;
using DialogFragment = AndroidX.Fragment.App.DialogFragment;

namespace BusesDue.Droid.Dialogs
{
    public class NewFeatures : DialogFragment, IDialogInterfaceOnClickListener
    {
        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            base.OnCreateDialog(savedInstanceState);

            var inflatedView = Activity.LayoutInflater.Inflate(Resource.Layout.new_features, null);

            var rateButton = inflatedView.FindViewById<Button>(Resource.Id.new_features_rate);
            rateButton.Click += _rateButton_Click;

            var builder = new AlertDialog.Builder(Activity)
                .SetTitle("New Features")
                .SetPositiveButton("OK", this);
            builder.SetView(inflatedView);

            return builder.Create();
        }

        private void _rateButton_Click(object sender, EventArgs e)
        {
            try
            {
                // The running app's package name identifies its own listing.
                Intent viewIntent = new Intent(Intent.ActionView, global::Android.Net.Uri.Parse("market://details?id=" + Activity.PackageName));
                // NewTask starts the store in its own task rather than in this app's task.
                viewIntent.AddFlags(ActivityFlags.NewTask);
                StartActivity(viewIntent);
            }
            catch (ActivityNotFoundException)
            {
                Intent viewIntent = new Intent(Intent.ActionView, global::Android.Net.Uri.Parse("http://play.google.com/store/apps/details?id=" + Activity.PackageName));
                viewIntent.AddFlags(ActivityFlags.NewTask);
                StartActivity(viewIntent);
            }
        }

        public void OnClick(IDialogInterface dialog, int which)
        {
        }
    }
}
