/*
 * Runs the User Messaging Platform consent flow and loads and shows AdMob interstitial ads for an
 * activity, with small Java listener adapters that turn platform callbacks into C# delegates. The
 * consent methods fill the static consentInformation, which ConsentCanRequestAds reads.
 * RequestNewInterstitial checks the stored "AdSettings" value and consent, then starts an
 * asynchronous load whose callback stores the ad in _interstitialAd. ShowInterstitialAd later uses
 * that field once and clears it, or opens PremiumPageActivity when nothing is loaded. All state is
 * static, so every activity in the process shares it.
 */
using Android.App;
using Android.Content;
using Android.Gms.Ads;
using Android.Gms.Ads.Initialization;
using Android.Gms.Ads.Interstitial;
using Android.OS;
using Android.Runtime;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.Fragment.App;
using AndroidX.Preference;
using BusesDue.Common;
using BusesDue.Droid.ViewModel;
using CalraLor.Library.Common;
using CalraLor.Library.ServiceAgents;
using System;
using Xamarin.Google.UserMesssagingPlatform;

namespace BusesDue.Droid
{
    public static class AdActivityExtension
    {
        /// <summary>
        /// Filled only by MyInterstitialAdLoadCallback when a load succeeds, and set back to null
        /// once shown, so each loaded ad is shown at most once; null means no ad is ready.
        /// </summary>
        private static InterstitialAd _interstitialAd;
        private static bool _showAdOnPageBack = false;

        /// <summary>
        /// Both services are read from ViewModelLocator once, when this class is first used, and
        /// kept for the life of the process; the nested callback classes use these same fields.
        /// </summary>
        private static readonly IStorageHelper _storageService = ViewModelLocator._storageService;
        private static readonly IAnalyticsService _analyticsService = ViewModelLocator._analyticsService;

        /// <summary>
        /// Both are set together by InitConsentForm. consentInformation stays null until one of the
        /// consent methods has run, and ConsentCanRequestAds treats that null as permission to
        /// request ads.
        /// </summary>
        private static ConsentRequestParameters param;
        private static IConsentInformation consentInformation;

        /// <summary>
        /// One shared instance of each is passed to every initialisation and load call, so repeated
        /// requests reuse the same Java peers.
        /// </summary>
        private static OnInitializationCompleteListener initializationCompleteListener = new OnInitializationCompleteListener();
        private static MyInterstitialAdLoadCallback loadCallback = new MyInterstitialAdLoadCallback();

        /// <summary>
        /// Rebuilds the request parameters and fetches the consent information again on every call;
        /// it must run before RequestConsentInfoUpdate, because both static fields are read there.
        /// </summary>
        private static void InitConsentForm(FragmentActivity activity)
        {
            // set parameters for request
            param = new ConsentRequestParameters.Builder()
                .SetTagForUnderAgeOfConsent(false)
                .Build();

            // get instance of ConsentInformation
            consentInformation = UserMessagingPlatform.GetConsentInformation(activity);
        }

        /// <summary>
        /// Returns true before any consent method has run in this process, because a null
        /// consentInformation is not treated as a refusal; after that it gives the platform's
        /// CanRequestAds answer.
        /// </summary>
        public static bool ConsentCanRequestAds(this FragmentActivity activity)
        {
            return consentInformation == null || consentInformation.CanRequestAds();
        }

