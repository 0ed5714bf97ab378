/*
 * Defines small shared types: a delegate that turns an index type string into a KnibbletType, an
 * assembly and class-name pair, a display and Guid pair, a display and store picklist pair, and
 * two enums.
 */
using System;

namespace ReferenceLibraryXPlatform
{
    /// <summary>
    /// Knibblet and TreeNode constructors call this to map ElasticType, so the caller decides how
    /// each string, including an unknown one, maps.
    /// </summary>
    public delegate KnibbletType ElasticTypeToKnibbletType(string elasticType);

    public struct RptBlk_TypeInfo
    {
        /// <summary>
        /// The full assembly path
        /// </summary>
        public string Assembly { get; set; }

        /// <summary>
        /// The full name of the class.
        /// </summary>
        public string ClassName { get; set; }
    }



    public class DisplayIdPair
    {
        public string Displayname { get; set; }
        public Guid Id { get; set; }
    }

    public class SimplePicklist
    {
        public string DisplayValue { get; set; }
        public string StoreValue { get; set; }
    }

    public enum IndexHealth
    {
        Green,
        Yellow,
        Red,
    }

    public enum SortOrder
    {
        /// <summary>
        /// SortOrder pins ASC to 0 and DESC to 1, so the numeric values stay stable wherever they
        /// are stored or sent.
        /// </summary>
        ASC = 0,
        DESC = 1
    }
}
