/*
 * Adapts the journey planner page view model for stop and station searches. The same search screen
 * can then query stops, list the matches and return the selection to the page.
 */
using System.Collections.Generic;
using System.Linq;
using BusesDue.DataModel;

namespace BusesDue.ViewModel
{
    public class JourneyPlannerStopAdapterVm : JourneyPlannerVmAdapterBase
    {
        public JourneyPlannerStopAdapterVm(JourneyPlannerPageVm vm) : base(vm)
        { }

        public override string QueryHint => " Enter Stop or Station";

        /// <summary>
        /// Each read builds a fresh list copy of the page model's stop results.
        /// </summary>
        public override List<SearchResult> SearchResultList => _vm.StopSearchResultList.ToList();

        public override void SetResult(SearchResult result)
        {
            _vm.SetStop(result);
        }

        public override void Search(string query, bool forceSearch)
        {
            _vm.SearchStop(query, forceSearch);
        }
    }
}
