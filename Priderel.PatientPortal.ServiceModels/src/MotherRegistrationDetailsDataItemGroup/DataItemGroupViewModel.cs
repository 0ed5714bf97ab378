/*
 * Root of a data item group form: the top-level groups list.
 */
using System.Collections.Generic;

namespace Priderel.PatientPortal.ServiceModels.MotherRegistrationDetailsDataItemGroup
{
	public class DataItemGroupViewModel
	{
		public List<MaternityDIGGroup> Groups { get; set; }
	}
}
