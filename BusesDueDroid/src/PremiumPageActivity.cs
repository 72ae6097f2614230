using Android.App;
using Android.Content;
using Android.OS;
using BusesDue.Droid.Dialogs;
using BusesDue.Droid.ViewModel;
using BusesDue.ViewModel;

namespace BusesDue.Droid
{
    /// <summary>
    /// The page of the advert choices: it shows the advert settings dialog (whose "remove adverts"
    /// choice is the purchase) and closes when the dialog does.
    /// </summary>
    [Activity(Label = "@string/app_name", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class PremiumPageActivity : BaseActivity
    {
        private readonly PremiumPageVm _vm = ViewModelLocator.PremiumPageVm;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            new PremiumAdvertSettingsOptions().Show(SupportFragmentManager, nameof(AdvertSettingsOptions));
        }

        private class PremiumAdvertSettingsOptions : AdvertSettingsOptions
        {
            public override void OnDismiss(IDialogInterface dialog)
            {
                Activity?.Finish();
                base.OnDismiss(dialog);
            }
        }
    }
}
