/*
 * Declares the async entry points. Libraries and content items are read singly or in batches from
 * request objects, while heading trees and single libraries are read by Guid. Cache entries are
 * evicted one id at a time. There are three searches that share parameters and response type and
 * differ in where they look: the cache, the server, or both.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ReferenceLibraryXPlatform
{
    /// <summary>
    /// Reads libraries, heading trees and content items through the cache, going to the server for
    /// what is stale or missing.
    /// </summary>
    public interface IReferenceLibraryController
    {
        Task<Library> DownloadLibraryTreeAsync(ClientLibraryRequest request);
        Task<List<Library>> DownloadLibraryTreesAsync(List<ClientLibraryRequest> requests);
        Task EvictHeadingFromCacheAsync(Guid headingId);
        Task EvictKnibbletFromCacheAsync(Guid knibbletId);
        Task EvictLibraryFromCacheAsync(Guid libraryId);
        Task<List<Knibblet>> GetAllKnibbletsInLibraryAsync(ClientLibraryRequest request);
        Task<List<Knibblet>> GetAllKnibbletsInLibrariesAsync(List<ClientLibraryRequest> requests);
        /// <summary>
        /// Takes only an id, with no request object, unlike the library and content-item reads.
        /// </summary>
        Task<TreeNode> GetHeadingTreeAsync(Guid headingId);
        Task<Knibblet> GetKnibbletAsync(ClientKnibbletRequest request);
        Task<List<Knibblet>> GetKnibbletsAsync(IEnumerable<ClientKnibbletRequest> requests);
        Task<Library> GetLibraryAsync(Guid libraryId);
        Task<KnibbletSearchResponse> SearchCacheAsync(KnibbletSearchParams searchParams);
        Task<KnibbletSearchResponse> SearchCacheAndServerAsync(KnibbletSearchParams searchParams);
        Task<KnibbletSearchResponse> SearchServerAsync(KnibbletSearchParams searchParams);
    }
}
