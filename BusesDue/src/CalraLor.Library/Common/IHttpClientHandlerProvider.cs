using System.Net.Http;

namespace CalraLor.Library.Common
{
    /// <summary>
    /// Gives the platform's handler for WebApiClientHelper's requests.
    /// </summary>
    public interface IHttpClientHandlerProvider
    {
        HttpClientHandler Get();
    }
}
