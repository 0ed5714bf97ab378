using System;
using System.Collections.Generic;

namespace Priderel.PatientPortal.ServiceModels.Log
{
	public static class LogHelpers
	{
		//Any special activity types listed here must have code to remove them from results on the front-end AND on the back-end
		//The activity types must still be here to block them getting logged though, so they can't flood the database
		public static List<ActivityType> SpecialActivityTypes = new List<ActivityType>()
		{
			ActivityType.MaternityNotesLeafletLoaded,
			ActivityType.AppLogout,
			ActivityType.SendBadgerNotesWelcomeEmail
		};

		/// <summary>
		/// Linear search through a three-item list, so the cost per call stays trivial.
		/// </summary>
		public static bool IsSpecialActivityType(ActivityType activityType)
		{
			return SpecialActivityTypes.Contains(activityType);
		}

		//This list is only to be used to prevent spam-ability right now, so... if in reality it actually isn't spam-able, fine to not require authentication
		//Not requiring authentication allows us to use the endpoint (Log/ViewLoaded) for other activity types without needing to pass the user id
		public static List<ActivityType> ActivityTypesRequiringAuthentication = new List<ActivityType>()
		{
			ActivityType.MaternityNotesLeafletLoaded
		};

		/// <summary>
		/// Returns true for every type not in ActivityTypesRequiringAuthentication, so any new type
		/// is allowed without sign-in by default.
		/// </summary>
		public static bool CanActivityTypeBeLoggedUnauthenticated(ActivityType activityType)
		{
			return !ActivityTypesRequiringAuthentication.Contains(activityType);
		}

		/// <summary>
		/// Removes the special types from the list passed in and returns that same list, not a
		/// copy. A null list throws.
		/// </summary>
		public static List<ActivityLogModel> RemoveSpecialActivities(List<ActivityLogModel> activities)
		{
			activities.RemoveAll(x => IsSpecialActivityType(x.ActivityType));
			return activities;
		}

	}
}
