/*
 * Analytics contract: events with an optional label and value, exceptions by description or
 * object, screen views and the app version.
 */
using System;

namespace CalraLor.Library.ServiceAgents
{
    public interface IAnalyticsService
    {
        void SendEvent(string category, string action, string label = null, long value = 0);
        void SendException(string description, bool isFatal = false);
        void SendException(Exception exception);
        void SendView(string screenName);
        void SetAppVersion(string versionNumber);
    }
}
