/*
 * A form group whose child elements sit in Kids, the list that DataItemGroupHelpers searches.
 * Equality looks only at the group's own fields.
 */
using System.Collections.Generic;

namespace Priderel.PatientPortal.ServiceModels.MotherRegistrationDetailsDataItemGroup
{
	public class MaternityDIGGroup : MaternityDIGElementBase
	{
		public string FormCaption { get; set; }
		public List<MaternityDIGElementBase> Kids { get; set; }
		public override MaternityDIGElementType ElementType => MaternityDIGElementType.Group;

		public MaternityDIGGroup()
		{
			// Starts Kids empty, so a newly built group can be searched without a null check.
			Kids = new List<MaternityDIGElementBase>();
		}

		/// <summary>
		/// Compares Id, Display, FormCaption and ReadOnly but not Kids, so two groups with
		/// different children can be equal.
		/// </summary>
		public override bool Equals(object obj)
		{
			MaternityDIGGroup objGroup = obj as MaternityDIGGroup;

			return objGroup != null
				   && objGroup.Id == Id
				   && objGroup.Display == Display
				   && objGroup.FormCaption == FormCaption
				   && objGroup.Id == Id
				   && objGroup.ReadOnly == ReadOnly;
		}
	}
}
