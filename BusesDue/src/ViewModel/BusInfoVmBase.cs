namespace BusesDue.ViewModel
{
    /// <summary>
    /// Encapsulates data to display a bus route and destination.
    /// </summary>
    public class BusInfoVmBase : CalraLor.Library.ViewModel.PropertyChangedBase
    {
        #region Private Properties

        /// <summary>
        /// Backing variable for Highlight
        /// </summary>
        private bool _highlight;

        #endregion Private Properties

        #region Public Properties

        /// <summary>
        /// Gets or sets the bus route.
        /// </summary>
        public string Route { get; set; }

        /// <summary>
        /// Gets or sets the text stating the bus destination.
        /// </summary>
        public string To { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the to be displayed as highlighted.
        /// </summary>
        public bool Highlight
        {
            get
            {
                return _highlight;
            }
            set
            {
                // Raises a change notification so a bound view can redraw the highlight.
                SetProperty(ref _highlight, value, () => Highlight);
            }
        }

        #endregion Public Properties
    }
}
