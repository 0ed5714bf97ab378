/*
 * Button line item with caption text, typed as Button.
 */
namespace Priderel.PatientPortal.ServiceModels.MotherRegistrationDetailsDataItemGroup
{
	public class MaternityDIGButton : MaternityDIGLineItemBase
	{
		public string Text { get; set; }

		public override MaternityDIGElementType ElementType => MaternityDIGElementType.Button;
	}
}
