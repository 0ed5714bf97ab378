/*
 * Validates a PIN and its retyped copy. It returns a localized error message, or an empty string
 * when the PIN passes.
 */
using System.Linq;
using BadgerNotes.Resources.Strings;

namespace BadgerNotes.Helpers
{
    public static class PinHelper
    {
        public static string HasError(string pin, string retypedPin)
        {
            if (pin != retypedPin)
                return AppResources.PinNotMatch;

            // This runs after the match check, so a mismatch is reported even when the length is
            // also wrong.
            if (pin.Length != 6)
                return AppResources.InvalidPinLength;

            return IsPinComplex(pin);
        }

        public static string IsPinComplex(string pin)
        {
            // Ensure the number is not sequential
            var uniqueDigitCount = pin.Distinct().Count();
            // An all-same PIN such as 111111 skips this block and is rejected. Otherwise the PIN
            // fails only when its digits are already in sorted order: 123456, 112233 and 975310
            // fail, while 132456 passes.
            if (uniqueDigitCount > 1)
            {
                var isAscending = string.Join(string.Empty, pin.OrderBy(c => c)) == pin;
                var isDescending = string.Join(string.Empty, pin.OrderByDescending(c => c)) == pin;

                if (!isAscending && !isDescending)
                {
                    return string.Empty;
                }
            }

            return AppResources.InvalidPinComplexity;
        }
    }
}
