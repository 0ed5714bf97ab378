/*
 * One form line that groups line items under a caption. Invalid runs each shown item's validation
 * and passes the line caption on for the message text. ErrorMessages then collects whatever
 * messages the items hold, so reading Invalid first lets empty mandatory items record their
 * message before the list is gathered.
 */
using System;
using System.Collections.Generic;

namespace Priderel.PatientPortal.ServiceModels.MotherRegistrationDetailsDataItemGroup
{
	public class MaternityDIGLine : MaternityDIGElementBase
    {
        public string FormCaption { get; set; }
        public List<MaternityDIGLineItemBase> LineItems { get; set; }
        /// <summary>
        /// Invalid never reads this flag; each line item's own Mandatory decides.
        /// </summary>
        public bool Mandatory { get; set; }
        public override MaternityDIGElementType ElementType => MaternityDIGElementType.Line;
        /// <summary>
        /// Skips null and hidden items, and stops at the first invalid one, so items after it are
        /// not validated in that call and their messages stay as they were.
        /// </summary>
        public bool Invalid
        {
            get
            {
                foreach (MaternityDIGLineItemBase lineItem in LineItems)
                {
                    if (lineItem != null &&
                        lineItem.Display &&
                        lineItem.IsInvalid(FormCaption))
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// Builds a new list on each read, in item order, and unlike Invalid it does not skip
        /// hidden items.
        /// </summary>
        public List<string> ErrorMessages
        {
            get
            {
                List<string> toReturn = new List<string>();

                foreach (MaternityDIGLineItemBase lineItem in LineItems)
                {
                    if (!string.IsNullOrEmpty(lineItem.ErrorMessage))
                    {
                        toReturn.Add(lineItem.ErrorMessage);
                    }
                }

                return toReturn;
            }
        }

        public MaternityDIGLine()
        {
            LineItems = new List<MaternityDIGLineItemBase>();
        }

		/// <summary>
		/// Compares the line's own fields and its error messages in order, not its LineItems; each
		/// ErrorMessages read builds a fresh list.
		/// </summary>
		public override bool Equals(object obj)
		{
			MaternityDIGLine objLine = obj as MaternityDIGLine;

			return objLine != null
				   && objLine.Display == Display
				   && objLine.Id == Id
				   && objLine.FormCaption == FormCaption
				   && objLine.ReadOnly == ReadOnly
				   && objLine.Id == Id
				   && objLine.ErrorMessages.Count == ErrorMessages.Count
				   && ErrorsListEquals(objLine.ErrorMessages);
		}

		/// <summary>
		/// Order matters: messages ["a","b"] and ["b","a"] compare unequal.
		/// </summary>
		private bool ErrorsListEquals(List<string> objErrorMessages)
		{
			if ( objErrorMessages.Count != ErrorMessages.Count )
			{
				return false;
			}

			for ( int counter = 0; counter < ErrorMessages.Count; counter++ )
			{
				if ( !objErrorMessages[counter].Equals(ErrorMessages[counter]))
				{
					return false;
				}
			}

			return true;
		}
	}
}
