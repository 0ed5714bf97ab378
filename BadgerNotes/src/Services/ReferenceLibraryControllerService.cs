/*
 * Exposes reference library operations by forwarding each call to one ReferenceLibraryController,
 * which is built once in the constructor from the injected cache and search API. Every method
 * returns the controller's task directly without awaiting it, so results and exceptions reach the
 * caller unchanged. The persistence-eviction methods map onto the controller's cache-eviction
 * calls.
 */
using BadgerNotes.Services.Core.Interfaces;
using ReferenceLibraryXPlatform;

namespace BadgerNotes.Services
{
    public class ReferenceLibraryControllerService : IReferenceLibraryControllerService
    {
        /// <summary>
        /// Created in the constructor and never replaced, so every call on this service shares one
        /// controller and whatever state it holds.
        /// </summary>
        private readonly IReferenceLibraryController _referenceLibraryController;

        public ReferenceLibraryControllerService(IReferenceLibraryCache referenceLibraryCache, IReferenceLibrarySearchApi referenceLibrarySearchApi)
        {
            // The controller is constructed here rather than injected, with a thirty-minute
            // TimeSpan as its third argument; changing that value changes it for every caller of
            // this service.
            this._referenceLibraryController =
                new ReferenceLibraryController(referenceLibraryCache, referenceLibrarySearchApi, new TimeSpan(0, 30, 0));

        }

        public Task<Library> DownloadLibraryTreeAsync(ClientLibraryRequest request)
        {
            return this._referenceLibraryController.DownloadLibraryTreeAsync(request);
        }

        /// <summary>
        /// Passes the request list to the controller as is, so any handling of empty or duplicate
        /// requests is left to the controller.
        /// </summary>
        public Task<List<Library>> DownloadLibraryTreesAsync(List<ClientLibraryRequest> requests)
        {
            return this._referenceLibraryController.DownloadLibraryTreesAsync(requests);
        }

        public Task EvictHeadingFromPersistenceAsync(Guid headingId)
        {
            // This service names the operation a persistence eviction, while the controller calls
            // it a cache eviction; the knibblet and library evictions below follow the same
            // mapping.
            return this._referenceLibraryController.EvictHeadingFromCacheAsync(headingId);
        }

        public Task EvictKnibbletFromPersistenceAsync(Guid knibbletId)
        {
            return this._referenceLibraryController.EvictKnibbletFromCacheAsync(knibbletId);
        }

        public Task EvictLibraryFromPersistenceAsync(Guid libraryId)
        {
            return this._referenceLibraryController.EvictLibraryFromCacheAsync(libraryId);
        }

        public Task<List<Knibblet>> GetAllKnibbletsInLibraryAsync(ClientLibraryRequest request)
        {
            return this._referenceLibraryController.GetAllKnibbletsInLibraryAsync(request);
        }

        public Task<List<Knibblet>> GetAllKnibbletsInLibrariesAsync(List<ClientLibraryRequest> requests)
        {
            return this._referenceLibraryController.GetAllKnibbletsInLibrariesAsync(requests);
        }

        public Task<TreeNode> GetHeadingTreeAsync(Guid headingId)
        {
            return this._referenceLibraryController.GetHeadingTreeAsync(headingId);
        }

        public Task<Knibblet> GetKnibbletAsync(ClientKnibbletRequest request)
        {
            return this._referenceLibraryController.GetKnibbletAsync(request);
        }

        /// <summary>
        /// Accepts any IEnumerable and hands it over without materialising it, so a lazily built
        /// sequence is enumerated inside the controller, not here.
        /// </summary>
        public Task<List<Knibblet>> GetKnibbletsAsync(IEnumerable<ClientKnibbletRequest> requests)
        {
            return this._referenceLibraryController.GetKnibbletsAsync(requests);
        }

        public Task<Library> GetLibraryAsync(Guid libraryId)
        {
            return this._referenceLibraryController.GetLibraryAsync(libraryId);
        }

        public Task<KnibbletSearchResponse> SearchCacheAsync(KnibbletSearchParams searchParams)
        {
            return this._referenceLibraryController.SearchCacheAsync(searchParams);
        }

        public Task<KnibbletSearchResponse> SearchCacheAndServerAsync(KnibbletSearchParams searchParams)
        {
            return this._referenceLibraryController.SearchCacheAndServerAsync(searchParams);
        }

        public Task<KnibbletSearchResponse> SearchServerAsync(KnibbletSearchParams searchParams)
        {
            return this._referenceLibraryController.SearchServerAsync(searchParams);
        }
    }
}
