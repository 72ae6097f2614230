/*
 * Builds the Autofac container for the app's services, data source and page view models, publishes
 * it through CommonServiceLocator, then starts Firebase and seeds default settings. Every
 * registration is SingleInstance, so each type resolves to one shared object for the process.
 */
using Autofac;
using BusesDue.Droid.Common;
using BusesDue.Droid.ServiceAgents;
using BusesDue.Droid.ViewModel;
using BusesDue.ServiceAgents;
using BusesDue.ServiceAgents.DataSources;
using BusesDue.ViewModel;
using CommonServiceLocator;
using CalraLor.Library.Common;
using CalraLor.Library.ServiceAgents;
using Firebase;
using Autofac.Extras.CommonServiceLocator;
using BusesDue.Common;

namespace BusesDue.Droid
{
    public class Bootstrap
    {
        public static void Initialize()
        {
            // Setup Autofac
            var buildTarget = new ContainerBuilder();

            // Services are registered against their interfaces, so code that resolves
            // IStorageHelper or IAnalyticsService gets these Android implementations.
            buildTarget.RegisterType<AndroidClientHandlerProvider>()
                       .As<IHttpClientHandlerProvider>().SingleInstance();
            buildTarget.RegisterType<AnalyticsService>().As<IAnalyticsService>().SingleInstance();
            buildTarget.RegisterType<LicenseService>().As<ILicenseService>().SingleInstance();
            buildTarget.RegisterType<AlertService>().As<IAlertService>().SingleInstance();
            buildTarget.RegisterType<StorageService>().As<IStorageHelper>().SingleInstance();

            // BusesDueService and the view models are registered as their own concrete types.
            // Resolving any of them returns the same instance each time, so view model state lasts
            // across pages.
            buildTarget.RegisterType<TflDataSource>().As<IBusesDueServiceDataSource>().SingleInstance();
            buildTarget.RegisterType<BusesDueService>().AsSelf().SingleInstance();

            buildTarget.RegisterType<BusesDueAtStopPageVm>().AsSelf().SingleInstance();
            buildTarget.RegisterType<PremiumPageVm>().AsSelf().SingleInstance();
            buildTarget.RegisterType<BusRoutePageVm>().AsSelf().SingleInstance();
            buildTarget.RegisterType<BusStopsPageVm>().AsSelf().SingleInstance();
            buildTarget.RegisterType<FavouritesPageVm>().AsSelf().SingleInstance();
            buildTarget.RegisterType<JourneyPlannerPageVm>().AsSelf().SingleInstance();
            buildTarget.RegisterType<JourneyPlannerRouteDetailsPageVm>().AsSelf().SingleInstance();
            buildTarget.RegisterType<JourneyPlannerRoutesPageVm>().AsSelf().SingleInstance();
            buildTarget.RegisterType<TransportStatusPageVm>().AsSelf().SingleInstance();

            var container = buildTarget.Build();
            var csl = new AutofacServiceLocator(container);
            // The lambda always returns the one locator built here; calling Initialize again
            // builds a new container and replaces it.
            ServiceLocator.SetLocatorProvider(() => csl);

            //init firebase for analytics
            FirebaseApp.InitializeApp(Android.App.Application.Context);
            // Runs after the locator and Firebase are set up and applies
            // StorageSettingKeys.DefaultValues through the storage service.
            ViewModelLocator._storageService.SetDefaultValues(StorageSettingKeys.DefaultValues);
        }
    }
}
