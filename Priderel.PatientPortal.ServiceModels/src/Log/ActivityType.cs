using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Priderel.PatientPortal.ServiceModels.Log
{
    /// <summary>
    /// Serialised by name through StringEnumConverter, so renaming a member changes the JSON and
    /// breaks earlier logs or clients; the numbers are grouped by area in gapped ranges.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum ActivityType
    {
        Unknown = 0,
        AppStart = 1,
        NeonatalGlossaryQRCodeScanned = 2,
        PrivacyNoticeReadOrPrompted = 3,
        AppLogout = 4,
        MaternityNotesLeafletLoaded = 5,
        SendMaternityNotesWelcomeEmail = 6,
        ViewLoad = 7,
        SendBadgerNotesWelcomeEmail = 8,
        
        /// <summary>
        /// This is when a user selects a new language.
        /// </summary>
        NewLanguageSelected = 20,

        /// <summary>
        /// This is when the user successfully logs in and their language is set. Generally the user's last used language is set by default.
        /// </summary>
        LanguageOnCompletedLogin = 21,

        /// <summary>
        /// This is when the user successfully logs in and their language is set for the first time. Generally the language of the app will be the default language.
        /// </summary>
        LanguageOnCompletedRegistration = 22,

        /// <summary>
        /// This is when a user selects a new language on the leafelts app.
        /// </summary>
        NewLeafletLanguageSelected = 23,

        /// <summary>
        /// Web events start at 50.
        /// </summary>
        WebLogout = 50,

        /// <summary>
        /// GP access events use the 100 range.
        /// </summary>
        GPAccessShareAccess = 100,
        GPAccessRevokeAccess = 101,
        GPAccessRegistered = 102,
        GPAccessNoteCreated = 103,

        /// <summary>
        /// Demographic drift events use the 200 range.
        /// </summary>
        DemographicDriftDetected = 200,
        DemographicDriftResolved = 201,
        DemographicDriftRedirectToProvider = 202,

        /// <summary>
        /// The user chose to update their details through NHS login after a demographic drift.
        /// </summary>
        NhsDrift = 203,
        ReportView
    }
}
