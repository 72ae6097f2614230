/*
 * Supplies a new HttpClientHandler with default settings every time Get is called.
 */
using CalraLor.Library.Common;
using System.Net.Http;

namespace BusesDue.Droid.Common
{
    public class AndroidClientHandlerProvider : IHttpClientHandlerProvider
    {
        public HttpClientHandler Get()
        {
            var handler = new HttpClientHandler();
            return handler;
        }
    }
}
