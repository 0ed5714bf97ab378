/*
 * Abstract base for input-like elements inside a line: working and last-good stored values, output
 * text, an error message and a mandatory flag. IsInvalid writes ErrorMessage as a side effect, and
 * MaternityDIGLine collects the messages it leaves. Equality compares type, display state, values
 * and error.
 */
namespace Priderel.PatientPortal.ServiceModels.MotherRegistrationDetailsDataItemGroup
{
	public abstract class MaternityDIGLineItemBase : MaternityDIGElementBase
    {
        public string StoredStringWorking { get; set; }
        public string StoredStringLastGood { get; set; }
        public string OutputString { get; set; }
        public bool RaisesOnChange { get; set; }
        public string ErrorMessage { get; set; }
        public bool Mandatory { get; set; }

        /// <summary>
        /// Only sets a message for a mandatory, editable item with an empty working value. It never
        /// clears one, so any message already present still makes it return true; e.g. mandatory,
        /// editable, empty, caption "Due date" gives "Please enter a value for Due date" and true.
        /// </summary>
        public virtual bool IsInvalid(string lineCaption)
        {
            if (Mandatory &&
                !ReadOnly &&
                string.IsNullOrEmpty(StoredStringWorking))
            {
                ErrorMessage = "Please enter a value for " + lineCaption;
            }

            return !string.IsNullOrEmpty(ErrorMessage);
        }

		/// <summary>
		/// Ignores Id, Mandatory, RaisesOnChange and StoredStringLastGood; the ElementType check
		/// keeps different kinds of item apart.
		/// </summary>
		public override bool Equals(object obj)
		{
			MaternityDIGLineItemBase objLineItem = obj as MaternityDIGLineItemBase;

			return objLineItem != null &&
				   objLineItem.Display == Display &&
				   objLineItem.StoredStringWorking == StoredStringWorking &&
				   objLineItem.OutputString == OutputString &&
				   objLineItem.ElementType == ElementType &&
				   objLineItem.ReadOnly == ReadOnly &&
				   objLineItem.ErrorMessage == ErrorMessage;
		}
	}
}
