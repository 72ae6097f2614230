using System.Linq;
using Android.StandIn;
using Android.Widget;
using BusesDue.Droid;
using BusesDue.Tests;
using Xunit;

namespace BusesDueDroid.Tests
{
    /// <summary>The drawer's pages: line status, settings, about and the journey planner.</summary>
    [Collection("app")]
    public class PageTests
    {
        private readonly AppFixture _app;

        public PageTests(AppFixture app)
        {
            _app = app;
        }

        [Fact]
        public void TransportStatus_NowAndWeekendTabs_ListTheLinesFromTheApi()
        {
            _app.Start();
            Host.Nav("nav_status");
            var now = Host.Screen();
            Assert.Contains("row 1: Central | Minor Delays", now);
            Assert.Contains("row 10: Waterloo & City | Good Service", now);
            // A pull-to-refresh against unchanged API data leaves the screen text exactly the
            // same.
            Host.Swipe("TransportStatusSwipeContainer");
            Assert.Equal(now, Host.Screen());

            Host.Tab(1);
            var weekend = Host.Screen();
            Assert.Contains("row 1: Central | Good Service", weekend);
            Assert.Contains("row 10: Waterloo & City | Service Closed", weekend);
        }

        [Fact]
        public void TransportStatus_LeftAndOpenedAgain_ShowsItsTabs()
        {
            _app.Start();
            Host.Nav("nav_status");
            // Leaving for another page and pressing Back must rebuild the status page's content,
            // not show it empty.
            Host.Nav("nav_favourites");
            Host.Back();
            Assert.Contains("row 1: Central | Minor Delays", Host.Screen());
            Host.Tab(1);
            Assert.Contains("row 1: Central | Good Service", Host.Screen());
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void TransportStatus_LoadError_ShowsReload_WhichLoadsAgain(bool networkOff)
        {
            _app.Start();
            // With networkOff true, the device network is switched off. Otherwise the network
            // stays on and the API is pointed at a closed address. using(null) is legal C# and
            // does nothing, so the network-off case leaves the API address alone.
            DeviceState.NetworkOn = !networkOff;
            try
            {
                using (networkOff ? null : _app.Api.Use(ApiFixture.ClosedUrl()))
                {
                    Host.Nav("nav_status");
                    // Every open dialog is dismissed with its negative button, however many the
                    // failure opened.
                    while (Host.OpenDialog != null)
                        Host.Button("negative");
                }
                Assert.True(AppFixture.Shown("btn_reload_status"));
                Assert.DoesNotContain("Central", Host.Screen());
            }
            finally
            {
                // The network is switched back on even if an assert fails, because DeviceState
                // carries over into later tests.
                DeviceState.NetworkOn = true;
            }

            // Network and API both work again here, so the reload succeeds and its button is
            // hidden.
            Host.Tap("btn_reload_status");
            Assert.False(AppFixture.Shown("btn_reload_status"));
            Assert.Contains("Central | Minor Delays", Host.Screen());
        }

        [Fact]
        public void Settings_NewTheme_RecreatesTheActivityWithIt_Once()
        {
            _app.Start();
            // The settings page is opened three times before the theme changes.
            for (var i = 0; i < 3; i++)
                Host.Nav("nav_settings");
            var before = Host.ResumedActivity;

            Host.Pref("AppThemeSelected", "Dark");

            Assert.IsType<MainActivity>(Host.ResumedActivity);
            Assert.NotSame(before, Host.ResumedActivity);
            Assert.Equal("AppTheme_Dark", Host.ThemeName);
            Host.Back();
            // One Back leaves no resumed activity, so the recreated activity replaced the old one
            // instead of stacking on top of it.
            Assert.Null(Host.ResumedActivity);
        }

        [Fact]
        public void Settings_Privacy_OpensTheConsentForm_ARefusalOpensThePremiumPage()
        {
            _app.Start();
            Host.Nav("nav_settings");

            Host.PrefClick("GDPRSettings");
            Assert.True(Consent.IsFormShowing);

            Consent.Answer(false);
            // Idle lets the work queued by the refusal run before the resumed activity is checked.
            Host.Idle();
            Assert.IsType<PremiumPageActivity>(Host.ResumedActivity);
        }

        [Fact]
        public void About_ShowsTheManifestVersion_RateFallsBackToTheWebStore_FeedbackIsMailed()
        {
            _app.Start();
            Host.Nav("nav_AboutPage");
            // The version is read from the manifest, so the test follows whatever version the app
            // declares.
            var version = AppFixture.Manifest("versionName");
            Assert.Equal("Version " + version, Host.Get(() => ((TextView)Host.Find("versionTextview")).Text));

            Host.Tap("RateBtn");
            Assert.True(AppFixture.Recorded("intent: Intent { act=android.intent.action.VIEW dat=http://play.google.com/store/apps/details?id=" + AppFixture.Manifest("package")));

            Host.Tap("FeedbackBtn");
            // Single fails if there is no SEND intent or more than one.
            var mail = Recorder.Lines.Single(l => l.Contains("act=android.intent.action.SEND"));
            Assert.Contains("feedback@busapp.example", mail);
            Assert.Contains("(Android V" + version + "-Free)", mail);
        }

        [Fact]
        public void About_TenTapsOnTheVersion_OpenTheDebugDialog()
        {
            _app.Start();
            Host.Nav("nav_AboutPage");
            // Nine taps open nothing, and the tenth opens the dialog.
            for (var i = 0; i < 9; i++)
                Host.Tap("versionTextview");
            Assert.Null(Host.OpenDialog);

            Host.Tap("versionTextview");
            Assert.Equal("Debug settings", Host.Get(() => Host.OpenDialog.TitleText));
            Assert.Equal("Advert settings (11111111111)", Host.Get(() => ((TextView)Host.Find("txtStr")).Text));
        }
    }
}
