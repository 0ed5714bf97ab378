/*
 * A named list of drift detail entries, adding no members of its own.
 */
using System.Collections.Generic;

namespace Priderel.PatientPortal.ServiceModels.IdentityProviders.Account
{
	public class DemographicDriftDetails : List<DemographicDriftDetail>
	{
	}
}
