/*
 * Maps KnibbletType members to the display and store strings attached through the
 * PickListEnumValues attribute. Each lookup reflects on the enum member named by the value, reads
 * the first such attribute, and throws if there is none. ToDictionary builds store-to-display
 * pairs from an array of types.
 */
using System;
using System.Collections.Generic;

namespace ReferenceLibraryXPlatform
{
    /// <summary>
    /// Attached to KnibbletType members to carry a human-readable display string and the string
    /// that is stored.
    /// </summary>
    internal class PickListEnumValues : Attribute
    {
        public PickListEnumValues(string displayValue, string storeValue) { DisplayValue = displayValue; StoreValue = storeValue; }

        public string DisplayValue;

        public string StoreValue;

    }

    public static class KnibbletTypeExtensions
    {

        public static string GetDisplayValue(this KnibbletType en)
        {
            var type = en.GetType();
            // GetMember uses the ToString name to find the enum field. A value with no named
            // member, such as an out-of-range number, finds nothing and reaches the throw.
            var memInfo = type.GetMember(en.ToString());

            if (memInfo != null && memInfo.Length > 0)
            {
                var attrs = memInfo[0].GetCustomAttributes(typeof(PickListEnumValues), false);
                if (attrs != null && attrs.Length > 0)
                {
                    return ((PickListEnumValues)attrs[0]).DisplayValue;
                }
            }

            // Reached when the member exists but carries no PickListEnumValues attribute, or when
            // no member matches.
            throw new System.Exception("No attribute has been added to the knibblet type enum");
        }

        public static string GetStoreValue(this KnibbletType en)
        {
            var type = en.GetType();
            var memInfo = type.GetMember(en.ToString());

            if (memInfo != null && memInfo.Length > 0)
            {
                var attrs = memInfo[0].GetCustomAttributes(typeof(PickListEnumValues), false);
                if (attrs != null && attrs.Length > 0)
                {
                    return ((PickListEnumValues)attrs[0]).StoreValue;
                }
            }

            throw new System.Exception("No attribute has been added to the knibblet type enum");
        }


        /// <summary>
        /// Keys are store values and values are display strings.
        /// </summary>
        public static Dictionary<string, string> ToDictionary(this KnibbletType[] knibbletTypes)
        {
            Dictionary<string, string> dict = new Dictionary<string, string>();

            foreach (KnibbletType knibbletType in knibbletTypes)
            {
                // Dictionary.Add throws on a repeated key, so a duplicate type in the array, or
                // two types sharing a store string, fails the whole call.
                dict.Add(knibbletType.GetStoreValue(), knibbletType.GetDisplayValue());
            }

            return dict;
        }
    }
}
