/*
 * Shows one journey the user picked from the routes list: Load stores the given JourneyVm for
 * binding and clears the status message, without calling the service.
 */
using BusesDue.ServiceAgents;
using CalraLor.Library.Common;
using CalraLor.Library.ServiceAgents;
using CalraLor.Library.ViewModel;

namespace BusesDue.ViewModel
{
    public class JourneyPlannerRouteDetailsPageVm : JourneyPlannerVmBase
    {
        public JourneyPlannerRouteDetailsPageVm(BusesDueService busesDueService, IStorageHelper storageHelper, IAnalyticsService analyticsService)
            : base(busesDueService, storageHelper, analyticsService)
        {
        }

        private JourneyVm _journey;
        public JourneyVm Journey
        {
            get { return _journey; }
            set { SetProperty(ref _journey, value, () => Journey); }
        }

        public void Load(JourneyVm journey)
        {
            Journey = journey;

            StatusMessage = "";
        }
    }
}
