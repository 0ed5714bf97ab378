/*
 * Contract for reference library content: knibblets, library trees and heading trees, fetched
 * singly or in batches. It also searches the server, the local cache or both, and evicts items
 * from persistence by id.
 */
using System;
using BadgerNotes.Models.Reference_Library;
using ReferenceLibraryXPlatform;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace BadgerNotes.Services.Interfaces
{
    public interface IReferenceLibraryControllerService
    {
        Task<Knibblet?> GetKnibbletAsync(ClientKnibbletRequest request);

        /// <summary>
        /// The nullable list return lets the result be absent, not just empty, whereas
        /// DownloadLibraryTreesAsync returns a non-nullable list.
        /// </summary>
        Task<List<Knibblet>?> GetKnibbletsAsync(IEnumerable<ClientKnibbletRequest> requests);

        Task<Library?> GetLibraryAsync(Guid libraryId);

        Task<Library?> DownloadLibraryTreeAsync(ClientLibraryRequest request);

        Task<List<Library>> DownloadLibraryTreesAsync(List<ClientLibraryRequest> requests);

        Task<List<Knibblet>?> GetAllKnibbletsInLibraryAsync(ClientLibraryRequest request);

        Task<List<Knibblet>?> GetAllKnibbletsInLibrariesAsync(List<ClientLibraryRequest> requests);

        Task<TreeNode?> GetHeadingTreeAsync(Guid headingId);

        /// <summary>
        /// The three search methods share KnibbletSearchParams and KnibbletSearchResponse and
        /// differ only in where they look.
        /// </summary>
        Task<KnibbletSearchResponse> SearchServerAsync(KnibbletSearchParams searchParams);

        Task<KnibbletSearchResponse> SearchCacheAsync(KnibbletSearchParams searchParams);

        Task<KnibbletSearchResponse> SearchCacheAndServerAsync(KnibbletSearchParams searchParams);

        /// <summary>
        /// Each evict method takes only an id and returns no result.
        /// </summary>
        Task EvictHeadingFromPersistenceAsync(Guid headingId);

        Task EvictLibraryFromPersistenceAsync(Guid libraryId);

        Task EvictKnibbletFromPersistenceAsync(Guid knibbletId);
    }
}
