/*
 * Pick-list line item whose options are an ordered list of MaternityDIGChoice. It also carries
 * selection, direction, style, width and an XML-save flag. Equality adds an ordered comparison of
 * the choices to the base line-item equality.
 */
using System.Collections.Generic;

namespace Priderel.PatientPortal.ServiceModels.MotherRegistrationDetailsDataItemGroup
{
	public class MaternityDIGPickList : MaternityDIGLineItemBase
    {
        public List<MaternityDIGChoice> Choices { get; set; }
        public string Selection { get; set; }
        public string Direction { get; set; }
        public string Style { get; set; }
        public override MaternityDIGElementType ElementType => MaternityDIGElementType.PickList;
		public int Width { get; set; }
        public bool SaveAsXml { get; set; }

		/// <summary>
		/// The base check runs first and already rejects other element types; the Choices
		/// comparison expects both lists to be non-null.
		/// </summary>
		public override bool Equals(object obj)
		{
			MaternityDIGPickList objPickList = obj as MaternityDIGPickList;

			return base.Equals(obj)
				   && objPickList != null
				   && objPickList.Choices.Count == Choices.Count
				   && ChoicesListEquals(objPickList.Choices);
		}

		/// <summary>
		/// Pairs choices by position using MaternityDIGChoice.Equals, so the same options in a
		/// different order compare unequal.
		/// </summary>
		private bool ChoicesListEquals(List<MaternityDIGChoice> objChoices)
		{
			if ( objChoices.Count != Choices.Count )
			{
				return false;
			}

			for ( int counter = 0; counter < Choices.Count; counter++ )
			{
				if ( !objChoices[counter].Equals(Choices[counter]))
				{
					return false;
				}
			}

			return true;
		}
	}
}
