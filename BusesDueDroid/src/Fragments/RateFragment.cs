/*
 * Shows a staged rate-the-app prompt and keeps two stored settings: a usage count and a flag set
 * once the user has answered. Each time the view is created, InitRateControl raises the count
 * while no answer is stored and shows the prompt from the seventh view onward. The first panel
 * asks if the app helps; yes leads to a store review panel, no leads to a feedback panel. Each
 * final choice hides the prompt and stores the flag, so it never appears again, and every step
 * sends an analytics event.
 */
using CalraLor.Library.Common;
using CalraLor.Library.ServiceAgents;
using System;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using BusesDue.Droid.ViewModel;
using Net = Android.Net;

namespace BusesDue.Droid.Fragments
{
    public class RateFragment : Fragment
    {
        #region fields

        private RelativeLayout _rootRelativeLayout;
        private RelativeLayout _helpfulRelativeLayout;
        private Button _helpfulRelativeLayoutNoButton;
        private Button _helpfulRelativeLayoutYesButton;

        private RelativeLayout _reviewRelativeLayout;
        private Button _reviewRelativeLayoutNoThanksButton;
        private Button _reviewRelativeLayoutOkButton;

        private RelativeLayout _giveFeedbackRelativeLayout;
        private Button _giveFeedbackRelativeLayoutNoThanksButton;
        private Button _giveFeedbackRelativeLayoutGiveFeedbackButton;

        /// <summary>
        /// Both services come from ViewModelLocator, so the settings written here persist beyond
        /// this fragment.
        /// </summary>
        private readonly IStorageHelper _storageHelper = ViewModelLocator._storageService;
        private readonly IAnalyticsService _analyticsService = ViewModelLocator._analyticsService;

        #endregion fields

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var rootView = base.OnCreateView(inflater, container, savedInstanceState);
            var view = inflater.Inflate(Resource.Layout.MoreRateFragment, null);

            _rootRelativeLayout = view.FindViewById<RelativeLayout>(Resource.Id.rootRelativeLayout);

            _helpfulRelativeLayout = view.FindViewById<RelativeLayout>(Resource.Id.helpfulRelativeLayout);
            _reviewRelativeLayout = view.FindViewById<RelativeLayout>(Resource.Id.reviewRelativeLayout);
            _giveFeedbackRelativeLayout = view.FindViewById<RelativeLayout>(Resource.Id.giveFeedbackRelativeLayout);

            _helpfulRelativeLayoutNoButton = view.FindViewById<Button>(Resource.Id.helpfulRelativeLayoutNoButton);
            _helpfulRelativeLayoutYesButton = view.FindViewById<Button>(Resource.Id.helpfulRelativeLayoutYesButton);

            _reviewRelativeLayoutNoThanksButton = view.FindViewById<Button>(Resource.Id.reviewRelativeLayoutNoThanksButton);
            _reviewRelativeLayoutOkButton = view.FindViewById<Button>(Resource.Id.reviewRelativeLayoutOkButton);

            _giveFeedbackRelativeLayoutNoThanksButton = view.FindViewById<Button>(Resource.Id.giveFeedbackRelativeLayoutNoThanksButton);
            _giveFeedbackRelativeLayoutGiveFeedbackButton = view.FindViewById<Button>(Resource.Id.giveFeedbackRelativeLayoutGiveFeedbackButton);

            InitRateControl();

            return view;
        }

        public override void OnResume()
        {
            base.OnResume();

            // Handlers are paired with the removals in OnPause so a resume never attaches a second
            // copy.
            _helpfulRelativeLayoutNoButton.Click += _helpfulRelativeLayoutNoButton_Click;
            _helpfulRelativeLayoutYesButton.Click += _helpfulRelativeLayoutYesButton_Click;

            _reviewRelativeLayoutNoThanksButton.Click += _reviewRelativeLayoutNoThanksButton_Click;
            _reviewRelativeLayoutOkButton.Click += _reviewRelativeLayoutOkButton_Click;

            _giveFeedbackRelativeLayoutNoThanksButton.Click += _giveFeedbackRelativeLayoutNoThanksButton_Click;
            _giveFeedbackRelativeLayoutGiveFeedbackButton.Click += _giveFeedbackRelativeLayoutGiveFeedbackButton_Click;
        }

        public override void OnPause()
        {
            base.OnPause();

            _helpfulRelativeLayoutNoButton.Click -= _helpfulRelativeLayoutNoButton_Click;
            _helpfulRelativeLayoutYesButton.Click -= _helpfulRelativeLayoutYesButton_Click;

            _reviewRelativeLayoutNoThanksButton.Click -= _reviewRelativeLayoutNoThanksButton_Click;
            _reviewRelativeLayoutOkButton.Click -= _reviewRelativeLayoutOkButton_Click;

            _giveFeedbackRelativeLayoutNoThanksButton.Click -= _giveFeedbackRelativeLayoutNoThanksButton_Click;
            _giveFeedbackRelativeLayoutGiveFeedbackButton.Click -= _giveFeedbackRelativeLayoutGiveFeedbackButton_Click;
        }

        /// <summary>
        /// No hides the question and switches to the feedback panel without storing the flag, so
        /// leaving now shows the prompt again next time.
        /// </summary>
        private void _helpfulRelativeLayoutNoButton_Click(object sender, EventArgs e)
        {
            _helpfulRelativeLayout.Visibility = ViewStates.Gone;
            _giveFeedbackRelativeLayout.Visibility = ViewStates.Visible;

            _analyticsService.SendEvent("RateApp", "RatingOrFeedbackGiven", "LayoutHelpfulbtnNo", 0);
        }

