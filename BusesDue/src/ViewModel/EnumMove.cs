/*
 * Direction of a move, Up or Down, for the view model.
 */
namespace BusesDue.ViewModel
{
    public enum EnumMove
    {
        Up,
        Down
    }
}