        /// <summary>
        /// Asks the platform for the current consent status and, when a form is available, lets the
        /// platform decide whether to show it. Results arrive in the listeners below, not as a
        /// return value, so this returns before the user has answered.
        /// </summary>
        public static void LoadAndShowConsentFormIfRequired(this FragmentActivity activity)
        {
            InitConsentForm(activity);

            consentInformation.RequestConsentInfoUpdate(
                    activity, param, new GoogleUMPConsentUpdateSuccessListener(() =>
                    {

                        // False means the update succeeded but there is no form to show; that case
                        // is only logged.
                        if (consentInformation.IsConsentFormAvailable)
                        {

                            UserMessagingPlatform.LoadAndShowConsentFormIfRequired(
                                activity, new GoogleUMPConsentFormDismissedListener((FormError error) =>
                                {

                                    // A non-null error means the form failed to load or show; the
                                    // stored consent string is not checked in that case.
                                    if (error != null)
                                    {
                                        _analyticsService.SendEvent("LoadAndShowConsentFormIfRequired", "GoogleUMPConsentFormDismissedListener", error?.Message);
                                        return;
                                    }

                                    ISharedPreferences preferences = PreferenceManager.GetDefaultSharedPreferences(activity);
                                    // The IAB TCF purpose consents string holds one '0' or '1' per
                                    // purpose, so index 0 is purpose 1. When the key is absent,
                                    // the empty default skips the check below.
                                    string purposeConsents = preferences.GetString("IABTCF_PurposeConsents", "");

                                    if (!string.IsNullOrEmpty(purposeConsents))
                                    {
                                        // For example, "0111" gives false here and sends the user
                                        // to PremiumPageActivity unless ads were bought off; a
                                        // string starting with '1' leaves the user where they are.
                                        bool hasFirstConsent = purposeConsents[0].Equals('1');
                                        if (!hasFirstConsent)
                                        {
                                            // This is the same "NoAds" comparison the ad methods
                                            // use, so users who have already removed ads are not
                                            // sent to the premium page.
                                            bool adsRemoved = "NoAds" == _storageService.LoadSetting<string>("AdSettings");
                                            if (!adsRemoved)
                                            {
                                                Intent intent = new Intent(activity, typeof(PremiumPageActivity));
                                                activity.StartActivity(intent);
                                            }
                                        }
                                    }

                                    // Logged whether or not the premium page was opened, including
                                    // when the string is empty.
                                    _analyticsService.SendEvent("LoadAndShowConsentFormIfRequired", "purposeConsents", purposeConsents);
                                })
                            );
                        }
                        else 
                        {
                            _analyticsService.SendEvent("LoadAndShowConsentFormIfRequired", "succeeded but no consent form was available.", "");
                        }
                    }),
                    new GoogleUMPConsentUpdateFailureListener((FormError e) => 
                    {
                        _analyticsService.SendEvent("LoadAndShowConsentFormIfRequired", "GoogleUMPConsentUpdateFailureListener", e?.Message);
                    })
                );
        }

        /// <summary>
        /// Goes through the same update steps as LoadAndShowConsentFormIfRequired, but loads a form
        /// and then opens the privacy options form so the user can change earlier choices. The
        /// dismissal handling that follows matches the one above.
        /// </summary>
        public static void ShowConsentForm(this FragmentActivity activity)
        {
            InitConsentForm(activity);

            consentInformation.RequestConsentInfoUpdate(
                    activity, param, new GoogleUMPConsentUpdateSuccessListener(() =>
                    {

                        if (consentInformation.IsConsentFormAvailable)
                        {
                            // Once loading succeeds, the privacy options form is opened for the
                            // same activity.
                            UserMessagingPlatform.LoadConsentForm(activity, new GoogleUMPFormLoadSuccessListener((IConsentForm form) =>
                            {
                                UserMessagingPlatform.ShowPrivacyOptionsForm(
                                    activity, new GoogleUMPConsentFormDismissedListener((FormError error) =>
                                    {

                                        if (error != null)
                                        {
                                            _analyticsService.SendEvent("ShowConsentForm", "GoogleUMPConsentFormDismissedListener", error?.Message);
                                            return;
                                        }

                                        ISharedPreferences preferences = PreferenceManager.GetDefaultSharedPreferences(activity);
                                        string purposeConsents = preferences.GetString("IABTCF_PurposeConsents", "");

                                        if (!string.IsNullOrEmpty(purposeConsents))
                                        {
                                            // Same check as in LoadAndShowConsentFormIfRequired: a
                                            // first character other than '1' opens
                                            // PremiumPageActivity unless AdSettings is "NoAds".
                                            bool hasFirstConsent = purposeConsents[0].Equals('1');
                                            if (!hasFirstConsent)
                                            {
                                                bool adsRemoved = "NoAds" == _storageService.LoadSetting<string>("AdSettings");
                                                if (!adsRemoved)
                                                {
                                                    Intent intent = new Intent(activity, typeof(PremiumPageActivity));
                                                    activity.StartActivity(intent);
                                                }
                                            }
                                        }

                                        _analyticsService.SendEvent("ShowConsentForm", "purposeConsents", purposeConsents);
                                    })
                                );
                            }), new GoogleUMPFormLoadFailureListener((FormError error) =>
                            {
                                _analyticsService.SendEvent("ShowConsentForm", "GoogleUMPFormLoadFailureListener", error?.Message);
                            }));
                        }
                        else
                        {
                            _analyticsService.SendEvent("ShowConsentForm", "succeeded but no consent form was available.", "");
                        }
                    }),
                    new GoogleUMPConsentUpdateFailureListener((FormError e) =>
                    {
                        _analyticsService.SendEvent("ShowConsentForm", "GoogleUMPConsentUpdateFailureListener", e?.Message);
                    })
                );
        }

