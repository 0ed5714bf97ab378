/*
 * Removes every space from a phone number, then trims any other whitespace left at the ends.
 */
namespace Priderel.PatientPortal.ServiceModels.Helpers
{
	public static class TextHelpers
	{
		public static string CleanPhoneNumber(string num)
		{
			// A null number throws here rather than returning null.
			return num.Replace(" ", "").Trim();
        }
	}
}
