using System;
using System.Text.RegularExpressions;

namespace Priderel.PatientPortal.ServiceModels.MotherRegistrationDetailsDataItemGroup
{
	/// <summary>
	/// Read-only information box whose content may arrive as HTML.
	/// </summary>
	public class MaternityDIGInfoBox : MaternityDIGLineItemBase
	{
		private string _content;

		/// <summary>
		/// The stripped text is what is stored, so the original markup cannot be read back.
		/// </summary>
		public string Content
		{
			get => _content;
			set
			{
				// The Content can arrive as HTML, so strip the tags and show the user the raw text instead
				if ( !string.IsNullOrEmpty(value) && value.StartsWith("<") )
				{
					_content = Regex.Replace(value, "<[^>]*>", string.Empty);
					return;
				}

				_content = value;
			}
		}

		public string Title { get; set; }

		public override MaternityDIGElementType ElementType => MaternityDIGElementType.InfoBox;

	}
}
