/*
 * Holds include and exclude lists for one filter field; both lists start empty in either
 * constructor.
 */
using System.Collections.Generic;

namespace ReferenceLibraryXPlatform
{
    public class SearchProp<T>
    {
        public List<T> Exclude { get; set; }
        public List<T> Include { get; set; }

        public SearchProp()
        {
            Include = new List<T>();
            Exclude = new List<T>();
        }

        public SearchProp(params T[] include)
        {
            Include = new List<T>();
            Exclude = new List<T>();
            // For example, new SearchProp<string>("a", "b") starts with both values in Include and
            // nothing in Exclude.
            Include.AddRange(include);
            
        }
    }
}
