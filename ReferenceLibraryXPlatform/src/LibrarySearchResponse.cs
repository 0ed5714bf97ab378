/*
 * Carries library summaries from a search, together with a flag saying whether it succeeded.
 */
using System.Collections.Generic;

namespace ReferenceLibraryXPlatform
{
    public class LibrarySearchResponse : IServerResponse<LibrarySummary>
    {
        public List<LibrarySummary> Results { get; set; }
        public bool SearchSucceeded { get; set; }
    }
}
