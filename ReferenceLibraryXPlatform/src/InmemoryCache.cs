/*
 * Keeps libraries, heading trees and knibblets in three Guid-keyed dictionaries that live only as
 * long as this instance. Persist stores or overwrites an entry by the item's Id, Get returns the
 * entry or null, and Evict removes one key or replaces all three dictionaries. Knibblets are
 * stored and served only for requests that include content and have no NoteTimeUtc. Searches are
 * not answered from here and return empty lists.
 */
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;

namespace ReferenceLibraryXPlatform
{
    public class InMemoryCache : IReferenceLibraryCache
    {
        private Dictionary<Guid, Library> _libraryCache { get; set; }
        private Dictionary<Guid, TreeNode> _headingCache { get; set; }
        private Dictionary<Guid, Knibblet> _knibbletCache { get; set; }

        public InMemoryCache()
        {
            _libraryCache = new Dictionary<Guid, Library>();
            _headingCache = new Dictionary<Guid, TreeNode>();
            _knibbletCache = new Dictionary<Guid, Knibblet>();
        }

        public void EvictHeadingFromPersistence(Guid headingId)
        {
            // The key is removed only if present, so evicting an Id that is not cached has no
            // effect.
            if (_headingCache.ContainsKey(headingId)) { _headingCache.Remove(headingId); }
        }

        public void EvictKnibbletFromPersistence(Guid knibbletId)
        {
            if (_knibbletCache.ContainsKey(knibbletId)) { _knibbletCache.Remove(knibbletId); }
        }

        public void EvictLibraryFromPersistence(Guid libraryId)
        {
            if (_libraryCache.ContainsKey(libraryId)) { _libraryCache.Remove(libraryId); }
        }

        public void EvictAll()
        {
            // New dictionaries replace the old ones instead of being cleared, so a Values sequence
            // handed out earlier by GetAllLibrarys still holds the old entries.
            _libraryCache = new Dictionary<Guid, Library>();
            _headingCache = new Dictionary<Guid, TreeNode>();
            _knibbletCache = new Dictionary<Guid, Knibblet>();
        }

        public IEnumerable<Library> GetAllLibrarys()
        {
            // Returns the dictionary's live Values view, not a copy. Later Persist or single-key
            // Evict calls change what it yields, and changing the dictionary while a caller is
            // enumerating it throws.
            return _libraryCache.Values;
        }

        public TreeNode GetHeadingTree(Guid headingId)
        {
            if (_headingCache.ContainsKey(headingId))
            {
                return _headingCache[headingId];
            }
            else
            {
                return null;
            }
        }

        public Knibblet GetKnibblet(ClientKnibbletRequest request)
        {
            // All three checks must pass. For example, a cached Id requested with NoteTimeUtc set,
            // or without IncludeContent, still returns null.
            if (request.NoteTimeUtc == null
                && _knibbletCache.ContainsKey(request.Id)
                && request.ContentOptions.HasFlag(ContentOptions.IncludeContent))
            {
               return _knibbletCache[request.Id];
            }
            else
            {
                return null;
            }
        }

        public Library GetLibrary(Guid libraryId)
        {
            if (_libraryCache.ContainsKey(libraryId))
            {
                return _libraryCache[libraryId];
            }
            else
            {
                return null;
            }
        }

        public void Persist(ClientKnibbletRequest request, Knibblet knibblet)
        {
            // Only requests that asked for content are stored, which mirrors the IncludeContent
            // check in GetKnibblet.
            if (request.ContentOptions.HasFlag(ContentOptions.IncludeContent))
            {
                // We never want to cache a note asking for a version
                if (request.NoteTimeUtc == null)
                {
                    // The entry is keyed by knibblet.Id, but GetKnibblet looks up request.Id. The
                    // two must be equal for the entry to be found again.
                    _knibbletCache[knibblet.Id] = knibblet;
                }
            }
        }

        public void Persist(Library library)
        {
            // Overwrites any earlier entry with the same Id; a null library throws when library.Id
            // is read.
            _libraryCache[library.Id] = library;
        }

        public void Persist(TreeNode heading)
        {
            _headingCache[heading.Id] = heading;
        }

        public List<Knibblet> Search(KnibbletSearchParams searchParams)
        {
            return new List<Knibblet>();
        }

        public List<Library> Search(LibrarySearchParams searchParams)
        {
            return new List<Library>();
        }
    }
}
