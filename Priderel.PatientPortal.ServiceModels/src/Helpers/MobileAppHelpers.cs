namespace Priderel.PatientPortal.ServiceModels.Helpers
{
    // This class is being used to hold information that identifies which mobile application is being run and on which platform
    // This is being used to determine the format used for the azure notifications that are being built. 

    public static class MobileAppHelpers
    {
        /// <summary>
        /// Values must stay stable so stored or sent numbers still map to the same app.
        /// </summary>
        public enum PatientPortalApplication
        {
            NotSet = 0,
            BabyDiary = 1,
            MaternityNotesUK = 2,
            MaternityNotesNZ = 3,
            BadgerNotes = 4
        }

        /// <summary>
        /// Separate from Core.PlatformType, which only tells Web from Mobile.
        /// </summary>
        public enum Platform
        {
            NotSet = 0,
            Web = 1,
            iOS = 2,
            Android = 3
        }
    }
}
