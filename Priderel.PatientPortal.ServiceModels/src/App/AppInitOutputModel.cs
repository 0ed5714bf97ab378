/*
 * Carries the app-initialisation result to a client: the platform and portal application it
 * applies to, and whether to show the privacy notice prompt.
 */
namespace Priderel.PatientPortal.ServiceModels.App
{
	using System;
    using ServiceModels.Helpers;

	public class AppInitOutputModel
	{
		/// <summary>
		/// Leaves Platform and Application at their enum defaults and ShowPrivacyNoticePrompt
		/// false, for callers that set properties afterwards.
		/// </summary>
		public AppInitOutputModel()
		{
		}

		/// <summary>
		/// Sets the three current fields; LatestVersion stays null.
		/// </summary>
		public AppInitOutputModel(
            MobileAppHelpers.Platform platform,
            MobileAppHelpers.PatientPortalApplication application,
            bool showPrivacyNoticePrompt
		)
		{
			Platform = platform;
			Application = application;
			ShowPrivacyNoticePrompt = showPrivacyNoticePrompt;
		}
		
		/// <summary>
		/// Kept only so that older clients still deserialize; the server no longer sets it.
		/// </summary>
		[Obsolete("As of the Badger Notes force app upgrade patch, the value of LatestVersion is no longer set by the server-side API.")]
		public string LatestVersion { get; set; }

		public MobileAppHelpers.Platform Platform { get; set; }

		public MobileAppHelpers.PatientPortalApplication Application { get; set; }

		public bool ShowPrivacyNoticePrompt { get; set; }		
	}
}
