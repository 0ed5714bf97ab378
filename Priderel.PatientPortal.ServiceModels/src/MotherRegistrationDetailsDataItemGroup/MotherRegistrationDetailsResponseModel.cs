/*
 * Response holding one mother-registration container.
 */
namespace Priderel.PatientPortal.ServiceModels.MotherRegistrationDetailsDataItemGroup
{
	public class MotherRegistrationDetailsResponseModel
	{
		public MaternityNotesMotherRegistrationContainer Container { get; set; }
	}
}
