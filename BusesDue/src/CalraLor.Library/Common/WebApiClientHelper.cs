/*
 * Fetches a URL with GET and turns the response body into an object of the requested type with
 * Json.NET. Headers added beforehand are kept in the instance and sent with every later request.
 * Each request builds and disposes its own HttpClient over a handler from GetHandler.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using CommonServiceLocator;
using Newtonsoft.Json;

namespace CalraLor.Library.Common
{
    /// <summary>
    /// Sends GET requests with the added headers through the registered IHttpClientHandlerProvider's
    /// handler, if any, and reads the body as JSON whatever the status code.
    /// </summary>
    public class WebApiClientHelper
    {
        /// <summary>
        /// Keyed by header name, so adding a name again replaces its value instead of sending it
        /// twice.
        /// </summary>
        private readonly Dictionary<string, string> _headers = new Dictionary<string, string>();

        public void AddRequestHeader(string name, string value)
        {
            _headers[name] = value;
        }

        public async Task<T> GetRequest<T>(string url)
        {
            // HttpClient disposes the handler it is given when it is disposed, so a handler from
            // the provider lasts for this one request.
            using (var client = new HttpClient(GetHandler()))
            using (var request = new HttpRequestMessage(HttpMethod.Get, url))
            {
                foreach (var header in _headers)
                    request.Headers.Add(header.Key, header.Value);

                using (var response = await client.SendAsync(request).ConfigureAwait(false))
                {
                    var json = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    return JsonConvert.DeserializeObject<T>(json);
                }
            }
        }

        private static HttpClientHandler GetHandler()
        {
            if (ServiceLocator.IsLocationProviderSet)
            {
                try
                {
                    return ServiceLocator.Current.GetInstance<IHttpClientHandlerProvider>().Get();
                }
                catch (ActivationException)
                {
                }
            }
            return new HttpClientHandler();
        }
    }
}
