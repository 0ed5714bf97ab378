/*
 * Forwards events and handled exceptions to App Center Analytics and Crashes, implementing the
 * logging interface with no state of its own.
 */
using System;
using System.Collections.Generic;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;

namespace Priderel.Shared.Mobile.Framework.Logging
{
    public class AnalyticsLogger : IAnalyticsLogger
    {
        public void LogEvent(string eventName, IDictionary<string, string> parameters)
        {
            Analytics.TrackEvent(eventName, parameters);
        }

        public void LogException(Exception exception)
        {
            // Sends the error with no properties and an empty attachment list.
            Crashes.TrackError(exception, null, Array.Empty<ErrorAttachmentLog>());
        }

        public void LogException(Exception exception, IDictionary<string, string> parameters)
        {
            // Same report, with the given properties attached.
            Crashes.TrackError(exception, parameters, Array.Empty<ErrorAttachmentLog>());
        }
    }
}
