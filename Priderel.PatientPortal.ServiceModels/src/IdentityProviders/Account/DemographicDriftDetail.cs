/*
 * Holds one labelled pair of old and new text values under a title; the public constructor sets
 * all five, while the protected parameterless one leaves every field null.
 */
namespace Priderel.PatientPortal.ServiceModels.IdentityProviders.Account
{
	public class DemographicDriftDetail
	{
		public string Title { get; set; }
		public string OldValueLabel { get; set; }
		public string NewValueLabel { get; set; }
		public string OldValue { get; set; }
		public string NewValue { get; set; }
		
		protected DemographicDriftDetail()
		{ }

		public DemographicDriftDetail(string title, string oldValueLabel, string newValueLabel, string oldValue, string newValue)
		{
			Title = title;
			OldValueLabel = oldValueLabel;
			NewValueLabel = newValueLabel;
			OldValue = oldValue;
			NewValue = newValue;
		}
	}
}
