using System.Collections.Generic;

namespace CalraLor.Library.ServiceAgents.DataSources.Responses
{
    /// <summary>
    /// Outcome of a server call. Message and ModelState (key to messages) come from the server's
    /// error body; FriendlyErrorMessage is what the user is shown.
    /// </summary>
    public class ResponseBase
    {
        public EnumResponseResult Result { get; set; }
        public string FriendlyErrorMessage { get; set; }
        public string Message { get; set; }
        public Dictionary<string, List<string>> ModelState { get; set; }
    }
}
