/*
 * Tests start the app through the shared AppFixture in the "app" collection and check theme
 * choice, the rate prompt, the ad banner and the purchase check. Each test changes shared host or
 * billing state, so it restores that state in a finally block for the tests that follow.
 */
using Android.Content.Res;
using Android.StandIn;
using Plugin.InAppBilling;
using Xunit;

namespace BusesDueDroid.Tests
{
    /// <summary>What the app does as it starts: theme, rate prompt, banner and the delayed purchase check.</summary>
    [Collection("app")]
    public class StartTests
    {
        /// <summary>
        /// Consent entry with every purpose character set to 1, passed at start so the banner and
        /// billing tests run with consent given.
        /// </summary>
        private static readonly (string, string) Consented = ("IABTCF_PurposeConsents", "11111111111");
        private readonly AppFixture _app;

        public StartTests(AppFixture app)
        {
            _app = app;
        }

        [Theory]
        [InlineData(false, "AppTheme_Light")]
        [InlineData(true, "AppTheme_Dark")]
        public void Start_AutomaticTheme_FollowsTheNightMode(bool night, string theme)
        {
            // Night mode is set before the start, since the automatic theme is chosen then; the
            // finally block restores day mode for later tests.
            Host.Configuration.UiMode = UiMode.TypeNormal | (night ? UiMode.NightYes : UiMode.NightNo);
            try
            {
                _app.Start();
                Assert.Equal(theme, Host.ThemeName);
            }
            finally
            {
                Host.Configuration.UiMode = UiMode.TypeNormal | UiMode.NightNo;
            }
        }

        [Fact]
        public void RatePrompt_ShowsOnTheSeventhStart_UntilTheUserAnswers()
        {
            _app.Start();
            // The first start happens above; the loop checks before starts 2 to 7, so the prompt
            // stays hidden through the sixth start.
            for (var start = 2; start <= 7; start++)
            {
                Assert.False(AppFixture.Shown("helpfulRelativeLayoutYesButton"));
                _app.Start(fresh: false);
            }
            Assert.True(AppFixture.Shown("helpfulRelativeLayoutYesButton"));

            // Answering yes, then declining the review, stores an answer, so the next start shows
            // no prompt.
            Host.Tap("helpfulRelativeLayoutYesButton");
            Host.Tap("reviewRelativeLayoutNoThanksButton");
            Assert.False(AppFixture.Shown("reviewRelativeLayoutNoThanksButton"));
            _app.Start(fresh: false);
            Assert.False(AppFixture.Shown("helpfulRelativeLayoutYesButton"));
        }

        [Theory]
        [InlineData(null, true)]
        [InlineData("NoAds", false)]
        public void Banner_IsHiddenWhenNoAdsIsStored(string adSettings, bool shown)
        {
            if (adSettings != null)
                _app.WaitForIapCheck();
            _app.Start(true, Consented, ("AdSettings", adSettings));
            Assert.Equal(shown, AppFixture.Shown("banner_fragment"));
        }

        [Theory]
        [InlineData(false, null)]
        [InlineData(true, "NoAds")]
        public void VerifyIap_KeepsNoAdsOnlyWhileBillingOwnsIt(bool owned, string expected)
        {
            _app.WaitForIapCheck();
            if (owned)
                Billing.AddPurchaseForTest("noads");
            try
            {
                // Owned: starts with no setting and expects "NoAds" to be written. Not owned:
                // starts with "NoAds" and expects it removed.
                _app.Start(true, Consented, ("AdSettings", owned ? null : "NoAds"));
                // The purchase check runs after a delay, so the test polls the setting instead of
                // reading it at once.
                AppFixture.WaitUntil(() => AppFixture.Setting("AdSettings") == expected);
                Assert.Equal(expected, AppFixture.Setting("AdSettings"));
            }
            finally
            {
                // Clears the test purchase so later tests in the collection start with no
                // purchases.
                Billing.ClearPurchasesForTest();
            }
        }
    }
}
