using ReferenceLibraryXPlatform;

namespace BadgerNotes.Services.Core.Interfaces;

/// <summary>
/// Only the listed batch calls guarantee that results come back in the same order as the requests.
/// </summary>
public interface IReferenceLibraryControllerService
{
    /// <summary>
    /// A single knibblet fetch.
    /// </summary>
    Task<Knibblet> GetKnibbletAsync(ClientKnibbletRequest request);

    /// <summary>
    /// Result order guaranteed to match request order.
    /// </summary>
    Task<List<Knibblet>> GetKnibbletsAsync(IEnumerable<ClientKnibbletRequest> requests);

    /// <summary>
    /// It is the responsibility of the server to handle authentication.
    /// </summary>
    Task<Library> GetLibraryAsync(Guid libraryId);

    /// <summary>
    /// Downloads the whole tree for one library request.
    /// </summary>
    Task<Library> DownloadLibraryTreeAsync(ClientLibraryRequest request);

    /// <summary>
    /// Result order guaranteed to match request order.
    /// </summary>
    Task<List<Library>> DownloadLibraryTreesAsync(List<ClientLibraryRequest> requests);

    Task<List<Knibblet>> GetAllKnibbletsInLibraryAsync(ClientLibraryRequest request);

    /// <summary>
    /// The ordering of this batch's results is not stated here.
    /// </summary>
    Task<List<Knibblet>> GetAllKnibbletsInLibrariesAsync(List<ClientLibraryRequest> requests);

    /// <summary>
    /// A heading tree includes the heading and the content of it's child headings.
    /// </summary>
    Task<TreeNode> GetHeadingTreeAsync(Guid headingId);

    /// <summary>
    /// Searches only the server, with no cached results.
    /// </summary>
    Task<KnibbletSearchResponse> SearchServerAsync(KnibbletSearchParams searchParams);

    /// <summary>
    /// Searches only the local cache, so it can run without a network.
    /// </summary>
    Task<KnibbletSearchResponse> SearchCacheAsync(KnibbletSearchParams searchParams);

    /// <summary>
    /// Combines the cache and server searches.
    /// </summary>
    Task<KnibbletSearchResponse> SearchCacheAndServerAsync(KnibbletSearchParams searchParams);

    /// <summary>
    /// Used to ensure the heading object is not left in the jsonobjectstore cache, (can happen if a libraryId is not known).
    /// </summary>
    Task EvictHeadingFromPersistenceAsync(Guid headingId);

    /// <summary>
    /// Used to ensure the library object is not left in the jsonobjectstore cache, (can happen if a libraryId is not known).
    /// </summary>
    Task EvictLibraryFromPersistenceAsync(Guid libraryId);

    /// <summary>
    /// Used to ensure the knibblet object is not left in the jsonobjectstore cache, (can happen if a libraryId is not known).
    /// </summary>
    Task EvictKnibbletFromPersistenceAsync(Guid knibbletId);
}
