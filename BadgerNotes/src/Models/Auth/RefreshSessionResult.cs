/*
 * Outcome of a session refresh: a success flag, plus a demographic drift flag and details that
 * default to not detected and null.
 */
using Priderel.PatientPortal.ServiceModels.IdentityProviders.Account;

namespace BadgerNotes.Models.Auth
{
    public class RefreshSessionResult
    {
        public bool Success { get; set; }
        public bool IsDemographicDriftDetected { get; set; }
        public DemographicDriftDetails DemographicDriftDetails { get; set; }

        /// <summary>
        /// The drift flag and details are set independently, so the flag's value does not depend on
        /// whether details were passed.
        /// </summary>
        public RefreshSessionResult(bool success, bool isDemographicDriftDetected = false, DemographicDriftDetails demographicDriftDetails = null)
        {
            Success = success;
            IsDemographicDriftDetected = isDemographicDriftDetected;
            DemographicDriftDetails = demographicDriftDetails;
        }
    }
}
