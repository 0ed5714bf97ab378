using BadgerNotes.Services.Core.Interfaces;
using Microsoft.Extensions.Logging;

namespace BadgerNotes.Services.Core
{
    /// <summary>
    /// The LoggerWrapper class serves as an adapter or wrapper around the _logService, allowing it to integrate seamlessly with .NET's ILogger interface for structured logging. 
    /// This enables easier logging of application events, warnings, errors, and other diagnostic information in a format that's compatible with standard .NET logging practices.
    /// </summary>

    public class LoggerWrapper : ILogger
    {
        private readonly ILogService _logService;

        public LoggerWrapper(ILogService logService)
        {
            _logService = logService;
        }

        public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception exception, Func<TState, Exception, string> formatter)
        {
            // The formatter runs at every level, including None.
            var message = formatter(state, exception);

            switch (logLevel)
            {

                case LogLevel.Critical:
                case LogLevel.Error:
                    // Critical and Error go to the log service; the returned task is not awaited,
                    // so logging finishes in the background and failures there do not reach the
                    // caller.
                    _logService.LogExceptionAsync(message, exception);
                    break;

                case LogLevel.None:
                    break;

                default:
                    // Every other level, Trace through Warning, goes only to the console.
                    Console.WriteLine(message);
                    break;
            }
        }

        public bool IsEnabled(LogLevel logLevel)
        {
            // Every level reports enabled, so callers never filter before calling Log.
            return true;
        }

        public IDisposable BeginScope<TState>(TState state)
        {
            // Scopes are not supported; a null scope is returned.
            return null;
        }
    }
}
