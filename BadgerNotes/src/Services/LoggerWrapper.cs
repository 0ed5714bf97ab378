/*
 * Adapts the Microsoft.Extensions.Logging ILogger interface to the app's log service. Trace, debug
 * and information messages go to the console, and warning, error and critical messages go to
 * LogExceptionAsync.
 */
using BadgerNotes.Services.Interfaces;
using Microsoft.Extensions.Logging;
using System;

namespace BadgerNotes.Services
{
    public class LoggerWrapper : ILogger
    {
        private readonly ILogService _logService;

        public LoggerWrapper(ILogService logService)
        {
            _logService = logService;
        }

        public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception exception, Func<TState, Exception, string> formatter)
        {
            // The formatter builds the message before the level is checked, so it runs even for
            // levels that match no case.
            var message = formatter(state, exception);

            // LogLevel.None matches no case, so those messages are dropped.
            switch (logLevel)
            {
                case LogLevel.Trace:
                case LogLevel.Debug:
                case LogLevel.Information:
                    Console.WriteLine(message);
                    break;
                case LogLevel.Warning:
                case LogLevel.Error:
                case LogLevel.Critical:
                    // The returned task is not awaited, so Log returns without waiting for the
                    // write to finish.
                    _logService.LogExceptionAsync(message, exception);
                    break;
            }
        }

        /// <summary>
        /// Every level reports enabled, so the level filtering happens only in the switch inside
        /// Log.
        /// </summary>
        public bool IsEnabled(LogLevel logLevel) => true;

        public IDisposable BeginScope<TState>(TState state) => null;
    }
}
