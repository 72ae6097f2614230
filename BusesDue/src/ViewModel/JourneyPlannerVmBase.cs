/*
 * Gives the journey planner pages a shared bus service. DataSourceProvider is copied from the
 * service's DataSourceId once, in the constructor, so it does not follow later changes to the
 * service.
 */
using BusesDue.ServiceAgents;
using CalraLor.Library.Common;
using CalraLor.Library.ServiceAgents;

namespace BusesDue.ViewModel
{
    public class JourneyPlannerVmBase : MapPageVmBase
    {
        protected BusesDueService _busesDueService;

        public JourneyPlannerVmBase(BusesDueService busesDueService, IStorageHelper storageHelper, IAnalyticsService analyticsService)
            : base(storageHelper, analyticsService)
        {
            _busesDueService = busesDueService;

            DataSourceProvider = _busesDueService.DataSourceId;
        }

        private string _dataSourceProvider;
        public string DataSourceProvider
        {
            get { return _dataSourceProvider; }
            set { SetProperty(ref _dataSourceProvider, value, () => DataSourceProvider); }
        }

    }
}
