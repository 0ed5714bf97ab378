/*
 * A named list of identity provider types, adding no members of its own.
 */
using System.Collections.Generic;

namespace Priderel.PatientPortal.ServiceModels.IdentityProviders
{
	public class EnabledExternalIdentityProviderTypes : List<IdentityProviderType>
	{ }
}
