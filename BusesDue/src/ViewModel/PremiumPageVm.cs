/*
 * Declares a view model with no members of its own, whose constructor only passes the analytics
 * service to ViewModelBase.
 */
using CalraLor.Library.ServiceAgents;
using CalraLor.Library.ViewModel;

namespace BusesDue.ViewModel
{
    public class PremiumPageVm : ViewModelBase
    {
        #region Constructor

        public PremiumPageVm(IAnalyticsService analyticsService) : base(analyticsService)
        {
        }

        #endregion Constructor
    }
}
