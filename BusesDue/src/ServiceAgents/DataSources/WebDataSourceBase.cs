/*
 * Sends GET requests for the data sources and folds every outcome into a ResponseBase-derived
 * reply, so callers read Result and FriendlyErrorMessage instead of catching exceptions. Each call
 * builds its own WebApiClientHelper and stamps it with time-based headers. A returned reply is
 * then classified by its ModelState and Message. Timeouts, connection problems and other
 * exceptions become failure replies, created through the new() constraint with a fixed message
 * each.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using CalraLor.Library.Common;
using CalraLor.Library.ServiceAgents;
using CalraLor.Library.ServiceAgents.DataSources.Responses;

namespace BusesDue.ServiceAgents.DataSources
{
    public class WebDataSourceBase
    {
        /// <summary>
        /// GetAsync uses it to report unexpected exceptions. It is protected, so derived sources
        /// can also reach it.
        /// </summary>
        protected IAnalyticsService _analyticsService;

        public WebDataSourceBase(IAnalyticsService analyticsService)
        {
            _analyticsService = analyticsService;
        }

        /// <summary>
        /// Read from the BUSESDUE_API_URL environment variable on every access, with a fixed
        /// fallback when the variable is unset, so a change takes effect on the next request.
        /// </summary>
        public string BaseUrl => Environment.GetEnvironmentVariable("BUSESDUE_API_URL") ?? "https://api.example/BusesDueWebAPI_Test";

        public async Task<T> GetAsync<T>(string url) where T : ResponseBase, new()
        {
            try
            {
                WebApiClientHelper webApiClientHelper = new WebApiClientHelper();
                // One tick value feeds both the ts and an headers, so the two always agree within
                // a request.
                var ticks = DateTime.Now.Ticks.ToString();
                webApiClientHelper.AddRequestHeader("ts", ticks);
                webApiClientHelper.AddRequestHeader("an", $"BusesDue{ticks}");
                webApiClientHelper.AddRequestHeader("version", "1");
                // ConfigureAwait(false) lets the rest of the method run without returning to the
                // caller's context, which nothing below needs.
                T response = await webApiClientHelper.GetRequest<T>(url).ConfigureAwait(false);
                // A FriendlyErrorMessage entry in ModelState is checked first and wins over
                // Message, with its values joined one per line. A non-blank Message alone gives
                // only a generic text, and a reply with neither counts as Success.
                if (response.ModelState != null && response.ModelState.ContainsKey("FriendlyErrorMessage"))
                {
                    response.Result = CalraLor.Library.ServiceAgents.DataSources.Responses.EnumResponseResult.Failure;
                    response.FriendlyErrorMessage = string.Join(Environment.NewLine, response.ModelState["FriendlyErrorMessage"]);
                }
                else if (!string.IsNullOrWhiteSpace(response.Message))
                {
                    response.Result = CalraLor.Library.ServiceAgents.DataSources.Responses.EnumResponseResult.Failure;
                    response.FriendlyErrorMessage = "An error has occured.";
                }
                else
                {
                    response.Result = CalraLor.Library.ServiceAgents.DataSources.Responses.EnumResponseResult.Success;
                }
                return response;
            }
            catch (TaskCanceledException)
            {
                return new T { Result = CalraLor.Library.ServiceAgents.DataSources.Responses.EnumResponseResult.Failure, FriendlyErrorMessage = "Timeout connecting to server." };
            }
            catch (HttpRequestException)
            {
                return new T { Result = CalraLor.Library.ServiceAgents.DataSources.Responses.EnumResponseResult.Failure, FriendlyErrorMessage = "Problem connecting to server." };
            }
            catch (Exception ex)
            {
                // Only the unexpected case is sent to the analytics service, with the method name
                // put before the exception message.
                _analyticsService.SendException("WebDataSourceBase.GetAsync - " + ex.Message, false);
                return new T { Result = CalraLor.Library.ServiceAgents.DataSources.Responses.EnumResponseResult.Failure, FriendlyErrorMessage = "Unexpected error, please contact us." };
            }
        }
    }
}