        /// <summary>
        /// Starts an asynchronous load and returns at once; the result only reaches _interstitialAd
        /// through loadCallback. Nothing is requested when ads were removed by purchase, or when
        /// consent information exists and does not allow ad requests.
        /// </summary>
        public static void RequestNewInterstitial(this AppCompatActivity activity)
        {
            var noAds = "NoAds" == _storageService.LoadSetting<string>("AdSettings");
            if (noAds)
            {
                return;
            }

            bool consentCanRequestAds = activity.ConsentCanRequestAds();
            if (!consentCanRequestAds)
            {
                return;
            }

            // Called on every request, before the configuration and load, with a listener that
            // only logs completion.
            MobileAds.Initialize(activity, initializationCompleteListener);

            RequestConfiguration.Builder requestConfiguration = new RequestConfiguration.Builder();
            // An empty builder, so the global request configuration is reset to its defaults each
            // time.
            MobileAds.RequestConfiguration = requestConfiguration.Build();

            AdRequest.Builder requestBuilder = new AdRequest.Builder();
            // Every keyword from AdKeywords.Keywords is added to the request.
            foreach (var item in AdKeywords.Keywords)
            {
                requestBuilder.AddKeyword(item);
            }
            var adRequest = requestBuilder.Build();

            // The ad unit id comes from string resources. Any ad loaded earlier stays in
            // _interstitialAd until a successful load replaces it.
            InterstitialAd.Load(activity, activity.GetString(Resource.String.admob_interstitial_id), adRequest, loadCallback);
        }

        /// <summary>
        /// Calls pageBackCallback on every path. When an ad is loaded it is shown and dropped;
        /// otherwise PremiumPageActivity is started. The callback runs as soon as these calls
        /// return, not when the ad or page is closed.
        /// </summary>
        public static void ShowInterstitialAd(this AppCompatActivity activity, Action pageBackCallback)
        {
            var noAds = "NoAds" == _storageService.LoadSetting<string>("AdSettings");
            if (noAds)
            {
                pageBackCallback();
                return;
            }

            //show the ad if one has been loaded, otherwise show the premium page
            if (_interstitialAd != null)
            {
                _interstitialAd.Show(activity);
                _analyticsService.SendEvent("AdMobInterstitial", "Show");
                // Cleared after Show so the same ad object is not shown twice; showing another ad
                // needs another RequestNewInterstitial.
                _interstitialAd = null;
            }
            else
            {
                Intent intent = new Intent(activity, typeof(PremiumPageActivity));
                activity.StartActivity(intent);
            }
            pageBackCallback();
        }

        /// <summary>
        /// Listener for ad lifecycle events. Each override logs the event under "AdMobInterstitial"
        /// and then calls the base implementation.
        /// </summary>
        [Obsolete("was kept to port logging methods, delete if logging is still working")]
        public class AdListener : Android.Gms.Ads.AdListener
        {
            private readonly AppCompatActivity _activity;
            private readonly IAnalyticsService _analyticsService = ViewModelLocator._analyticsService;

            public AdListener(AppCompatActivity activity)
            {
                _activity = activity;
            }

            public override void OnAdLoaded()
            {
                _analyticsService.SendEvent("AdMobInterstitial", "OnAdLoaded");
                base.OnAdLoaded();
            }

            public override void OnAdOpened()
            {
                // Shown at the bottom of the screen for the long toast duration when the ad opens.
                var toast = Toast.MakeText(_activity, "This advert helps keep Buses Due free", ToastLength.Long);
                toast.SetGravity(Android.Views.GravityFlags.Bottom, 0, 0);
                toast.Show();
                _analyticsService.SendEvent("AdMobInterstitial", "OnAdOpened");
                base.OnAdOpened();
            }

            public override void OnAdClicked()
            {
                _analyticsService.SendEvent("AdMobInterstitial", "OnAdClicked");
                base.OnAdClicked();
            }

            public override void OnAdImpression()
            {
                _analyticsService.SendEvent("AdMobInterstitial", "OnAdImpression");
                base.OnAdImpression();
            }

            public override void OnAdClosed()
            {
                _analyticsService.SendEvent("AdMobInterstitial", "OnAdClosed");
                // Closing the ad also finishes the activity passed to the constructor.
                _activity.Finish();
                base.OnAdClosed();
            }

            public override void OnAdFailedToLoad(LoadAdError error)
            {
                _analyticsService.SendEvent("AdMobInterstitial", "OnAdFailedToLoad", error.Code.ToString());
                base.OnAdFailedToLoad(error);
            }
        }

        /// <summary>
        /// Passed to MobileAds.Initialize; it only logs completion and ignores the status.
        /// </summary>
        public class OnInitializationCompleteListener : Java.Lang.Object, IOnInitializationCompleteListener
        {
            public void OnInitializationComplete(IInitializationStatus status)
            {
                _analyticsService.SendEvent("AdMobInterstitial", "OnInitializationComplete");
            }
        }

