/*
 * Implements the cache contract with no storage at all. Persist and Evict calls do nothing,
 * lookups return null, and searches return empty lists, so every lookup behaves as a miss.
 */
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;

namespace ReferenceLibraryXPlatform
{
    public class EmptyCache : IReferenceLibraryCache
    {
        public void EvictAll() { }
        public void EvictHeadingFromPersistence(Guid headingId) { }
        public void EvictKnibbletFromPersistence(Guid knibbletId) { }
        public void EvictLibraryFromPersistence(Guid libraryId) { }

        public IEnumerable<Library> GetAllLibrarys()
        {
            // yield break makes this an iterator that produces an empty sequence instead of null.
            yield break;
        }

        public TreeNode GetHeadingTree(Guid headingId)
        {
            return null;
        }    

        public Knibblet GetKnibblet(ClientKnibbletRequest request)
        {
            return null;
        }

        public Library GetLibrary(Guid libraryId)
        {
            return null;
        }

        public void Persist(ClientKnibbletRequest request, Knibblet knibblet) {}

        public void Persist(Library library) {}

        public void Persist(TreeNode heading) {}

        /// <summary>
        /// Returns a new empty list instead of null, so callers can iterate the result without a
        /// null check.
        /// </summary>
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
