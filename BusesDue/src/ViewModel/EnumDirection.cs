/*
 * Two-value direction choice, From or To, for the view model.
 */
namespace BusesDue.ViewModel
{
    public enum EnumDirection
    {
        From,
        To
    }
}
