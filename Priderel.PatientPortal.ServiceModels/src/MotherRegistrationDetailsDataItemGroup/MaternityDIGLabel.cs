/*
 * Label line item that adds no members, only its type.
 */
namespace Priderel.PatientPortal.ServiceModels.MotherRegistrationDetailsDataItemGroup
{
	public class MaternityDIGLabel : MaternityDIGLineItemBase
	{
		public override MaternityDIGElementType ElementType => MaternityDIGElementType.Label;
	}
}
