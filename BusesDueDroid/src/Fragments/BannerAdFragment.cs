/*
 * Hosts a banner ad view. The view is hidden when the stored ad setting equals the NoAds purchase
 * id, or when consent does not allow ad requests; otherwise an ad is loaded into it. OnCreateView
 * only inflates the layout, and all ad work runs in OnViewCreated, once the view exists and the
 * AdView can be found. Ad events go to an AdMob listener built with the analytics service.
 */
using Android.Content;
using Android.Gms.Ads;
using Android.OS;
using AndroidX.Fragment.App;
using BusesDue.Common;
using BusesDue.Droid.ServiceAgents;
using BusesDue.Droid.ViewModel;
using CalraLor.Library.Common;
using CalraLor.Library.ServiceAgents;

namespace BusesDue.Droid.Fragments
{
	public class BannerAdFragment : Fragment
	{
		private readonly IAnalyticsService _analyticsService = ViewModelLocator._analyticsService;
		private readonly IStorageHelper _storageService = ViewModelLocator._storageService;
		private AdView _bannerAd;

		private bool _hideAds;

		public override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
		}

		public override Android.Views.View OnCreateView(Android.Views.LayoutInflater inflater, Android.Views.ViewGroup container, Bundle savedInstanceState)
		{
			base.OnCreateView(inflater, container, savedInstanceState);

			Android.Views.View view = inflater.Inflate(Resource.Layout.fragment_ad_banner, null);

			return view;
		}

		public override void OnViewCreated(Android.Views.View view, Bundle savedInstanceState)
		{
			_bannerAd = view.FindViewById<AdView>(Resource.Id.bannerad);

			// This is the same comparison the about page uses, so both screens agree on whether
			// the user is Pro.
			_hideAds = _storageService.LoadSetting<string>("AdSettings") == InAppPurchaseProductId.NoAds;

			if (_hideAds)
			{
				_bannerAd.Visibility = Android.Views.ViewStates.Gone;
			}
			else
			{
				// Checked only when ads are not already hidden by purchase. Without consent to
				// request ads, the banner is collapsed and no request is built.
				var canRequestAds = AdActivityExtension.ConsentCanRequestAds(Activity);

				if (!canRequestAds)
				{
					_bannerAd.Visibility = Android.Views.ViewStates.Gone;
					return;
				}

				_bannerAd.AdListener = new AdMobListener(_analyticsService);

				// An empty configuration is built and applied process-wide to MobileAds before
				// every banner load from this fragment.
				var config = new RequestConfiguration.Builder();
				MobileAds.RequestConfiguration = config.Build();

				AdRequest.Builder adRequestBuilder = new AdRequest.Builder();

				// Every shared keyword is attached to the request as targeting.
				foreach (var keyword in AdKeywords.Keywords)
				{
					adRequestBuilder.AddKeyword(keyword);
				}

				var req = adRequestBuilder.Build();

				_bannerAd.LoadAd(req);
			}
		}
	}
}
