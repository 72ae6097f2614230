/*
 * Gives the journey planner search adapters a common shape: a hint, a result list, a search call
 * and a selection call. It also relays the page model's search-complete notification to whoever
 * listens on the adapter.
 */
using System;
using System.Collections.Generic;
using BusesDue.DataModel;

namespace BusesDue.ViewModel
{
    public abstract class JourneyPlannerVmAdapterBase
    {
        protected JourneyPlannerPageVm _vm;

        public abstract string QueryHint { get; }

        public abstract List<SearchResult> SearchResultList { get; }

        public abstract void SetResult(SearchResult result);

        public abstract void Search(string query, bool forceSearch);

        /// <summary>
        /// A plain settable Action, so assigning it replaces any earlier listener.
        /// </summary>
        public Action OnSearchComplete { get; set; }

        protected JourneyPlannerVmAdapterBase(JourneyPlannerPageVm vm)
        {
            _vm = vm;
            // Subscribing here makes every adapter relay each completed search on this page model,
            // whichever adapter started it.
            _vm.OnSearchComplete += _vm_OnSearchComplete;
        }

        private void _vm_OnSearchComplete()
        {
            OnSearchComplete?.Invoke();
        }
    }
}