        private void _helpfulRelativeLayoutYesButton_Click(object sender, EventArgs e)
        {
            _helpfulRelativeLayout.Visibility = ViewStates.Gone;
            _reviewRelativeLayout.Visibility = ViewStates.Visible;

            _analyticsService.SendEvent("RateApp", "RatingOrFeedbackGiven", "LayoutHelpfulbtnYes", 0);
        }

        /// <summary>
        /// Storing RatingOrFeedbackGiven makes InitRateControl hide the prompt on every later view
        /// and stop counting.
        /// </summary>
        private void _reviewRelativeLayoutNoThanksButton_Click(object sender, EventArgs e)
        {
            _reviewRelativeLayout.Visibility = ViewStates.Gone;
            _rootRelativeLayout.Visibility = ViewStates.Gone;

            _storageHelper.SaveSetting("RatingOrFeedbackGiven", true);

            _analyticsService.SendEvent("RateApp", "RatingOrFeedbackGiven", "LayoutReviewbtnNoThanks", 0);
        }

        /// <summary>
        /// Tries the store app's scheme first; if no activity can handle it, StartActivity throws
        /// ActivityNotFoundException and the store's web page opens instead.
        /// </summary>
        private void _reviewRelativeLayoutOkButton_Click(object sender, EventArgs e)
        {
            _reviewRelativeLayout.Visibility = ViewStates.Gone;
            _rootRelativeLayout.Visibility = ViewStates.Gone;

            _storageHelper.SaveSetting("RatingOrFeedbackGiven", true);

            _analyticsService.SendEvent("RateApp", "RatingOrFeedbackGiven", "LayoutReviewbtnOk", 0);

            var packageName = Activity.PackageName;
            try
            {
                var intent = new Intent(Intent.ActionView, Net.Uri.Parse("market://details?id=" + packageName));
                // NewTask starts the store in its own task instead of this app's back stack.
                intent.AddFlags(ActivityFlags.NewTask);
                StartActivity(intent);
            }
            catch (ActivityNotFoundException)
            {
                var intent = new Intent(Intent.ActionView, Net.Uri.Parse("http://play.google.com/store/apps/details?id=" + packageName));
                intent.AddFlags(ActivityFlags.NewTask);
                StartActivity(intent);
            }
        }

        private void _giveFeedbackRelativeLayoutNoThanksButton_Click(object sender, EventArgs e)
        {
            _giveFeedbackRelativeLayout.Visibility = ViewStates.Gone;
            _rootRelativeLayout.Visibility = ViewStates.Gone;

            _storageHelper.SaveSetting("RatingOrFeedbackGiven", true);

            _analyticsService.SendEvent("RateApp", "RatingOrFeedbackGiven", "LayoutGiveFeedbackbtnNoThanks", 0);
        }

        private void _giveFeedbackRelativeLayoutGiveFeedbackButton_Click(object sender, EventArgs e)
        {
            _giveFeedbackRelativeLayout.Visibility = ViewStates.Gone;
            _rootRelativeLayout.Visibility = ViewStates.Gone;

            _storageHelper.SaveSetting("RatingOrFeedbackGiven", true);

            _analyticsService.SendEvent("RateApp", "RatingOrFeedbackGiven", "LayoutGiveFeedbackbtnGiveFeedback", 0);

            // The message/rfc822 type limits the chooser to email apps; the subject carries the
            // app's version name read from PackageManager.
            var email = new Intent(Intent.ActionSend);
            email.PutExtra(Intent.ExtraEmail, new string[] { "support@mail.example" });
            email.PutExtra(Intent.ExtraSubject, "Buses Due London Feedback\\Ideas (Android V" + Activity.PackageManager.GetPackageInfo(Activity.PackageName, 0).VersionName + ")");

            email.SetType("message/rfc822");
            StartActivity(email);
        }

        /// <summary>
        /// Runs on every OnCreateView, so the count rises once per view creation until an answer is
        /// stored.
        /// </summary>
        private void InitRateControl()
        {
            var ratingOrFeedbackGiven = _storageHelper.LoadSetting<bool>("RatingOrFeedbackGiven");

            if (!ratingOrFeedbackGiven)
            {
                // For example, a stored count of 5 becomes 6 and the prompt stays hidden; a stored
                // 6 becomes 7 and the prompt shows, and it keeps showing on every later view until
                // answered.
                var usageCount = _storageHelper.LoadSetting<int>("UsageCount");
                usageCount++;

                _storageHelper.SaveSetting("UsageCount", usageCount);

                _analyticsService.SendEvent("RateApp", "UsageCount", usageCount.ToString(), 0);

                if (usageCount < 7)
                {
                    _rootRelativeLayout.Visibility = ViewStates.Gone;
                    return;
                }

                // The prompt always restarts at the first question, with the other two panels
                // hidden.
                _rootRelativeLayout.Visibility = ViewStates.Visible;

                _helpfulRelativeLayout.Visibility = ViewStates.Visible;
                _reviewRelativeLayout.Visibility = ViewStates.Gone;
                _giveFeedbackRelativeLayout.Visibility = ViewStates.Gone;
            }
            else
            {
                _rootRelativeLayout.Visibility = ViewStates.Gone;
            }
        }
    }
}
