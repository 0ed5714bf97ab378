/*
 * Logging contract for named events with string properties, and for exceptions with or without
 * them.
 */
using System;
using System.Collections.Generic;

namespace Priderel.Shared.Mobile.Framework.Logging
{
    public interface IAnalyticsLogger
    {
        void LogEvent(string eventName, IDictionary<string, string> parameters);

        void LogException(Exception exception);

        void LogException(Exception exception, IDictionary<string, string> parameters);
    }
}
