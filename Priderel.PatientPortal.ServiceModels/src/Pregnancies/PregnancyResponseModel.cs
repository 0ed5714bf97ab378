/*
 * Response holding one pregnancy container.
 */
namespace Priderel.PatientPortal.ServiceModels.Pregnancies
{
	public class PregnancyResponseModel
	{
		public PregnancyContainer Container { get; set; }
	}
}
