/*
 * Mirrors one library entry as stored in the search index, with its root heading's Id.
 */
using System;

namespace ReferenceLibraryXPlatform
{
    public class LibrarySearchDocument
    {
        public string Title { get; set; }
        public Guid RootHeading { get; set; }
        public Guid Id { get; set; }
    }
}
