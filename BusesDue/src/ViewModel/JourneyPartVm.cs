/*
 * Wraps the journey data model for display. Each JourneyPart becomes a JourneyPartVm whose From
 * and To are PointVm copies of its JPPoint ends, and each SelectPoint becomes a SelectPointVm
 * holding its name and id. Values are copied once in the constructors, so later reassignments on
 * the data model objects do not reach these view models.
 */
using BusesDue.DataModel;
using CalraLor.Library.ViewModel;

namespace BusesDue.ViewModel
{
    public class JourneyPartVm : PropertyChangedBase
    {
        /// <summary>
        /// Creates empty points so bindings to From and To start with non-null objects.
        /// </summary>
        public JourneyPartVm()
        {
            this.From = new PointVm();
            this.To = new PointVm();
        }

        /// <summary>
        /// jp and both of its end points must be non-null, because the PointVm constructor reads
        /// each end.
        /// </summary>
        public JourneyPartVm(JourneyPart jp)
        {
            this.From = new PointVm(jp.From);
            this.To = new PointVm(jp.To);
            this.Duration = jp.Duration;
            this.Description = jp.Description;

            this.MOTType = jp.MOTType;

            this.MOTName = jp.MOTName;
            this.MOTDestination = jp.MOTDestination;
            this.MOT_Type = jp.MOT_Type;
        }

        public PointVm From { get; set; }
        public PointVm To { get; set; }
        public string Duration { get; set; }
        public string Description { get; set; }

        private int? _mOTType;
        /// <summary>
        /// Only this property raises change notifications through SetProperty; the others in the
        /// class are plain auto-properties.
        /// </summary>
        public int? MOTType
        {
            get { return _mOTType; }
            set { SetProperty(ref _mOTType, value, () => MOTType); }
        }

        public string MOTName { get; set; }
        public string MOTDestination { get; set; }
        public int? MOT_Type { get; set; }
    }

    public class PointVm
    {
        public PointVm()
        {

        }

        public PointVm(JPPoint jPPoint)
        {
            this.Name = jPPoint.Name;
            this.PlatformName = jPPoint.PlatformName;
            this.Time = jPPoint.Time;
            this.PointId = jPPoint.PointId;
        }

        public string Name { get; set; }
        public string PlatformName { get; set; }
        public string Time { get; set; }
        public string PointId { get; set; }
    }

    public class SelectPointVm
    {
        public SelectPointVm()
        {

        }

        public SelectPointVm(SelectPoint sp)
        {
            this.Name = sp.Name;
            this.Id = sp.Id;
        }

        public string Name { get; set; }
        public string Id { get; set; }
    }
}
