/*
 * Defines the cache contract for libraries, heading trees and knibblets. Persist stores an item,
 * Get looks it up by Id, and the Evict calls drop one entry or everything. Both EmptyCache and
 * InMemoryCache return null from Get on a miss.
 */
using System;
using Microsoft.Extensions.Logging;
using System.Collections.Generic;

namespace ReferenceLibraryXPlatform
{
    public interface IReferenceLibraryCache
    {

        void EvictAll();

        void EvictHeadingFromPersistence(Guid headingId);

        void EvictKnibbletFromPersistence(Guid knibbletId);

        void EvictLibraryFromPersistence(Guid libraryId);

        IEnumerable<Library> GetAllLibrarys();

        TreeNode GetHeadingTree(Guid headingId);

        /// <summary>
        /// Takes the whole request instead of just an Id, so an implementation can decline based on
        /// content options or note time, as InMemoryCache does.
        /// </summary>
        Knibblet GetKnibblet(ClientKnibbletRequest request);

        Library GetLibrary(Guid libraryId);

        void Persist(ClientKnibbletRequest request, Knibblet knibblet);

        void Persist(Library library);

        void Persist(TreeNode heading);

        List<Knibblet> Search(KnibbletSearchParams searchParams);

        List<Library> Search(LibrarySearchParams searchParams);
    }
}
