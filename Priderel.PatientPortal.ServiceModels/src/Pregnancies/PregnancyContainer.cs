/*
 * Wrapper holding a list of pregnancies.
 */
using System.Collections.Generic;

namespace Priderel.PatientPortal.ServiceModels.Pregnancies
{
	public class PregnancyContainer
	{
		public List<PregnancyModel> Pregnancies { get; set; }
	}
}
