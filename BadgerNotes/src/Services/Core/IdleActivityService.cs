using BadgerNotes.Helpers;
using BadgerNotes.Models.MessageTypes;
using BadgerNotes.Services.Core.Interfaces;
using Priderel.Shared.Mobile.Framework.EventTracker;
using Priderel.Shared.Mobile.Framework.EventTracker.Enums;
using Prism.Events;

namespace BadgerNotes.Services.Core
{
    /// <summary>
    /// IdleActivityService is responsible for managing the inactivity timeout functionality in the mobile application. 
    /// It tracks user activity over a specified period and triggers an event when the user has been inactive for a defined time limit. 
    /// The service also handles environment-specific configurations by setting different timeout durations for development, testing, and production environments. 
    /// Its key responsibilities include starting and ending session tracking, extending the session upon user actions, and publishing an inactivity timeout message using an event aggregator.
    /// </summary>
    public class IdleActivityService : IIdleActivityService
    {
        private readonly IAppInstanceService _appInstanceService;
        private readonly ILogService _logService;
        private readonly IEventAggregator _eventAggregator;
        private readonly IEventTrackerService _eventTrackerService;

        private TimeSpan _inactivityTimelimit;

        /// <summary>
        /// Starts at the file-time epoch, far in the past, so any check against it counts as
        /// expired until ExtendSession sets a real deadline.
        /// </summary>
        private DateTime _sessionExpirationTime = DateTime.FromFileTimeUtc(0);
        private bool _isSessionActive;

        public IdleActivityService(IAppInstanceService appInstanceService, ILogService logService, IEventAggregator eventAggregator, IEventTrackerService eventTrackerService)
        {
            _appInstanceService = appInstanceService;
            _logService = logService;
            _eventAggregator = eventAggregator;
            _eventTrackerService = eventTrackerService;
        }

        public async Task StartTrackSessionAsync()
        {
            // A second start while tracking is ignored, so only one dispatcher timer runs per
            // session.
            if (_isSessionActive)
            {
                return;
            }

            // Set before the awaits so ExtendSession below is not skipped by its own
            // inactive-session guard.
            _isSessionActive = true;

            var isUkDevEnvironmentForTestAutomation = await _appInstanceService.IsUkDevEnvironmentForTestAutomationAsync();

            if (isUkDevEnvironmentForTestAutomation)
            {
                // The test automation check wins over the dev and test checks: 5 minutes there, 15
                // in dev or test, 30 otherwise.
                _inactivityTimelimit = TimeSpan.FromMinutes(5);
            }
            else
            {
                var isDevOrTestEnvironment = (await _appInstanceService.IsDevEnvironmentAsync() || await _appInstanceService.IsTestEnvironmentAsync());

                _inactivityTimelimit = isDevOrTestEnvironment ? TimeSpan.FromMinutes(15) : TimeSpan.FromMinutes(30);
            }

            ExtendSession();
            await StartSessionTimerAsync();
        }

        public void EndTrackSession()
        {
            _isSessionActive = false;
            // Resetting to the epoch makes a later timer tick expire at once if the flag is ever
            // set again without extending.
            _sessionExpirationTime = DateTime.FromFileTimeUtc(0);
        }

        public void ExtendSession()
        {
            if (!_isSessionActive)
            {
                return;
            }

            // Uses local time, matching the DateTime.Now comparison in the timer; for example
            // 10:00 plus 30 minutes expires at 10:30.
            _sessionExpirationTime = DateTime.Now.Add(_inactivityTimelimit);
        }

        // Function to start the timer using Dispatcher and handle timeout
        public async Task StartSessionTimerAsync()
        {
            try
            {
                // Ticks every 3 seconds, so a timeout fires up to 3 seconds after the deadline.
                Application.Current.Dispatcher.StartTimer(new TimeSpan(0, 0, 3), () =>
                {
                    if (!_isSessionActive)
                    {
                        // Returning false stops the timer, so a session ended by EndTrackSession
                        // stops its timer at the next tick.
                        return false;
                    }

                    if (DateTime.Now >= _sessionExpirationTime)
                    {
                        // Cleared before publishing so the next tick stops the timer and the
                        // timeout message is sent only once.
                        _isSessionActive = false;
                        _eventAggregator.GetEvent<IdleActivityTimeoutMsg>().Publish();
                        _eventTrackerService.SendEvent(AnalyticsEventType.UserIdleTimerTimedOut);
                    }

                    return true;
                });
            }
            catch (Exception ex)
            {
                await _logService.LogExceptionAsync(CompilerHelpers.GetCurrentMethod(nameof(StartSessionTimerAsync)), ex).ConfigureAwait(false);
            }
        }
    }
}
