/*
 * Carries a user id together with the platform and application kinds from MobileAppHelpers, filled
 * either by the three-argument constructor or by the parameterless one and the setters.
 */
namespace Priderel.PatientPortal.ServiceModels.App
{
	using System;
	using Helpers;

	public class AppInitInputModel
	{
		public AppInitInputModel()
		{
		}

		public AppInitInputModel(
            Guid userId, 
            MobileAppHelpers.Platform platform, 
            MobileAppHelpers.PatientPortalApplication application
        )
		{
			UserId = userId;
			Platform = platform;
			Application = application;
		}

		public Guid UserId { get; set; }
		
		public MobileAppHelpers.Platform Platform { get; set; }

		public MobileAppHelpers.PatientPortalApplication Application { get; set; }
	}
}
