/*
 * Abstract base of every form element, holding Id, ReadOnly and Display. Each subclass fixes
 * ElementType. The attribute makes Newtonsoft.Json use MaternityDIGElementConverter for this type.
 */
namespace Priderel.PatientPortal.ServiceModels.MotherRegistrationDetailsDataItemGroup
{
	[Newtonsoft.Json.JsonConverter(typeof(MaternityDIGElementConverter))]
	public abstract class MaternityDIGElementBase
    {
        public abstract MaternityDIGElementType ElementType { get; }
		public string   Id       { get; set; }
		public bool     ReadOnly { get; set; }
		public bool     Display  { get; set; }

		protected MaternityDIGElementBase()
		{
			// iOS error
		}
	}
}
