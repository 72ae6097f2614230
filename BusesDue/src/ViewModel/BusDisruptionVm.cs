namespace BusesDue.ViewModel
{
    /// <summary>
    /// Enapsulates data to display a bus disruption.
    /// </summary>
    public class BusDisruptionVm : BusInfoVmBase
    {
        /// <summary>
        /// Gets or sets the expected bus disruption message.
        /// </summary>
        public string DisruptionMessage { get; set; }
    }
}
