namespace BadgerNotes.Models
{
    public static class SettingsKeys
    {
        /// <summary>
        /// Key used to identify cookies for user session validation
        /// </summary>
        public const string Cookie = "maternityNotes";

        /// <summary>
        /// The MVC requestVerification cookie that is needed so that POST requests will not be rejected
        /// </summary>
        public const string RequestVerificationCookie = "__RequestVerificationToken";

        /// <summary>
        /// Key that stores cached Username
        /// </summary>
        public const string Username = "username";

        /// <summary>
        /// Key that stores the database password
        /// </summary>
        public const string DatabasePassword = "DatabasePassword";

        /// <summary>
        /// Key that stores how many times the app has been used
        /// </summary>
        public const string AppUseCount = "AppUseCount";

        /// <summary>
        /// Key used to get the last date at which we requested an app review
        /// </summary>
        public const string LastReviewRequestDate = "LastReviewRequestDate";

        /// <summary>
        /// Key used to track the inviteId when a user uses a link to register
        /// </summary>
        public const string InviteId = "InviteId";

        /// <summary>
        /// Key used to get the date at which we last displayed PIN Setup page.
        /// </summary>
        public const string LastSystemTourDisplayedDate = "LastSystemTourDisplayedDate";

        /// <summary>
        /// Key used by notification manager to determine user requires to logout.
        /// </summary>
        public const string RequiresReauthentication = "RequiresReauthentication";

        /// <summary>
        /// Key to check if app has already been setup with Pin or not
        /// </summary>
        public const string IsPinSetup = "IsPinSetup";

        /// <summary>
        /// Key to hold time of the last sleep
        /// </summary>
        public const string AppLastSleep = "LastSleep";

        /// <summary>
        /// Key to store lockout time
        /// </summary>
        public const string Lockout = "LockoutTime";

        /// <summary>
        /// Key to store when the lockout began
        /// </summary>
        public const string LockoutStart = "LockoutStart";

        /// <summary>
        /// Key to store lockout is active
        /// </summary>
        public const string IsLockedOut = "IsLockedOut";

        /// <summary>
        /// Key to store if the secure storage migration has happened
        /// </summary>
        public const string SecureStorageMigration = "SecureStorageMigration";

        /// <summary>
        /// Key to store is app on back ground
        /// </summary>
        public const string IsInBackground = "IsInBackground";

        /// <summary>
        /// Key to store PIN input visible or not
        /// </summary>
        public const string IsOnPinPage = "IsOnPinPage";

        /// <summary>
        /// Key to store if app db migration completed
        /// </summary>
        public const string MigrationCompleted = "MigrationCompleted";

        /// <summary>
        /// Key to store if app is in a out of process activity
        /// </summary>
        public const string OutofProcessActivity = "OutofProcessActivity";

        /// <summary>
        /// Key to indicate if the selected app theme
        /// </summary>
        public const string SelectedTheme = "SelectedTheme";

        /// <summary>
        /// Key to store messages read while offline
        /// </summary>
        public const string OfflineReadMessages = "OfflineReadMessages";
        
        /// <summary>
        /// Key to indicate if the user has logged in with NHS login previously
        /// </summary>
        public const string IsReturningNhsLoginUser = "IsNhsLoginReturningUser";

        /// <summary>
        /// Key to indicate if are on the upgrade page
        /// </summary>
        public const string IsOnAppUpgradePage = "IsOnAppUpgradePage";

        /// <summary>
        /// Key to indicate preferred language
        /// </summary>
        public const string PreferredLanguage = "PreferredLanguage";

        /// <summary>
        /// The maximum number of attempts to enter the pin
        /// </summary>
        public const int MaxPinAttempts = 3;

        /// <summary>
        /// The number of seconds the user has before the pin times out. Effectively, if the user goes into the
        /// background, the app with open again and the pin will be required if nothing has happened in this number of seconds
        /// </summary>
        public const int PinTimeoutInSeconds = 60;

        /// <summary>
        /// The number of minutes to lockout a user for if they had 5 incorrect attempts
        /// </summary>
        public const int FiveMinLockout = 5;

        /// <summary>
        /// The number of minutes to lockout a user for if they had 15 incorrect attempts
        /// </summary>
        public const int FifteenMinLockout = 15;

        /// <summary>
        /// The number of minutes to lockout a user for if they had 60 incorrect attempts
        /// </summary>
        public const int SixtyMinLockout = 60;

        /// <summary>
        /// The format of dates shown on the messages tab
        /// </summary>
        public const string MessageInboxDateFormat = "dd MMM HH:mm";

        /// <summary>
        /// Notifications reminder.
        /// </summary>
        public const string NotificationsReminder = "Notifications Reminder";

        /// <summary>
        /// The migration flag
        /// this means in one release we will remove a cached reports entirely rather than migrating
        /// because we don't want the problem where we cache something that doesn't update State because we're hanging on to caches forever
        /// Note there is no way this will ever mess up a migration because when we remove this functionality then only post 61 upgrades will be using it
        /// so migration is not relevant. By the time we add back Cached Reports (To support Birth Trackers) migration will not be relevant either (beginning at 215)
        /// </summary>
        public const string CachedReportsDeletedOnPost61Install = "CachedReportsDeletedOnPost61Install";
    }
}
