/*
 * Forwards each ad lifecycle callback of the banner to the analytics service as an event in the
 * AdMobBanner category, with the callback's name as the action, then lets the base AdListener
 * handle it.
 */
using Android.Gms.Ads;
using CalraLor.Library.ServiceAgents;

namespace BusesDue.Droid
{
    /// <summary>
    /// Reports the banner's ad events to analytics.
    /// </summary>
    public class AdMobListener : AdListener
    {
        private readonly IAnalyticsService _analyticsService;

        /// <summary>
        /// The analytics service is used on every callback, so it must not be null.
        /// </summary>
        public AdMobListener(IAnalyticsService analyticsService)
        {
            _analyticsService = analyticsService;
        }

        public override void OnAdLoaded()
        {
            _analyticsService.SendEvent("AdMobBanner", "OnAdLoaded");
            base.OnAdLoaded();
        }

        public override void OnAdOpened()
        {
            _analyticsService.SendEvent("AdMobBanner", "OnAdOpened");
            base.OnAdOpened();
        }

        public override void OnAdClicked()
        {
            _analyticsService.SendEvent("AdMobBanner", "OnAdClicked");
            base.OnAdClicked();
        }

        public override void OnAdImpression()
        {
            _analyticsService.SendEvent("AdMobBanner", "OnAdImpression");
            base.OnAdImpression();
        }

        public override void OnAdClosed()
        {
            _analyticsService.SendEvent("AdMobBanner", "OnAdClosed");
            base.OnAdClosed();
        }

        public override void OnAdFailedToLoad(LoadAdError error)
        {
            // The load error's numeric code goes in as the event label, so failures can be told
            // apart by code.
            _analyticsService.SendEvent("AdMobBanner", "OnAdFailedToLoad", error.Code.ToString());
            base.OnAdFailedToLoad(error);
        }
    }
}
