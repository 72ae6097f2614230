/*
 * Wraps a Journey for display, turning each JourneyPart into a JourneyPartVm and exposing the
 * start and end points of the whole trip.
 */
using BusesDue.DataModel;
using CalraLor.Library.ViewModel;
using System.Collections.Generic;
using System.Linq;

namespace BusesDue.ViewModel
{
    public class JourneyVm : PropertyChangedBase
    {
        public JourneyVm()
        {
            JourneyParts = new List<JourneyPartVm>();
        }

        public JourneyVm(Journey j)
        {
            this.Duration = j.Duration;
            this.JourneyParts = j.JourneyParts.Select(jp => new JourneyPartVm(jp)).ToList();

            this.FareCost = j.FareCost;
            this.FareCostFrom = j.FareCostFrom;
        }

        /// <summary>
        /// First() throws InvalidOperationException on an empty list, as after the parameterless
        /// constructor, so From, To and JourneyPartsEnd all need at least one part.
        /// </summary>
        public PointVm From
        {
            get { return JourneyParts.First().From; }
        }

        public PointVm To
        {
            get { return JourneyParts.Last().To; }
        }

        public string Duration { get; set; }

        public string FareCost { get; set; }

        public string FareCostFrom { get; set; }

        private List<JourneyPartVm> _journeyParts;
        public List<JourneyPartVm> JourneyParts
        {
            get { return _journeyParts; }
            set { SetProperty(ref _journeyParts, value, () => JourneyParts); }
        }

        public JourneyPartVm JourneyPartsEnd
        {
            get { return JourneyParts.Last(); }
        }
    }
}
