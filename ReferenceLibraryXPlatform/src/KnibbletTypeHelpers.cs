/*
 * Converts between KnibbletType and its stored forms. One method builds a dictionary of every
 * member's store and display values; another parses an XML snippet that lists types. Parsing
 * matches each item's value attribute against store values by scanning all enum members, and drops
 * values that match none.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace ReferenceLibraryXPlatform
{
    public static class KnibbletTypeHelpers
    {
        public static Dictionary<string, string> KnibbletTypesToDictionary()
        {
            Dictionary<string, string> dict = new Dictionary<string, string>();
            // Every enum member needs a PickListEnumValues attribute or GetStoreValue throws, and
            // two members with the same store value make Add throw.
            foreach (KnibbletType knibbletType in Enum.GetValues(typeof(KnibbletType)))
            {
                dict.Add(knibbletType.GetStoreValue(), knibbletType.GetDisplayValue());
            }

            return dict;
        }

        public static KnibbletType[] FromStoredString(string xmlSnippet)
        {
            // Null or empty input returns an empty array without calling the XML parser.
            if (string.IsNullOrEmpty(xmlSnippet))
            {
                return new KnibbletType[] { };
            }

            XmlDocument doc = new XmlDocument();
            // A null XmlResolver stops LoadXml from resolving external resources referenced by the
            // snippet.
            doc.XmlResolver = null;
            doc.LoadXml(xmlSnippet);

            List<KnibbletType> types = new List<KnibbletType>();

            // Reads only item elements directly under a root items element; for example,
            // <items><item value="x"/></items> yields one candidate.
            foreach (XmlNode node in doc.SelectNodes("items/item"))
            {
                // An item with no value attribute throws here, because Attributes["value"] is then
                // null. Values that match no store value are skipped.
                if (TryParseFromStoredValue(node.Attributes["value"].Value, out KnibbletType knibbletType))
                {
                    types.Add(knibbletType);
                }
            }

            return types.ToArray();
        }

        /// <summary>
        /// Linear scan over all members; on no match returns false with Unknown as the out value,
        /// so callers must check the result.
        /// </summary>
        public static bool TryParseFromStoredValue(string value, out KnibbletType knibbletType)
        {
            foreach (var type in Enum.GetValues(typeof(KnibbletType)))
            {
                if (((KnibbletType)type).GetStoreValue() == value)
                {
                    knibbletType = (KnibbletType)type;
                    return true;
                }
            }

            knibbletType = KnibbletType.Unknown;
            return false;
        }
    }
}
