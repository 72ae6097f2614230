/*
 * Shows the about screen: the installed version name, a button that opens the app's store listing
 * for rating, and a button that starts a feedback email. Taps on the version text are counted, and
 * from the tenth tap on, each tap opens a debug dialog. The rate and feedback handlers are
 * attached in OnResume and detached in OnPause, so each resume/pause pair adds exactly one
 * subscription and then removes it.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using AndroidX.Fragment.App;
using BusesDue.Common;
using BusesDue.Droid.Dialogs;
using BusesDue.Droid.ServiceAgents;
using BusesDue.Droid.ViewModel;
using Google.Android.Material.Navigation;
using CalraLor.Library.Common;
using CalraLor.Library.ServiceAgents;

namespace BusesDue.Droid.Fragments
{
	public class AboutPageFragment : AndroidX.Fragment.App.Fragment
	{
		/// <summary>
		/// Resolved once, when the class is first used, and shared by all instances. It is read
		/// only to tag the feedback subject as Pro or Free.
		/// </summary>
		static readonly IStorageHelper _storageService = ViewModelLocator._storageService;
		private Android.Widget.Button _rateButton;
		private Android.Widget.Button _feedbackButton;
		private Android.Widget.TextView _versionText;
		/// <summary>
		/// Lives as long as this fragment instance and is never reset, so once it reaches 10, every
		/// later tap also opens the dialog.
		/// </summary>
		private int clickCount = 0;

		public override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
		}

		public static AboutPageFragment NewInstance()
		{
			var fragment = new AboutPageFragment { Arguments = new Bundle() };
			return fragment;
		}

		public override Android.Views.View OnCreateView(Android.Views.LayoutInflater inflater, Android.Views.ViewGroup container, Bundle savedInstanceState)
		{
			base.OnCreateView(inflater, container, savedInstanceState);
			Android.Views.View view = inflater.Inflate(Resource.Layout.tab_about_app, null);

			_rateButton = view.FindViewById<Android.Widget.Button>(Resource.Id.RateBtn);
			_feedbackButton = view.FindViewById<Android.Widget.Button>(Resource.Id.FeedbackBtn);
			_versionText = view.FindViewById<Android.Widget.TextView>(Resource.Id.versionTextview);
			// The version name is read from the installed package info, so it always matches the
			// build that is running.
			_versionText.Text = "Version " + (Activity.PackageManager.GetPackageInfo(Activity.PackageName, 0)).VersionName;

			_versionText.Click += (s, e) =>
			{
				// Pre-increment means the first tap makes the count 1. Taps 1 to 9 return here,
				// and the tenth tap, at count 10, falls through to the dialog.
				if (++clickCount < 10)
				{
					return;
				}

				// Not cancelable, so the back button and outside touches do not close it; the
				// dialog has to dismiss itself.
				var debugDialog = new DebugDialog { Cancelable = false };
				debugDialog.Show(Activity.SupportFragmentManager, "AdvertSettingsOptions");
				return;
			};

			return view;
		}

		public override void OnResume()
		{
			base.OnResume();

			var navigationView = Activity.FindViewById<NavigationView>(Resource.Id.nav_view);
			navigationView.SetCheckedItem(Resource.Id.nav_AboutPage);


			// These handlers are removed again in OnPause, so they fire only while the fragment is
			// resumed.
			this._rateButton.Click += _rateButton_Click;
			this._feedbackButton.Click += _feedbackButton_Click;
		}

		public override void OnPause()
		{
			base.OnPause();

			this._rateButton.Click -= _rateButton_Click;
			this._feedbackButton.Click -= _feedbackButton_Click;
		}

		private void _feedbackButton_Click(object sender, EventArgs e)
		{
			var email = new Intent(Intent.ActionSend);
			email.PutExtra(Intent.ExtraEmail, new string[] { "feedback@busapp.example" });

			// The user counts as Pro only when the saved AdSettings string equals the NoAds
			// product id. Any other value, including a missing one, gives Free.
			var noAds = _storageService.LoadSetting<string>("AdSettings") == InAppPurchaseProductId.NoAds;
			// The escaped "\\" puts a single literal backslash between "Feedback" and "Ideas" in
			// the subject.
			email.PutExtra(Intent.ExtraSubject, $"Buses Due London Feedback\\Ideas (Android V{Activity.PackageManager.GetPackageInfo(Activity.PackageName, 0).VersionName}-{(noAds ? "Pro" : "Free")})");
			// The message/rfc822 MIME type makes mail apps the handlers offered for this send
			// intent.
			email.SetType("message/rfc822");

			StartActivity(email);
		}

		private void _rateButton_Click(object sender, System.EventArgs e)
		{
			string appPackageName = Activity.PackageName; // package name of the app

			try
			{
				// The market scheme opens the installed store app. If no activity handles it, the
				// catch below retries with the web URL for the same package.
				Intent intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse("market://details?id=" + appPackageName));
				intent.AddFlags(ActivityFlags.NewTask);
				StartActivity(intent);
			}
			catch (ActivityNotFoundException)
			{
				Intent intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse("http://play.google.com/store/apps/details?id=" + appPackageName));
				intent.AddFlags(ActivityFlags.NewTask);
				StartActivity(intent);
			}
		}
	}
}
