/*
 * Requests journey options between two places and lists them for the user to pick. LoadJourneys
 * starts a background request unless one is already running. LoadJourneysAsync then fills
 * JourneyList with a JourneyVm for each returned journey and raises OnLoadJourneysComplete, so the
 * view can move on or show an error.
 */
using BusesDue.DataModel;
using BusesDue.ServiceAgents;
using CalraLor.Library.Common;
using CalraLor.Library.ServiceAgents;
using CalraLor.Library.ViewModel;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace BusesDue.ViewModel
{
    public class JourneyPlannerRoutesPageVm : JourneyPlannerVmBase
    {
        public JourneyPlannerRoutesPageVm(BusesDueService busesDueService, IStorageHelper storageHelper, IAnalyticsService analyticsService)
            : base(busesDueService, storageHelper, analyticsService)
        {
            this.JourneyList = new ObservableCollection<JourneyVm>();
        }

        private ObservableCollection<JourneyVm> _journeyList;
        public ObservableCollection<JourneyVm> JourneyList
        {
            get { return _journeyList; }
            set { SetProperty(ref _journeyList, value, () => JourneyList); }
        }

        /// <summary>
        /// The handler receives null after a successful load and the service's friendly error text
        /// after a failure.
        /// </summary>
        public delegate void LoadJourneysComplete(string errorMessage = null);
        public event LoadJourneysComplete OnLoadJourneysComplete;

        public void LoadJourneys(Place from, Place to, List<int> modeOfTransport, bool isDeparting, System.DateTimeOffset dateTimeOffset)
        {
            // A call made while busy is dropped, not queued, so the places and options passed with
            // it are not searched.
            if (!IsBusy)
                LoadJourneysAsync(from, to, modeOfTransport, isDeparting, dateTimeOffset);
        }

        private async void LoadJourneysAsync(Place from, Place to, IEnumerable<int> modeOfTransport, bool isDeparting, System.DateTimeOffset dateTimeOffset)
        {
            StatusMessage = "Planning your journey...";
            IsBusy = true;

            var response = await _busesDueService.GetJourneysAsync(from, to, modeOfTransport, isDeparting, dateTimeOffset);

            // Only Failure is treated as an error. On failure the previous JourneyList is left as it
            // was.
            if (response.Result == CalraLor.Library.ServiceAgents.DataSources.Responses.EnumResponseResult.Failure)
            {
                IsBusy = false;
                StatusMessage = "";
                OnLoadJourneysComplete?.Invoke(response.FriendlyErrorMessage);
                return;
            }

            // Any result other than Failure replaces the list, so a load that returns no journeys
            // leaves JourneyList empty but still reports success.
            JourneyList.Clear();
            foreach (var j in response.Journeys)
                JourneyList.Add(new JourneyVm(j));

            StatusMessage = "Select a journey.";
            IsBusy = false;
            OnLoadJourneysComplete?.Invoke();
        }
    }
}
