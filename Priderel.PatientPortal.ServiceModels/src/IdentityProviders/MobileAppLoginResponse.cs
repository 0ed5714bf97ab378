using Priderel.PatientPortal.ServiceModels.IdentityProviders.Account;

namespace Priderel.PatientPortal.ServiceModels.IdentityProviders
{
	/// <summary>
	/// The app checks IsDemographicDriftDetected and shows DemographicDriftDetails before it treats
	/// the sign-in as complete.
	/// </summary>
	public class MobileAppLoginResponse
	{
		/// <summary>
		/// Cookie is null when demographic drift is detected (meaning a "LoginSuccess" event should NOT be logged)
		/// </summary>
		public string Cookie { get; set; }
		public bool IsDemographicDriftDetected { get; set; }
		public DemographicDriftDetails DemographicDriftDetails { get; set; }

		protected MobileAppLoginResponse()
		{}

		public MobileAppLoginResponse(string cookie, bool isDemographicDriftDetected, DemographicDriftDetails demographicDriftDetails)
		{
			Cookie = cookie;
			IsDemographicDriftDetected = isDemographicDriftDetected;
			DemographicDriftDetails = demographicDriftDetails;
		}
	}
}
