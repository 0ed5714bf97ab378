/*
 * Standalone id and working-value pair, outside the element hierarchy.
 */
namespace Priderel.PatientPortal.ServiceModels.MotherRegistrationDetailsDataItemGroup
{
	public class MaternityDIGHiddenItem
	{
		public string Id { get; set; }
		public string StoredString_Working { get; set; }
	}
}
