/*
 * Names a library and holds its heading tree through Root; InMemoryCache stores it keyed by Id.
 */
using System;

namespace ReferenceLibraryXPlatform
{
    public class Library : ICacheItem
    {
        public string Title { get; set; }
        public Guid Id { get; set; }
        public DateTime LastUpdatedUtc { get; set; }
        public TreeNode Root { get; set; }
    }
}
