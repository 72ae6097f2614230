/*
 * Provides two analytics implementations. One does nothing in any method. The other sends events
 * and screen views to Firebase Analytics and records exception descriptions in Crashlytics. The
 * live one gets a Firebase Analytics instance on each call and disposes it afterwards. Its
 * SetAppVersion method and its Exception overload of SendException have empty bodies.
 */
using System;
using Android.App;
using Android.OS;
using Firebase.Analytics;
using Firebase.Crashlytics;
using CalraLor.Library.Common;
using CalraLor.Library.ServiceAgents;

namespace BusesDue.Droid.ServiceAgents
{
	public class FakeAnalyticsService : IAnalyticsService
	{
		public void SendEvent(string category, string action, string label, long value)
		{
		}

		public void SendException(string description, bool isFatal)
		{
		}

		public void SendException(Exception exception)
		{
		}

		public void SendView(string screenName)
		{
		}

		public void SetAppVersion(string versionNumber)
		{
		}
	}

	public class AnalyticsService : IAnalyticsService
	{
		public AnalyticsService()
		{
		}

		public void SendEvent(string category, string action, string label, long value)
		{
			using (var firebaseAnalytics = FirebaseAnalytics.GetInstance(Application.Context))
			{
				var bundle = new Bundle();
				// The action, with its spaces removed, becomes the parameter name, cut to 40
				// characters; the label becomes its value, cut to 100. These match Firebase's
				// parameter limits. For example, "Is Active" becomes the parameter "IsActive".
				bundle.PutString(action.Replace(" ", "").Truncate(40), label.Truncate(100));

				// Spaces are stripped because Firebase event names cannot contain them.
				firebaseAnalytics.LogEvent(category.Replace(" ", ""), bundle);
			}
		}

		public void SendView(string screenName)
		{
			using (var firebaseAnalytics = FirebaseAnalytics.GetInstance(Application.Context))
			{
				var bundle = new Bundle();
				bundle.PutString("ScreenName", screenName);

				firebaseAnalytics.LogEvent("View", bundle);
			}
		}

		public void SendException(string description, bool isFatal)
		{
			// isFatal is not used. The description is wrapped in a Java Throwable, so Crashlytics
			// logs it as a recorded non-fatal exception.
			using var crashlytics = FirebaseCrashlytics.Instance;

			crashlytics.RecordException(new Java.Lang.Throwable(description));
		}

		public void SetAppVersion(string versionNumber)
		{
		}

		public void SendException(Exception exception)
		{
		}
	}
}
