using System;

namespace BusesDue.ViewModel
{
    /// <summary>
    /// Enapsulates data to display a bus arrival.
    /// </summary>
    public class BusArrivalVm : BusInfoVmBase
    {
        #region Public Properties

        /// <summary>
        /// Gets the text showing the expected seconds/mins until bus due.
        /// </summary>
        public string DueText { get { return DueText1 + DueText2; } }

        /// <summary>
        /// Gets or sets the text showing the number of mins to bus.
        /// </summary>
        public string DueText1 { get; set; }

        /// <summary>
        /// Gets or sets the text showing the number of mins to bus.
        /// </summary>
        public string DueText2 { get; set; }

        /// <summary>
        /// Gets or sets the number of minutes until bus is due.
        /// </summary>
        public double MinsDue { get; set; }

        /// <summary>
        /// Gets or sets the time until bus is due.
        /// </summary>
        public TimeSpan TimeSpanDue { get; internal set; }

        #endregion Public Properties
    }
}
