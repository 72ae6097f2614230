/*
 * Wraps a bus stop record in a bindable view model. The record constructor copies a BusStop's
 * fields into properties whose setters go through the base class's SetProperty. It adds a display
 * name that prefers the custom name, and a route summary string for the UI.
 */
using System;
using System.Collections.ObjectModel;
using BusesDue.DataModel;
using CalraLor.Library.ServiceAgents;
using CalraLor.Library.ViewModel;

namespace BusesDue.ViewModel
{
    public class BusStopVm : ViewModelBase, IBusStop
    {
        private int _code;
        private string _naptanId;
        private string _name;
        private string _customName;
        private string _letter;
        private ObservableCollection<string> _busRouteList;

        public BusStopVm(IAnalyticsService analyticsService)
            : base(analyticsService)
        {
            // Starts with an empty route list, so BusesCalling yields an empty string rather than
            // failing.
            BusRouteList = new ObservableCollection<string>();
        }

        public BusStopVm(BusStop bs, IAnalyticsService analyticsService)
            : base(analyticsService)
        {
            Code = bs.Code;
            NaptanId = bs.NaptanId;
            Name = bs.Name;
            // A blank custom name is replaced by the stop's own name. For example, Name "High
            // Street" with CustomName null gives CustomName "High Street".
            CustomName = string.IsNullOrWhiteSpace(bs.CustomName) ? bs.Name : bs.CustomName;
            Letter = bs.Letter;
            // Copies the routes into a new collection; bs.BusRouteList must not be null, or the
            // collection constructor throws.
            BusRouteList = new ObservableCollection<string>(bs.BusRouteList);
            Towards = bs.Towards;
        }

        public int Code
        {
            get => _code;
            set => SetProperty(ref _code, value, () => Code);
        }

        public string NaptanId
        {
            get => _naptanId;
            set => SetProperty(ref _naptanId, value, () => NaptanId);
        }

        public string Name
        {
            // Falls back to the stored name only when the custom name is null, empty or
            // whitespace.
            get => !string.IsNullOrWhiteSpace(_customName) ? _customName : _name;
            set => SetProperty(ref _name, value, () => Name);
        }

        public string CustomName
        {
            get => _customName;
            set
            {
                SetProperty(ref _customName, value, () => CustomName);
                // Name's getter reads _customName, so bindings to Name are told to refresh as
                // well.
                RaisePropertyChanged("Name");
            }
        }

        public string Letter
        {
            get => _letter;
            set => SetProperty(ref _letter, value, () => Letter);
        }

        public ObservableCollection<string> BusRouteList
        {
            get => _busRouteList;
            set => SetProperty(ref _busRouteList, value, () => BusRouteList);
        }

        /// <summary>
        /// Joins and upper-cases the routes; for example, ["n8", "73"] becomes "N8, 73".
        /// </summary>
        public string BusesCalling => string.Join(", ", BusRouteList).ToUpper();

        private string _towards;
        public string Towards
        {
            get => _towards;
            set => SetProperty(ref _towards, value, () => Towards);
        }
    }
}
