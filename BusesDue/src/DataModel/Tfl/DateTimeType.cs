/*
 * Tells whether a journey time is for arriving or departing.
 */
namespace BusesDue.DataModel.Tfl
{
    public enum DateTimeType
    {
        Arriving,
        Departing
    }
}
