/*
 * Debug dialog for choosing the advert setting. On creation it builds the view and shows the
 * stored consent string from the default shared preferences in its header. On resume it checks the
 * radio button that matches the saved setting. The Save button then either stores personalised
 * adverts or opens the premium page where adverts can be removed.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.Fragment.App;
using AndroidX.Preference;
using BusesDue.Droid.ViewModel;
using CalraLor.Library.Common;
using AlertDialog = AndroidX.AppCompat.App.AlertDialog;
using DialogFragment = AndroidX.Fragment.App.DialogFragment;
using SettingKeys = BusesDue.Common.StorageSettingKeys;
using AdSettingEnums = BusesDue.Common.AdSettingsSetting;

namespace BusesDue.Droid.Dialogs
{
    public class DebugDialog : DialogFragment, IDialogInterfaceOnClickListener
    {
        readonly IStorageHelper _storageService = ViewModelLocator._storageService;
        private RadioButton _seeRelevantRadioButton;
        private RadioButton _removeAdsRadioButton;

        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            base.OnCreateDialog(savedInstanceState);

            var inflatedView = Activity.LayoutInflater.Inflate(Resource.Layout.debug_dialog, null);

            _seeRelevantRadioButton = inflatedView.FindViewById<RadioButton>(Resource.Id.see_relevant_ads);
            _removeAdsRadioButton = inflatedView.FindViewById<RadioButton>(Resource.Id.remove_ads);
            
            var preferences = PreferenceManager.GetDefaultSharedPreferences(Activity);
            // An empty string is used when nothing is stored under this key, so the header then
            // reads "Advert settings ()".
            var purposeConsents = preferences.GetString("IABTCF_PurposeConsents", "");

            var textStr = inflatedView.FindViewById<TextView>(Resource.Id.txtStr);
            textStr.Text = "Advert settings (" + purposeConsents + ")";

            var builder = new AlertDialog.Builder(Activity)
                .SetTitle("Debug settings")
                .SetPositiveButton("Save", this);
            builder.SetView(inflatedView);

            return builder.Create();
        }

        public override void OnResume()
        {
            base.OnResume();

            // Runs in OnResume, after the dialog's views exist. A stored value other than the two
            // handled here leaves both buttons unchecked.
            switch (_storageService.LoadSetting<string>(SettingKeys.AdSettings))
            {
                case AdSettingEnums.NoAds:
                    _removeAdsRadioButton.Checked = true;
                    break;
                case AdSettingEnums.PersonalisedAds:
                    _seeRelevantRadioButton.Checked = true;
                    break;
            }
        }

        /// <summary>
        /// Called for the Save button, the only button this listener is given. Choosing no adverts
        /// saves nothing here; it only opens the premium page. With neither button checked, nothing
        /// happens.
        /// </summary>
        public void OnClick(IDialogInterface dialog, int which)
        {
            if(_seeRelevantRadioButton.Checked)
            {
                _storageService.SaveSetting(SettingKeys.AdSettings, AdSettingEnums.PersonalisedAds);
                _storageService.SaveSetting(SettingKeys.AdSettingsSet, true);
            }
            else if (_removeAdsRadioButton.Checked)
            {
                var intent = new Intent(Activity, typeof(PremiumPageActivity));
                Activity.StartActivity(intent);
            }
        }
    }
}
