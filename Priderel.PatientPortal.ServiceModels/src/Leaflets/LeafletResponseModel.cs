/*
 * A named list of leaflet models, adding no members of its own.
 */
using System.Collections.Generic;

namespace Priderel.PatientPortal.ServiceModels.Leaflets
{
	public class LeafletResponseModel : List<LeafletModel>
	{ }
}
