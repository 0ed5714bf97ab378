/*
 * Identifies a library by title and Id, without its heading tree.
 */
using System;

namespace ReferenceLibraryXPlatform
{
    public class LibrarySummary
    {
        public string Title { get; set; }
        public Guid Id { get; set; }
    }
}
