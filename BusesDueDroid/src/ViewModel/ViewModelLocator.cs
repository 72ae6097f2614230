/*
 * Gives static access to services and page view models through the common service locator. The
 * static constructor runs Bootstrap.Initialize before any member is first used, so registrations
 * exist before any lookup. Each property queries ServiceLocator.Current again on every read
 * instead of caching. Whether a caller gets a shared or a new instance therefore depends on how
 * the type was registered.
 */
using CommonServiceLocator;
using BusesDue.ServiceAgents;
using CalraLor.Library.ServiceAgents;
using CalraLor.Library.Common;
using BusesDue.ServiceAgents.DataSources;
using BusesDue.ViewModel;
using BusesDue.Droid.ServiceAgents;

namespace BusesDue.Droid.ViewModel
{
	public class ViewModelLocator
	{
		/// <summary>
		/// C# runs this before the first static member access. The fragments' field initializers
		/// that read _storageService or _analyticsService therefore trigger the bootstrap
		/// themselves.
		/// </summary>
		static ViewModelLocator()
		{
			Bootstrap.Initialize();
		}

		/// <summary>
		/// Which implementation comes back, real or fake, is decided by the Bootstrap
		/// registrations, not here.
		/// </summary>
		public static IAnalyticsService _analyticsService => ServiceLocator.Current.GetInstance<IAnalyticsService>();
		public static ILicenseService _licenseService => ServiceLocator.Current.GetInstance<ILicenseService>();
		public static IAlertService _alertService => ServiceLocator.Current.GetInstance<IAlertService>();
		public static IStorageHelper _storageService => ServiceLocator.Current.GetInstance<IStorageHelper>();
		public static IBusesDueServiceDataSource _tflDataSource => ServiceLocator.Current.GetInstance<IBusesDueServiceDataSource>();
		public static BusesDueService _busesDueService => ServiceLocator.Current.GetInstance<BusesDueService>();
		/// <summary>
		/// Page view models are resolved on every read, like the services above. Callers that need
		/// one stable instance should keep the result themselves.
		/// </summary>
		public static BusesDueAtStopPageVm BusesDueAtStopPageVm => ServiceLocator.Current.GetInstance<BusesDueAtStopPageVm>();
		public static PremiumPageVm PremiumPageVm => ServiceLocator.Current.GetInstance<PremiumPageVm>();
		public static BusRoutePageVm BusRoutePageVm => ServiceLocator.Current.GetInstance<BusRoutePageVm>();
		public static BusStopsPageVm BusStopsPageVm => ServiceLocator.Current.GetInstance<BusStopsPageVm>();
		public static FavouritesPageVm FavouritesPageVm => ServiceLocator.Current.GetInstance<FavouritesPageVm>();
		public static JourneyPlannerPageVm JourneyPlannerPageVm => ServiceLocator.Current.GetInstance<JourneyPlannerPageVm>();
		public static JourneyPlannerRouteDetailsPageVm JourneyPlannerRouteDetailsPageVm => ServiceLocator.Current.GetInstance<JourneyPlannerRouteDetailsPageVm>();
		public static JourneyPlannerRoutesPageVm JourneyPlannerRoutesPageVm => ServiceLocator.Current.GetInstance<JourneyPlannerRoutesPageVm>();
		public static TransportStatusPageVm TransportStatusPageVm => ServiceLocator.Current.GetInstance<TransportStatusPageVm>();

	}
}