        /// <summary>
        /// Receives load results. On success it stores the ad in the outer static _interstitialAd
        /// for ShowInterstitialAd; on failure it only logs, so any earlier ad stays in place.
        /// </summary>
        public class MyInterstitialAdLoadCallback : InterstitialCallback
        {
            public override void OnAdLoaded(InterstitialAd interstitialAd)
            {
                _analyticsService.SendEvent("AdMobInterstitial", "OnAdLoaded");
                _interstitialAd = interstitialAd;
                base.OnAdLoaded(interstitialAd);
            }

            public override void OnAdFailedToLoad(LoadAdError error)
            {
                _analyticsService.SendEvent("AdMobInterstitial", "OnAdFailedToLoad", error?.Message);
                base.OnAdFailedToLoad(error);
            }
        }

        /// <summary>
        /// Bridges the Java onAdLoaded(InterstitialAd) callback to a C# virtual method with a typed
        /// InterstitialAd parameter. The Register attribute names the Java method and its signature
        /// and points the runtime at GetOnAdLoadedHandler, which builds the native delegate once
        /// and caches it in cb_onAdLoaded.
        /// </summary>
        public abstract class InterstitialCallback : InterstitialAdLoadCallback
        {
            private static Delegate cb_onAdLoaded;

            [Register("onAdLoaded", "(Lcom/google/android/gms/ads/interstitial/InterstitialAd;)V", "GetOnAdLoadedHandler")]
            public virtual void OnAdLoaded(InterstitialAd interstitialAd)
            {
            }

            private static Delegate GetOnAdLoadedHandler()
            {
                if (cb_onAdLoaded == null)
                {
                    cb_onAdLoaded = JNINativeWrapper.CreateDelegate(new Action<IntPtr, IntPtr, IntPtr>(n_onAdLoaded));
                }
                return cb_onAdLoaded;
            }

            /// <summary>
            /// Called from Java: wraps the JNI handles for the callback object and the ad as
            /// managed objects without taking ownership of the references, then passes the ad to
            /// the overridable OnAdLoaded.
            /// </summary>
            private static void n_onAdLoaded(IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
            {
                InterstitialCallback callback = Java.Lang.Object.GetObject<InterstitialCallback>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
                InterstitialAd interstitialAd = Java.Lang.Object.GetObject<InterstitialAd>(native_p0, JniHandleOwnership.DoNotTransfer);
                callback.OnAdLoaded(interstitialAd);
            }
        }

        /// <summary>
        /// Each listener class below wraps a C# delegate in a Java.Lang.Object so it can be passed
        /// where the platform expects a Java listener interface; each callback just calls the
        /// stored delegate with its argument.
        /// </summary>
        public class GoogleUMPConsentFormDismissedListener : Java.Lang.Object, IConsentFormOnConsentFormDismissedListener
        {
            System.Action<FormError> _action;

            public GoogleUMPConsentFormDismissedListener(System.Action<FormError> failureAction) {
                _action = failureAction;
            }

            public void OnConsentFormDismissed(FormError error)
            {
                _action(error);
            }
        }

        public class GoogleUMPConsentUpdateFailureListener : Java.Lang.Object, IConsentInformationOnConsentInfoUpdateFailureListener
        {
            System.Action<FormError> _action;

            public GoogleUMPConsentUpdateFailureListener(System.Action<FormError> failureAction) {
                _action = failureAction;
            }

            public void OnConsentInfoUpdateFailure(FormError error)
            {
                _action(error);
            }
        }

        public class GoogleUMPConsentUpdateSuccessListener : Java.Lang.Object, IConsentInformationOnConsentInfoUpdateSuccessListener
        {
            System.Action _action;

            public GoogleUMPConsentUpdateSuccessListener(System.Action successAction) { 
                _action = successAction;
            }

            public void OnConsentInfoUpdateSuccess()
            {
                _action();
            }
        }

        public class GoogleUMPFormLoadSuccessListener : Java.Lang.Object, UserMessagingPlatform.IOnConsentFormLoadSuccessListener
        {
            Action<IConsentForm> _action;

            public GoogleUMPFormLoadSuccessListener(Action<IConsentForm> successAction) {
                _action = successAction;
            }

            public void OnConsentFormLoadSuccess(IConsentForm form)
            {
                _action(form);
            }
        }

        public class GoogleUMPFormLoadFailureListener : Java.Lang.Object, UserMessagingPlatform.IOnConsentFormLoadFailureListener
        {
            Action<FormError> _action;

            public GoogleUMPFormLoadFailureListener(System.Action<FormError> failureAction) {
                _action = failureAction;
            }

            public void OnConsentFormLoadFailure(FormError error)
            {
                _action(error);
            }
        }

    }
}
