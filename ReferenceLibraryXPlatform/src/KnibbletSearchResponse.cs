/*
 * Holds knibblet search results with a total count and a success flag. The list starts empty
 * rather than null, so callers can add to it or iterate it without a check.
 */
using System.Collections.Generic;

namespace ReferenceLibraryXPlatform
{
    public class KnibbletSearchResponse
    {
        public List<Knibblet> Knibblets { get; set; }
        public long ResultCount { get; set; }
        public bool SearchSucceeded { get; set; }

        public KnibbletSearchResponse()
        {
            Knibblets = new List<Knibblet>();
        }
    }
}
