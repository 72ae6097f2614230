using BusesDue.DataModel;
using CalraLor.Library.ViewModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BusesDue.ViewModel
{
    /// <summary>
    /// Encapsulates the view model for a Bus Stop
    /// </summary>
    public class BusStopMarkerControlVm : ViewModelBase, IBusStop
    {
        #region Private Properties

        /// <summary>
        /// Backing field for Heading.
        /// </summary>
        private double? _heading;

        /// <summary>
        /// Backing field for ShowStick.
        /// </summary>
        private bool _showStick;

        #endregion Private Properties

        #region Public Properties

        /// <summary>
        /// Gets or sets the bus stop code.
        /// </summary>
        public int Code { get; set; }

        /// <summary>
        /// Gets or sets the NaPTAN ID.
        /// </summary>
        public string NaptanId { get; set; }

        /// <summary>
        /// Gets or sets the bus stop name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the bus stop letter.
        /// </summary>
        public string Letter { get; set; }

        /// <summary>
        /// Gets buses calling.
        /// </summary>
        public string BusesCalling { get; }

        /// <summary>
        /// Gets or sets the direction the bus stop serves.
        /// </summary>
        public string Towards { get; set; }

        /// <summary>
        /// Gets the lat,lon string.
        /// </summary>
        public string LatLon => $"{Latitude},{Longitude}";

        /// <summary>
        /// Gets or sets the latitude.
        /// </summary>
        public double Latitude { get; set; }

        /// <summary>
        /// Gets or sets the longitude.
        /// </summary>
        public double Longitude { get; set; }

        /// <summary>
        /// Gets or sets the direction the bus stop is heading.
        /// </summary>
        public double? Direction { get; set; }

        /// <summary>
        /// Gets or sets the position of bus stop in bus routes bus stop list.
        /// </summary>
        public int Index { get; set; }

        /// <summary>
        /// Gets or sets the heading for use on the map.
        /// </summary>
        public double? Heading
        {
            get
            {
                return _heading;
            }

            set
            {
                // The stored heading is Direction minus the given value, not the value itself; for
                // example Direction 90 and value 30 store 60. If either is null the heading is
                // null.
                double? newHeading = Direction == null || value == null ? null : Direction - value;
                SetProperty(ref _heading, newHeading, () => Heading);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to display the stick on the map.
        /// </summary>
        public bool ShowStick
        {
            get
            {
                return _showStick;
            }

            set
            {
                SetProperty(ref _showStick, value, () => ShowStick);
            }
        }

        #endregion Public Properties

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="BusStopMarkerControlVm"/> class.
        /// </summary>
        public BusStopMarkerControlVm() : base(null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BusStopMarkerControlVm"/> class.
        /// </summary>
        /// <param name="busStop">Bus stop information object.</param>
        /// <param name="showStick">Show the stick marker.</param>
        public BusStopMarkerControlVm(BusStop busStop, bool showStick = true) : base(null)
        {
            // Name, Letter and BusesCalling are upper-cased and Name and Letter have null turned
            // into an empty string; Towards is copied as it stands.
            Code = busStop.Code;
            NaptanId = busStop.NaptanId;
            Name = (busStop.Name ?? "").ToUpper();
            Letter = (busStop.Letter ?? "").ToUpper();
            // Joins route names with ", ", so routes "a" and "b" give "A, B".
            BusesCalling = ((string.Join(", ", busStop.BusRouteList)).ToUpper());
            Towards = busStop.Towards;
            Latitude = busStop.Latitude;
            Longitude = busStop.Longitude;
            Direction = busStop.Direction;
            // Assigns 0 after Direction is set, so Heading starts equal to Direction, or null when
            // Direction is null.
            Heading = 0;
            ShowStick = showStick;
        }
        #endregion Constructors

        #region Overridden Methods
        /// <summary>
        /// Overrides object Equals() to allow for a comparison of two bus stops.
        /// </summary>
        /// <param name="obj">Object to be compared with this item.</param>
        /// <returns>True if object if the same as this item.</returns>
        public override bool Equals(object obj)
        {
            if (!(obj is BusStopMarkerControlVm otherInstance))
            {
                return false;
            }

            // Two stops are equal when their NaptanIds match; Code is not compared.
            return string.Equals(otherInstance.NaptanId, NaptanId);
        }

        /// <summary>
        /// Overrides object GetHashCode() to provide a hash code based on NaptanId, which Equals compares.
        /// </summary>
        /// <returns>Hash code for this object.</returns>
        public override int GetHashCode()
        {
            int hashCode = 323592378;
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(NaptanId);
            return hashCode;
        }
        #endregion Overridden Methods
    }
}
