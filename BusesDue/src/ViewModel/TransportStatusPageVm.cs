/*
 * Loads two separate sets of line statuses, current and weekend, through
 * BusesDueService.LoadLineStatuses with false or true. Each set has its own busy flag, dictionary
 * and completion event, so both loads can run at the same time. Both loads share StatusMessage, so
 * whichever finishes first clears it while the other may still be running. On failure, a
 * dictionary keeps its previous contents and the event carries the response's friendly error text.
 * On success, the dictionary is refilled in place and the event is raised without a message.
 */
using BusesDue.DataModel;
using BusesDue.ServiceAgents;
using CalraLor.Library.ServiceAgents;
using CalraLor.Library.ViewModel;
using System.Collections.Generic;

namespace BusesDue.ViewModel
{
    public class TransportStatusPageVm : ViewModelBase
    {
        private Dictionary<string, List<LineStatus>> _lineStatusesNow;
        private Dictionary<string, List<LineStatus>> _lineStatusesWeekend;

        private bool _isBusyNow;
        private bool _isBusyWeekend;

        protected BusesDueService _busesDueService;

        public TransportStatusPageVm(BusesDueService busesDueService, IAnalyticsService analyticsService)
            : base(analyticsService)
        {
            _busesDueService = busesDueService;

            // Created empty so the view can read both dictionaries before any load finishes.
            LineStatusesNow = new Dictionary<string, List<LineStatus>>();
            LineStatusesWeekend = new Dictionary<string, List<LineStatus>>();
        }

        public virtual bool IsBusyNow
        {
            get => _isBusyNow;
            set => SetProperty(ref _isBusyNow, value, () => IsBusyNow);
        }

        public virtual bool IsBusyWeekend
        {
            get => _isBusyWeekend;
            set => SetProperty(ref _isBusyWeekend, value, () => IsBusyWeekend);
        }

        /// <summary>
        /// A null errorMessage means the load succeeded; a failed load passes the response's
        /// friendly error text.
        /// </summary>
        public delegate void LineStatusesNowComplete(string errorMessage = null);
        public event LineStatusesNowComplete OnLineStatusesNowComplete;

        public Dictionary<string, List<LineStatus>> LineStatusesNow
        {
            get => _lineStatusesNow;
            set => SetProperty(ref _lineStatusesNow, value, () => LineStatusesNow);
        }

        public void LoadLineStatusesNow()
        {
            // Guard against overlapping loads. IsBusyNow is set before the first await, so by the
            // time the async method returns here, the flag is already true and repeat calls are
            // dropped.
            if (IsBusyNow)
                return;

            LoadLineStatusesNowAsync();
        }

        private async void LoadLineStatusesNowAsync()
        {
            StatusMessage = "Loading line statuses...";

            IsBusyNow = true;
            var response = await _busesDueService.LoadLineStatuses(false);

            if (response.Result == CalraLor.Library.ServiceAgents.DataSources.Responses.EnumResponseResult.Failure)
            {
                IsBusyNow = false;
                StatusMessage = "";
                OnLineStatusesNowComplete?.Invoke(response.FriendlyErrorMessage);
                return;
            }

            // The dictionary is refilled in place rather than replaced, so the property setter's
            // change notification does not fire. Views learn of the new data through the
            // completion event.
            LineStatusesNow.Clear();
            foreach (var s in response.LineStatuses)
                LineStatusesNow.Add(s.Key, s.Value);

            StatusMessage = "";
            // Busy is lowered before the event is raised, so a handler can start another load
            // straight away.
            IsBusyNow = false;
            OnLineStatusesNowComplete?.Invoke();
        }

        public delegate void LineStatusesWeekendComplete(string errorMessage = null);
        public event LineStatusesWeekendComplete OnLineStatusesWeekendComplete;

        public Dictionary<string, List<LineStatus>> LineStatusesWeekend
        {
            get => _lineStatusesWeekend;
            set => SetProperty(ref _lineStatusesWeekend, value, () => LineStatusesWeekend);
        }

        public void LoadLineStatusesWeekend()
        {
            if (IsBusyWeekend)
                return;

            LoadLineStatusesWeekendAsync();
        }

        /// <summary>
        /// This mirrors the current-status load, except that it passes true and uses the weekend
        /// flag, dictionary and event.
        /// </summary>
        private async void LoadLineStatusesWeekendAsync()
        {
            StatusMessage = "Loading line statuses...";

            IsBusyWeekend = true;
            var response = await _busesDueService.LoadLineStatuses(true);

            if (response.Result == CalraLor.Library.ServiceAgents.DataSources.Responses.EnumResponseResult.Failure)
            {
                IsBusyWeekend = false;
                StatusMessage = "";
                OnLineStatusesWeekendComplete?.Invoke(response.FriendlyErrorMessage);
                return;
            }

            // As with the current statuses, the same instance is cleared and refilled, and only
            // the completion event signals the change.
            LineStatusesWeekend.Clear();
            foreach (var s in response.LineStatuses)
                LineStatusesWeekend.Add(s.Key, s.Value);

            StatusMessage = "";
            IsBusyWeekend = false;
            OnLineStatusesWeekendComplete?.Invoke();
        }
    }
}
