/*
 * Date line item holding an optional selected date, a time flag and a width.
 */
using System;

namespace Priderel.PatientPortal.ServiceModels.MotherRegistrationDetailsDataItemGroup
{
	public class MaternityDIGDate : MaternityDIGLineItemBase
	{
		public bool IncludesTime { get; set; }
		public DateTime? SelectedDate { get; set; }
		public int Width { get; set; }

		public override MaternityDIGElementType ElementType => MaternityDIGElementType.Date;
	}
}
