/*
 * Signs the user out after a period of inactivity. StartTrackSessionAsync sets the limit, five
 * minutes on the dev environment and thirty otherwise, sets the deadline and starts a timer that
 * checks every three seconds. ExtendSession moves the deadline forward while a session is active.
 * EndTrackSession resets it. When the deadline passes, the timer marks the session inactive and
 * publishes IdleActivityTimeoutMsg along with a LogOutIdle analytics event. The timer stops itself
 * on the first tick that finds the session inactive.
 */
using BadgerNotes.Helpers;
using BadgerNotes.Models.MessageTypes;
using BadgerNotes.Services.Interfaces;
using Priderel.Shared.Mobile.Framework.EventTracker;
using Priderel.Shared.Mobile.Framework.EventTracker.Enums;
using Prism.Events;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace BadgerNotes.Services
{
    public class IdleActivityService : IIdleActivityService
    {
        private readonly IAppInstanceService _appInstanceService;
        private readonly ILogService _logService;
        private readonly IEventAggregator _eventAggregator;
        private readonly IEventTrackerService _eventTrackerService;
        /// <summary>
        /// Set each time tracking starts; ExtendSession adds it to the current time.
        /// </summary>
        private TimeSpan _inactivityTimelimit;
        /// <summary>
        /// Shared with the timer callback, which reads it to decide whether to keep running.
        /// </summary>
        private bool _isSessionActive;

        /// <summary>
        /// Datetime that is specified when session is expired due to inactivity 
        /// </summary>
        private DateTime sessionExpirationTime = DateTime.FromFileTimeUtc(0);

        public IdleActivityService(IAppInstanceService appInstanceService, ILogService logService, IEventAggregator eventAggregator, IEventTrackerService eventTrackerService)
        {
            _appInstanceService = appInstanceService;
            _logService = logService;
            _eventAggregator = eventAggregator;
            _eventTrackerService = eventTrackerService;
        }

        public async Task StartTrackSessionAsync()
        {
            // Calling this again while a session is active does nothing, so a second timer is not
            // started.
            if (!_isSessionActive)
            {
                _isSessionActive = true;

                // The returned value is discarded. Only the wait for this call matters before the
                // environment check.
                await _appInstanceService.GetStoredServerCodeAsync();

                //Setting different inactivity expire time on dev enviroment and production
                if (await _appInstanceService.IsDevEnviroment())
                {
                    _inactivityTimelimit = TimeSpan.FromMinutes(5);
                }
                else
                {
                    _inactivityTimelimit = TimeSpan.FromMinutes(30);
                }

                // This has to come after the flag is set to true, because ExtendSession returns
                // early while the session is inactive.
                ExtendSession();

                await StartSessionTimerAsync();
            }
        }

        public void EndTrackSession()
        {
            _isSessionActive = false;

            sessionExpirationTime = DateTime.FromFileTimeUtc(0);
        }

        public void ExtendSession()
        {
            if (!_isSessionActive)
            {
                return;
            }

            // Example: with the 30-minute limit, a call at 10:00 moves the deadline to 10:30,
            // local time.
            sessionExpirationTime = DateTime.Now.Add(_inactivityTimelimit);
        }

        public async Task StartSessionTimerAsync()
        {
            try
            {
                Device.StartTimer
                (new TimeSpan(0, 0, seconds: 3),
                    () =>
                    {
                        // Returning false stops the timer, so a session that ended or timed out
                        // stops the polling.
                        if (!_isSessionActive)
                            return false;

                        // The timeout fires once: the flag is cleared, and the next tick then
                        // stops the timer.
                        if (DateTime.Now >= sessionExpirationTime)
                        {
                            _isSessionActive = false;

                            //publish message that session timed out due to user's inactivity
                            _eventAggregator.GetEvent<IdleActivityTimeoutMsg>().Publish();
                            _eventTrackerService.SendEvent(AnalyticsEventType.LogOutIdle);
                        }

                        return true;
                    }
                );
            }
            catch (Exception ex)
            {
                await _logService.LogExceptionAsync(CompilerHelpers.GetCurrentMethod(), ex).ConfigureAwait(false);
            }
        }
    }
}
