/*
 * Shows a short or a longer-lived toast message to the user.
 */
namespace BusesDue.ServiceAgents
{
    public interface IAlertService
    {
        void ShowToastShort(string message);
        void ShowToastLong(string message);
    }
}
