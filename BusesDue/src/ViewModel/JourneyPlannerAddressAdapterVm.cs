/*
 * Adapts the journey planner page view model for address searches. A shared search screen can then
 * query addresses or postcodes, list the results and pass the chosen one back.
 */
using System.Collections.Generic;
using System.Linq;
using BusesDue.DataModel;

namespace BusesDue.ViewModel
{
    public class JourneyPlannerAddressAdapterVm : JourneyPlannerVmAdapterBase
    {
        public JourneyPlannerAddressAdapterVm(JourneyPlannerPageVm vm) : base(vm)
        {}

        public override string QueryHint => " Enter Address or Postcode";

        /// <summary>
        /// ToList returns a new list on each read, so callers cannot change the page model's
        /// collection through it.
        /// </summary>
        public override List<SearchResult> SearchResultList => _vm.AddressSearchResultList.ToList();

        public override void SetResult(SearchResult result)
        {
            _vm.SetAddress(result);
        }

        public override void Search(string query, bool forceSearch)
        {
            _vm.SearchAddress(query, forceSearch);
        }
    }
}
