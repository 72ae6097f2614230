/*
 * Starts current-activity tracking when the application starts. Two seconds later, on a background
 * task, it refreshes the stored "AdSettings" value from the in-app purchase state.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Runtime;
using BusesDue.Droid.ViewModel;
using Plugin.CurrentActivity;

[Application(Debuggable = false)]
public class MainApplication : Application
{
    /// <summary>
    /// Constructor taking a JNI handle, which the Xamarin runtime uses when Android creates the
    /// application object.
    /// </summary>
    public MainApplication(IntPtr handle, JniHandleOwnership transer)
      : base(handle, transer)
    {
    }

    public override void OnCreate()
    {
        base.OnCreate();
        CrossCurrentActivity.Current.Init(this);

        // verify IAP state
        Task.Run(async () =>
        {
            // Runs on a pool thread. The Task.Run result is not awaited, so OnCreate returns
            // without waiting for the delay or the purchase check.
            await Task.Delay(2000);
            await VerifyIAP();
        }).ConfigureAwait(false);
    }

    private async Task VerifyIAP()
    {
        bool noAdsPurchased = await ViewModelLocator._licenseService.IsInAppPurchaseActive(("NoAds").ToLower());

        // Saving "NoAds" sets the value the ad code compares against; deleting the setting makes
        // that comparison fail, so ads are requested and shown again.
        if (noAdsPurchased)
            ViewModelLocator._storageService.SaveSetting("AdSettings", "NoAds");
        else
            ViewModelLocator._storageService.DeleteSetting("AdSettings");
    }
}
