/*
 * Forwards analytics events to the injected IAnalyticsLogger. The enum overload converts through
 * ToString and calls the string overload, so AnalyticsEventType.ScreenVisited is sent as
 * "ScreenVisited".
 */
using System.Collections.Generic;
using Priderel.Shared.Mobile.Framework.EventTracker.Enums;
using Priderel.Shared.Mobile.Framework.Logging;

namespace Priderel.Shared.Mobile.Framework.EventTracker
{
    public interface IEventTrackerService
    {
        /// <summary>
        /// Properties may be omitted; null is passed on to the logger unchanged.
        /// </summary>
        void SendEvent(AnalyticsEventType eventType, Dictionary<string, string> properties = null);

        void SendEvent(string eventName, Dictionary<string, string> properties = null);
    }

    /// <summary>
    /// Sends named events, with optional properties, to the analytics service.
    /// </summary>
    public class EventTrackerService : IEventTrackerService
    {
        private readonly IAnalyticsLogger _analyticsLogger;

        public EventTrackerService(IAnalyticsLogger analyticsLogger)
        {
            _analyticsLogger = analyticsLogger;
        }

        public void SendEvent(AnalyticsEventType eventType, Dictionary<string, string> properties = null) =>
            SendEvent(eventType.ToString(), properties);

        /// <summary>
        /// Both overloads end here, so every event reaches LogEvent.
        /// </summary>
        public void SendEvent(string eventName, Dictionary<string, string> properties = null) =>
            _analyticsLogger.LogEvent(eventName, properties);
    }
}
