// Stand-in for Firebase (FirebaseApp, Analytics, Crashlytics): every call is recorded as a line the host runner prints.
using System.Linq;
using Android.Content;
using Android.OS;
using Android.StandIn;

namespace Firebase
{
    public class FirebaseApp : Java.Lang.Object
    {
        public static FirebaseApp InitializeApp(Context context)
        {
            Recorder.Record("firebase: initialized");
            return new FirebaseApp();
        }
    }
}

namespace Firebase.Analytics
{
    public class FirebaseAnalytics : Java.Lang.Object
    {
        public static FirebaseAnalytics GetInstance(Context context) => new FirebaseAnalytics();

        public void LogEvent(string name, Bundle parameters)
        {
            Recorder.Record("analytics: " + name + " " + string.Join(", ", parameters.KeySet().Select(k => k + "=" + parameters.Get(k))));
        }
    }
}

namespace Firebase.Crashlytics
{
    public class FirebaseCrashlytics : Java.Lang.Object
    {
        /// <summary>
        /// A new object is made on every read here, while Crashlytics returns the same instance for
        /// the default app.
        /// </summary>
        public static FirebaseCrashlytics Instance => new FirebaseCrashlytics();

        public void RecordException(Java.Lang.Throwable throwable)
        {
            Recorder.Record("crashlytics: non-fatal " + throwable.Message);
        }
    }
}
