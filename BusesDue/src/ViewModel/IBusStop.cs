/*
 * Bus stop shape for the view model; BusesCalling is read-only, every other member settable.
 */
namespace BusesDue.ViewModel
{
    public interface IBusStop
    {
        int Code { get; set; }
        string Letter { get; set; }
        string Name { get; set; }
        string NaptanId { get; set; }
        string BusesCalling { get; }
        string Towards { get; set; }
    }
}
