using CalraLor.Library.ServiceAgents;

namespace CalraLor.Library.ViewModel
{
    /// <summary>
    /// Base of the page view models: busy state, status text and loaded flag. A child view model
    /// made with a parent shows its busy state on the parent too.
    /// </summary>
    public class ViewModelBase : PropertyChangedBase
    {
        protected readonly IAnalyticsService _analyticsService;
        private readonly ViewModelBase _parent;
        protected string _statusMessage;
        private bool _isBusy;

        public ViewModelBase(IAnalyticsService analyticsService)
        {
            _analyticsService = analyticsService;
        }

        public ViewModelBase(ViewModelBase parent, IAnalyticsService analyticsService) : this(analyticsService)
        {
            _parent = parent;
        }

        public bool IsBusy
        {
            get => _isBusy;
            set => SetProperty(ref _isBusy, value, () => IsBusy);
        }

        public bool Loaded { get; set; }

        public virtual string StatusMessage
        {
            get => _statusMessage;
            set => SetProperty(ref _statusMessage, value, () => StatusMessage);
        }

        public void SetIsBusy(bool isBusy)
        {
            IsBusy = isBusy;
            _parent?.SetIsBusy(isBusy);
        }
    }
}
