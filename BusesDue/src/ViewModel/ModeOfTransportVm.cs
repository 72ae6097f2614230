/*
 * Bindable mode-of-transport choice: Id and Name are copied from the data model, and IsChecked is
 * set by JourneyPlannerPageVm.Load and read by IsValid.
 */
using CalraLor.Library.ViewModel;

namespace BusesDue.ViewModel
{
    public class ModeOfTransportVm : PropertyChangedBase
    {
        public ModeOfTransportVm(DataModel.ModeOfTransport modeOfTransport)
        {
            this.Id = modeOfTransport.Id;
            this.Name = modeOfTransport.Name;
        }

        public int Id { get; set; }
        public string Name { get; set; }

        private bool _isChecked;
        public bool IsChecked
        {
            get { return _isChecked; }
            set { SetProperty(ref _isChecked, value, () => IsChecked); }
        }
    }
}
