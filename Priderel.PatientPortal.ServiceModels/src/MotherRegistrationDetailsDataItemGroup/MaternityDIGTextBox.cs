/*
 * Text entry line item whose reported type depends on its height, with an optional data type and
 * numeric range. The numeric details wrap a range whose bounds start at the full span of double.
 */
namespace Priderel.PatientPortal.ServiceModels.MotherRegistrationDetailsDataItemGroup
{
	public class MaternityDIGTextBox : MaternityDIGLineItemBase
	{
		public int Height { get; set; }
		public int Width { get; set; }

		/// <summary>
		/// Height 0 or below reports Text, any positive height reports TextArea; e.g. Height 3
		/// gives TextArea.
		/// </summary>
		public override MaternityDIGElementType ElementType
		{
			get { return Height <= 0 ? MaternityDIGElementType.Text : MaternityDIGElementType.TextArea; }
		}

		public string DataType { get; set; }
		/// <summary>
		/// Not created by this class, so it stays null until assigned.
		/// </summary>
		public MaternityLineItemInputField_NumericDetails NumericDetails { get; set; }
	}

	public class MaternityLineItemInputField_NumericDetails
	{
		public LineItemNumericNumberRange NumberRange { get; set; }

		public MaternityLineItemInputField_NumericDetails()
		{
			// Created eagerly, so NumberRange is never null on a newly built details object.
			NumberRange = new LineItemNumericNumberRange();
		}

		public class LineItemNumericNumberRange
		{
			public double Min { get; set; }
			public double Max { get; set; }

			public LineItemNumericNumberRange()
			{
				// Unset bounds span the whole double range, from double.MinValue to
				// double.MaxValue.
				Min = double.MinValue;
				Max = double.MaxValue;
			}
		}
	}
}
