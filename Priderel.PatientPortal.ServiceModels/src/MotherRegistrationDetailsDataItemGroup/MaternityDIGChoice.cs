/*
 * One option in a pick list, with value equality across all seven of its properties. Strings are
 * compared with ordinal ==. Because both Equals and the hash read mutable properties, changing a
 * choice after it is stored in a hash set or used as a dictionary key leaves it filed under its
 * old hash.
 */
namespace Priderel.PatientPortal.ServiceModels.MotherRegistrationDetailsDataItemGroup
{
	public class MaternityDIGChoice
	{
		public bool IsHeading { get; set; }
		public string StoreString { get; set; }
		public string DisplayString { get; set; }
		public bool Selected { get; set; }
		public bool ForceExclusive { get; set; }
		public bool HasExtraField { get; set; }
		public string ExtraFieldValue { get; set; }

		/// <summary>
		/// Returns false for null and for objects of any other type.
		/// </summary>
		public override bool Equals(object obj)
		{
			MaternityDIGChoice objChoice = obj as MaternityDIGChoice;

			if ( objChoice == null )
			{
				return false;
			}

			return objChoice.IsHeading == IsHeading &&
				   objChoice.StoreString == StoreString &&
				   objChoice.DisplayString == DisplayString &&
				   objChoice.Selected == Selected &&
				   objChoice.ForceExclusive == ForceExclusive &&
			       objChoice.HasExtraField == HasExtraField &&
				   objChoice.ExtraFieldValue == ExtraFieldValue;
		}

		/// <summary>
		/// Starts at 17 and folds in each field by multiplying by 29 and adding its hash, in a
		/// fixed order; in the default unchecked context overflow wraps instead of throwing. Null
		/// and empty strings both add 0, which still agrees with Equals, since equal choices always
		/// hash alike.
		/// </summary>
		public override int GetHashCode()
		{
			int hash = 17;

			hash = hash * 29 + (string.IsNullOrEmpty(StoreString) ? 0 : StoreString.GetHashCode());
			hash = hash * 29 + (string.IsNullOrEmpty(DisplayString) ? 0 : DisplayString.GetHashCode());
			hash = hash * 29 + (IsHeading ? 1 : 0);
			hash = hash * 29 + (Selected ? 1 : 0);
			hash = hash * 29 + (ForceExclusive ? 1 : 0);
			hash = hash * 29 + (HasExtraField ? 1 : 0);
			hash = hash * 29 + (string.IsNullOrEmpty(ExtraFieldValue) ? 0 : ExtraFieldValue.GetHashCode());

			return hash;
		}
	}
}
