/*
 * Shows an alert dialog where the user picks personalised ads, non-personalised ads or ad removal,
 * and stores the choice. OnCreateDialog inflates the layout and keeps its radio buttons in fields.
 * OnResume then checks the button matching the stored "AdSettings" value. The positive button
 * calls OnClick, which saves an ad choice at once or, for removal, starts an in-app purchase whose
 * result arrives in Callback. The licence, storage and analytics services are read from
 * ViewModelLocator's static members when the fragment is created.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using BusesDue.Droid.Common;
using BusesDue.Droid.ViewModel;
using CalraLor.Library.Common;
using AlertDialog = AndroidX.AppCompat.App.AlertDialog;

namespace BusesDue.Droid.Dialogs
{
    public class AdvertSettingsOptions : DialogFragment, IDialogInterfaceOnClickListener
    {
        readonly BusesDue.ServiceAgents.ILicenseService _licenseService = ViewModelLocator._licenseService;
        readonly IStorageHelper _storageService = ViewModelLocator._storageService;
        readonly CalraLor.Library.ServiceAgents.IAnalyticsService _analyticsService = ViewModelLocator._analyticsService;

        RadioButton _seeRelevantRadioButton;
        RadioButton _seeNonRelevantRadioButton;
        RadioButton _removeAdsRadioButton;
        TextView _infoText1;

        public override Android.App.Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            base.OnCreateDialog(savedInstanceState);

            // A null root is passed because the dialog, not an existing view group, becomes the
            // layout's container.
            var contentView = Activity.LayoutInflater.Inflate(Resource.Layout.dialog_advert_settings, null);

            _seeRelevantRadioButton = contentView.FindViewById<RadioButton>(Resource.Id.radioButtonPersonalisedAds);
            _seeNonRelevantRadioButton = contentView.FindViewById<RadioButton>(Resource.Id.radioButtonNonPersonalisedAds);
            _removeAdsRadioButton = contentView.FindViewById<RadioButton>(Resource.Id.radioButtonNoAds);
            _infoText1 = contentView.FindViewById<TextView>(Resource.Id.info_text_1);

            // Lets the user tap links in the info text; without it they show but do nothing.
            _infoText1.MovementMethod = Android.Text.Method.LinkMovementMethod.Instance;

            var builder = new AlertDialog.Builder(Activity)
                    .SetTitle("Advert settings")
                    .SetPositiveButton("Accept and Continue", this);

            builder.SetView(contentView);

            return builder.Create();
        }

        public override void OnResume()
        {
            base.OnResume();

            // If the value is null or unrecognised, no case matches and no button is checked, so
            // OnClick saves nothing and logs "AdSettingsSet" as false.
            var adSettings = _storageService.LoadSetting<string>("AdSettings");

            switch (adSettings)
            {
                case "NoAds":
                    _removeAdsRadioButton.Checked = true;
                    break;
                case "NonPersonalisedAds":
                    _seeNonRelevantRadioButton.Checked = true;
                    break;
                case "PersonalisedAds":
                    _seeRelevantRadioButton.Checked = true;
                    break;
            }

            // Runs on every resume, with the stored value (possibly null) as the event label.
            _analyticsService.SendEvent(nameof(AdvertSettingsOptions), "OnCreateDialog", adSettings, 0L);
        }

        public void OnClick(IDialogInterface dialog, int which)
        {
            // Branches are tested in this order, so the first checked button decides which setting
            // is saved.
            if (_seeRelevantRadioButton.Checked)
            {
                _storageService.SaveSetting("AdSettings", "PersonalisedAds");
                _storageService.SaveSetting("AdSettingsSet", true);
                _analyticsService.SendEvent(nameof(AdvertSettingsOptions), "PersonalisedAds", true.ToString(), 0L);
                _analyticsService.SendEvent(nameof(AdvertSettingsOptions), "AdSettingsSet", true.ToString(), 0L);
            }
            else if (_seeNonRelevantRadioButton.Checked)
            {
                _storageService.SaveSetting("AdSettings", "NonPersonalisedAds");
                _storageService.SaveSetting("AdSettingsSet", true);
                _analyticsService.SendEvent(nameof(AdvertSettingsOptions), "NonPersonalisedAds", true.ToString(), 0L);
                _analyticsService.SendEvent(nameof(AdvertSettingsOptions), "AdSettingsSet", true.ToString(), 0L);
            }
            else if (_removeAdsRadioButton.Checked)
            {
                // The product id is "noads"; the setting is written only after Callback reports
                // success.
                _licenseService.PurchaseInAppPurchase("NoAds".ToLower(), Callback);
            }

            // Logged as false only when no setting was saved above.
            if (!_seeRelevantRadioButton.Checked && !_seeNonRelevantRadioButton.Checked)
                _analyticsService.SendEvent(nameof(AdvertSettingsOptions), "AdSettingsSet", false.ToString(), 0L);
        }

        /// <summary>
        /// Gets the purchase result: success stores "NoAds" and marks settings as set, while
        /// failure shows the error in a toast and keeps the stored settings.
        /// </summary>
        private void Callback(bool success, string error)
        {
            if (success)
            {
                _storageService.SaveSetting("AdSettings", "NoAds");
                _storageService.SaveSetting("AdSettingsSet", true);
            }
            else
            {
                ToastHelper.ShowTop(error, ToastLength.Long);
            }

            _analyticsService.SendEvent(nameof(AdvertSettingsOptions), "NoAds", success.ToString(), 0L);
            _analyticsService.SendEvent(nameof(AdvertSettingsOptions), "AdSettingsSet", true.ToString(), 0L);
        }
    }
}
