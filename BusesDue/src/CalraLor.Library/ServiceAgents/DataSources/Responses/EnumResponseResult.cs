/*
 * Two-valued outcome of a data-source response: success or failure.
 */
namespace CalraLor.Library.ServiceAgents.DataSources.Responses
{
    public enum EnumResponseResult
    {
        Success,
        Failure
    }
}
