// Stand-in for Google Mobile Ads (Android.Gms.Ads*): a banner or interstitial "loads" a blank ad and calls the app's listener or callback; showing is recorded.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using Android.App;
using Android.Content;
using Android.Gms.Ads.Initialization;
using Android.Runtime;
using Android.StandIn;

namespace Android.Gms.Ads
{
    public class RequestConfiguration : Java.Lang.Object
    {
        public class Builder : Java.Lang.Object
        {
            public RequestConfiguration Build() => new RequestConfiguration();
        }
    }

    public class AdRequest : Java.Lang.Object
    {
        public ICollection<string> Keywords { get; private set; }

        public class Builder : Java.Lang.Object
        {
            private readonly List<string> _keywords = new List<string>();

            public Builder AddKeyword(string keyword)
            {
                _keywords.Add(keyword);
                return this;
            }

            public AdRequest Build() => new AdRequest { Keywords = _keywords.ToList() };
        }

        public override string ToString() => "keywords: " + string.Join(", ", Keywords);
    }

    public class MobileAds : Java.Lang.Object
    {
        /// <summary>
        /// The configuration is only stored here, while the SDK applies it to later ad requests.
        /// </summary>
        public static RequestConfiguration RequestConfiguration { get; set; } = new RequestConfiguration();

        public static void Initialize(Context context, IOnInitializationCompleteListener listener)
        {
            // The status here is empty, while the SDK's InitializationStatus maps each mediation
            // adapter to its state.
            MainThread.Post(() => listener?.OnInitializationComplete(new InitializationStatus()));
        }

        // No ad network is reached without the device's network; the SDK reports ERROR_CODE_NETWORK_ERROR (2).
        internal static LoadAdError LoadError() => DeviceState.NetworkOn ? null : new LoadAdError(2, "Network error.");
    }

    public class AdError : Java.Lang.Object
    {
        public AdError(int code, string message)
        {
            Code = code;
            Message = message;
        }

        public int Code { get; }
        public string Message { get; }
    }

    public class LoadAdError : AdError
    {
        public LoadAdError(int code, string message) : base(code, message)
        {
        }
    }

    public abstract class AdListener : Java.Lang.Object
    {
        public virtual void OnAdLoaded() { }
        public virtual void OnAdOpened() { }
        public virtual void OnAdClicked() { }
        public virtual void OnAdImpression() { }
        public virtual void OnAdClosed() { }
        public virtual void OnAdFailedToLoad(LoadAdError error) { }
    }

    /// <summary>A banner: LoadAd fills it with a blank ad; a tap on it opens the ad outside the app.</summary>
    public class AdView : Android.Views.ViewGroup
    {
        private bool _loaded;

        public AdView(Context context) : base(context)
        {
            Click += (s, e) =>
            {
                if (!_loaded)
                    return;
                // The ad opens outside the app (recorded) and the user comes back from it.
                Recorder.Record("ad: banner opened outside the app");
                AdListener?.OnAdClicked();
                AdListener?.OnAdOpened();
                AdListener?.OnAdClosed();
            };
        }

        public AdListener AdListener { get; set; }

        internal override string Describe() => _loaded ? "(blank ad)" : null;

        /// <summary>
        /// No ad unit ID or ad size is needed here, while the SDK's AdView throws
        /// IllegalStateException from loadAd when they are unset.
        /// </summary>
        public void LoadAd(AdRequest request)
        {
            var error = MobileAds.LoadError();
            Recorder.Record("ad: banner " + (error == null ? "loaded a blank ad" : "failed to load") + " (" + request + ")");
            MainThread.Post(() =>
            {
                _loaded = error == null;
                if (error != null)
                {
                    AdListener?.OnAdFailedToLoad(error);
                    return;
                }
                AdListener?.OnAdLoaded();
                AdListener?.OnAdImpression();
            });
        }
    }

    public abstract class AdLoadCallback : Java.Lang.Object
    {
        public virtual void OnAdFailedToLoad(LoadAdError error) { }
    }
}

namespace Android.Gms.Ads.Initialization
{
    public interface IInitializationStatus : Java.Lang.IJavaObject
    {
    }

    public interface IOnInitializationCompleteListener : Java.Lang.IJavaObject
    {
        void OnInitializationComplete(IInitializationStatus status);
    }

    internal class InitializationStatus : Java.Lang.Object, IInitializationStatus
    {
    }
}

namespace Android.Gms.Ads.Interstitial
{
    public abstract class InterstitialAdLoadCallback : AdLoadCallback
    {
    }

    public abstract class InterstitialAd : Java.Lang.Object
    {
        public abstract string AdUnitId { get; }

        public static void Load(Context context, string adUnitId, AdRequest adRequest, InterstitialAdLoadCallback loadCallback)
        {
            var error = MobileAds.LoadError();
            Recorder.Record("ad: interstitial " + adUnitId + (error == null ? " loaded a blank ad" : " failed to load") + " (" + adRequest + ")");
            MainThread.Post(() =>
            {
                if (error != null)
                    loadCallback.OnAdFailedToLoad(error);
                else
                    CallJavaMethod(loadCallback, "onAdLoaded", new BlankInterstitialAd(adUnitId));
            });
        }

        // As the Java runtime does: the Java method is the one a [Register] attribute names (on the class that declares
        // it, nearest the object's class); its connector gives the native delegate, which is called with the JNI handles.
        private static void CallJavaMethod(Java.Lang.Object target, string javaName, Java.Lang.Object arg)
        {
            for (var type = target.GetType(); type != null; type = type.BaseType)
            {
                foreach (var method in type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    var register = method.GetCustomAttribute<RegisterAttribute>(false);
                    if (register?.Name != javaName)
                        continue;
                    var connector = type.GetMethod(register.Connector, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
                    var native = (Delegate)connector.Invoke(null, null);
                    try
                    {
                        native.DynamicInvoke(IntPtr.Zero, target.Handle, arg.Handle);
                    }
                    catch (TargetInvocationException e)
                    {
                        ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                    }
                    return;
                }
            }
        }

        /// <summary>
        /// Showing is only recorded here: nothing appears and no full-screen content callback runs.
        /// The SDK shows the ad and reports to its FullScreenContentCallback.
        /// </summary>
        public void Show(Activity activity)
        {
            Recorder.Record("ad: interstitial " + AdUnitId + " shown over " + activity.GetType().Name);
        }

        private sealed class BlankInterstitialAd : InterstitialAd
        {
            public BlankInterstitialAd(string adUnitId)
            {
                AdUnitId = adUnitId;
            }

            public override string AdUnitId { get; }
        }
    }
}
