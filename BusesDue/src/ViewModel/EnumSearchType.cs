/*
 * Kinds of search: by address, by route or by bus stop code.
 */
namespace BusesDue.ViewModel
{
    public enum EnumSearchType
    {
        Address,
        Route,
        BusStopCode
    }
}
