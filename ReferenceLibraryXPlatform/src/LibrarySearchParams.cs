/*
 * Describes a library query: free text, paging, sorting and tag filters.
 */
using System.Collections.Generic;

namespace ReferenceLibraryXPlatform
{
    public class LibrarySearchParams
    {
        public string QueryString { get; set; }
        public int From { get; set; }
        public int Size { get; set; }
        public string SortBy { get; set; }
        public SortOrder SortOrder { get; set; }
        public IEnumerable<string> Tags { get; set; }        

        /// <summary>
        /// The default paging starts at offset 0 with a page size of 1000; Tags stays null until it
        /// is set.
        /// </summary>
        public LibrarySearchParams()
        {
            From = 0;
            Size = 1000;
        }
    }
}
