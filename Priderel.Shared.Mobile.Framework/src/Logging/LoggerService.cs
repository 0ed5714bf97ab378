using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace Priderel.Shared.Mobile.Framework.Logging
{
    public interface ILogger
    {
        void Error(string message, Exception exception = null);
    }

    public interface ILoggerService
    {
        /// <summary>
        /// One logger per name; asking again for a name returns the same logger.
        /// </summary>
        ILogger GetLogger(string name);
    }

    /// <summary>
    /// Reports errors to the analytics service under the logger's name: with an exception as a
    /// tracked error, without one as an "Error" event.
    /// </summary>
    public class Logger : ILogger
    {
        private readonly string _name;
        private readonly IAnalyticsLogger _analyticsLogger;

        public Logger(string name, IAnalyticsLogger analyticsLogger)
        {
            _name = name;
            _analyticsLogger = analyticsLogger;
        }

        public void Error(string message, Exception exception = null)
        {
            var properties = new Dictionary<string, string> { ["Logger"] = _name, ["Message"] = message };
            if (exception == null)
                _analyticsLogger.LogEvent("Error", properties);
            else
                _analyticsLogger.LogException(exception, properties);
        }
    }

    public class LoggerService : ILoggerService
    {
        private readonly ConcurrentDictionary<string, ILogger> _loggers = new ConcurrentDictionary<string, ILogger>();
        private readonly IAnalyticsLogger _analyticsLogger;

        public LoggerService(IAnalyticsLogger analyticsLogger)
        {
            _analyticsLogger = analyticsLogger;
        }

        public ILogger GetLogger(string name) => _loggers.GetOrAdd(name, n => new Logger(n, _analyticsLogger));
    }
}
