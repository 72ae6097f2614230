// Stand-in for Google's User Messaging Platform (Xamarin.Google.UserMesssagingPlatform): the info update succeeds, a form is available, and a shown form waits for the runner's "consent yes|no".
using System;
using Android.App;
using Android.Content;
using Android.StandIn;
using AndroidX.Preference;
using Java.Lang;

namespace Xamarin.Google.UserMesssagingPlatform
{
    public class FormError : Java.Lang.Object
    {
        public FormError(string message)
        {
            Message = message;
        }

        public string Message { get; }
    }

    public interface IConsentForm : IJavaObject
    {
    }

    public interface IConsentFormOnConsentFormDismissedListener : IJavaObject
    {
        void OnConsentFormDismissed(FormError error);
    }

    public interface IConsentInformationOnConsentInfoUpdateSuccessListener : IJavaObject
    {
        void OnConsentInfoUpdateSuccess();
    }

    public interface IConsentInformationOnConsentInfoUpdateFailureListener : IJavaObject
    {
        void OnConsentInfoUpdateFailure(FormError error);
    }

    public interface IConsentInformation : IJavaObject
    {
        bool IsConsentFormAvailable { get; }
        bool CanRequestAds();
        void RequestConsentInfoUpdate(Activity activity, ConsentRequestParameters parameters, IConsentInformationOnConsentInfoUpdateSuccessListener onSuccess, IConsentInformationOnConsentInfoUpdateFailureListener onFailure);
    }

    public class ConsentRequestParameters : Java.Lang.Object
    {
        public class Builder : Java.Lang.Object
        {
            /// <summary>
            /// The flag is ignored here, while UMP sends it with the consent info update.
            /// </summary>
            public Builder SetTagForUnderAgeOfConsent(bool underAge) => this;

            public ConsentRequestParameters Build() => new ConsentRequestParameters();
        }
    }

    public class UserMessagingPlatform : Java.Lang.Object
    {
        public interface IOnConsentFormLoadSuccessListener : IJavaObject
        {
            void OnConsentFormLoadSuccess(IConsentForm form);
        }

        public interface IOnConsentFormLoadFailureListener : IJavaObject
        {
            void OnConsentFormLoadFailure(FormError error);
        }

        public static IConsentInformation GetConsentInformation(Context context) => ConsentInformation.Instance;

        public static void LoadAndShowConsentFormIfRequired(Activity activity, IConsentFormOnConsentFormDismissedListener listener)
        {
            if (ConsentInformation.Obtained(activity))
                MainThread.Post(() => listener.OnConsentFormDismissed(null));
            else
                Consent.Show(activity, listener);
        }

        public static void LoadConsentForm(Context context, IOnConsentFormLoadSuccessListener onSuccess, IOnConsentFormLoadFailureListener onFailure)
        {
            // Loading always succeeds here, even offline or before any info update, so the failure
            // listener never runs. UMP reports a failure when no form is available.
            MainThread.Post(() => onSuccess.OnConsentFormLoadSuccess(new ConsentForm()));
        }

        public static void ShowPrivacyOptionsForm(Activity activity, IConsentFormOnConsentFormDismissedListener listener)
        {
            Consent.Show(activity, listener);
        }

        private sealed class ConsentForm : Java.Lang.Object, IConsentForm
        {
        }
    }

    internal sealed class ConsentInformation : Java.Lang.Object, IConsentInformation
    {
        public static readonly ConsentInformation Instance = new ConsentInformation();

        // The user has answered a form once the TCF consent string is stored.
        public static bool Obtained(Context context) => PreferenceManager.GetDefaultSharedPreferences(context).Contains(Consent.PurposeConsentsKey);

        public bool IsConsentFormAvailable { get; private set; }

        /// <summary>
        /// This is true only once an answer is stored, while UMP also gives true when the consent
        /// status is NOT_REQUIRED.
        /// </summary>
        public bool CanRequestAds() => Obtained(Android.App.Application.Context);

        public void RequestConsentInfoUpdate(Activity activity, ConsentRequestParameters parameters, IConsentInformationOnConsentInfoUpdateSuccessListener onSuccess, IConsentInformationOnConsentInfoUpdateFailureListener onFailure)
        {
            var online = DeviceState.NetworkOn;
            MainThread.Post(() =>
            {
                IsConsentFormAvailable |= online;
                if (online)
                    onSuccess.OnConsentInfoUpdateSuccess();
                else
                    onFailure.OnConsentInfoUpdateFailure(new FormError("No internet connection."));
            });
        }
    }
}

namespace Android.StandIn
{
    using Xamarin.Google.UserMesssagingPlatform;

    /// <summary>The consent form on screen: shown by UMP, answered by the runner ("consent yes|no").</summary>
    public static class Consent
    {
        public const string PurposeConsentsKey = "IABTCF_PurposeConsents";
        private static Activity _activity;
        private static IConsentFormOnConsentFormDismissedListener _listener;

        public static bool IsFormShowing => MainThread.Invoke(() => _listener != null);

        internal static void Show(Activity activity, IConsentFormOnConsentFormDismissedListener listener)
        {
            _activity = activity;
            _listener = listener;
            Recorder.Record("consent: form shown");
        }

        /// <summary>The user's answer: stores the TCF purpose consents (all 11 purposes "1" or "0") in the default shared
        /// preferences, then dismisses the form. False when no form is showing.</summary>
        public static bool Answer(bool consent) => MainThread.Invoke(() =>
        {
            // Only the purpose consents are written here, while UMP also stores IABTCF_TCString,
            // IABTCF_gdprApplies and the other TCF keys.
            var listener = _listener;
            if (listener == null)
                return false;
            _listener = null;
            var activity = _activity;
            MainThread.Post(() =>
            {
                PreferenceManager.GetDefaultSharedPreferences(activity).Edit().PutString(PurposeConsentsKey, new string(consent ? '1' : '0', 11)).Apply();
                Recorder.Record("consent: " + (consent ? "given" : "refused"));
                listener.OnConsentFormDismissed(null);
            });
            return true;
        });
    }
}
