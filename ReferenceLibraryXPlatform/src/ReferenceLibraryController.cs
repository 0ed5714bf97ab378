/*
 * Serves libraries, heading trees and knibblets by reading the local cache first and asking the
 * search API only for items that are missing or older than the cache delay, then writing back to
 * the cache whenever the server call succeeds. Every getter, single or batch, funnels into
 * ProcessMultiResult, passing lambdas that read the cache, query the server and persist a result.
 * Downloading a library first fetches the library trees, then walks each tree to collect every
 * knibblet id below it and fetches all those knibblets in one batch. Most async methods yield once
 * and then call the matching synchronous method, so the actual work runs as a continuation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace ReferenceLibraryXPlatform
{
    public class ReferenceLibraryController : IReferenceLibraryController
    {
        private readonly IReferenceLibraryCache _cache;
        private readonly IReferenceLibrarySearchApi _searchApi;
        /// <summary>
        /// Cached items updated more recently than this span are returned without a server call;
        /// older ones are sent to the server for refreshing.
        /// </summary>
        private readonly TimeSpan _cacheDelay;

        #region Async Methods

        public async Task<Library> DownloadLibraryTreeAsync(ClientLibraryRequest request)
        {
            // Yielding first returns control to the caller before any cache or server work starts;
            // the remaining work runs as a continuation.
            await Task.Yield();
            // FirstOrDefault gives null when no library came back.
            return (await DownloadLibraryTreesAsync(new List<ClientLibraryRequest> { request })).FirstOrDefault();
        }

        public async Task<List<Library>> DownloadLibraryTreesAsync(List<ClientLibraryRequest> requests)
        {
            await Task.Yield();

            var trees = await GetLibrariesAsync(requests);

            // The returned knibblet list is discarded; the call is made so the tree's knibblets
            // are fetched and, when the server call succeeds, persisted to the cache.
            DownloadTreeKnibblets(trees, requests);

            return trees;
        }

        public async Task EvictAllFromCacheAsync()
        {
            await Task.Yield();

            _cache.EvictAll();
        }

        public async Task EvictHeadingFromCacheAsync(Guid headingId)
        {
            await Task.Yield();

            _cache.EvictHeadingFromPersistence(headingId);
        }

        public async Task EvictKnibbletFromCacheAsync(Guid knibbletId)
        {
            await Task.Yield();

            _cache.EvictKnibbletFromPersistence(knibbletId);
        }

        public async Task EvictLibraryFromCacheAsync(Guid libraryId)
        {
            await Task.Yield();

            _cache.EvictLibraryFromPersistence(libraryId);
        }

        public async Task<List<Knibblet>> GetAllKnibbletsInLibraryAsync(ClientLibraryRequest request)
        {
            await Task.Yield();

            // The library itself is fetched with NoContent; the request's ContentOptions are
            // applied only to the knibblets inside it.
            var tree = await GetLibraryAsync(request.Id);

            return DownloadTreeKnibblets(new List<Library> { tree }, new List<ClientLibraryRequest> { request });
        }

        public async Task<List<Knibblet>> GetAllKnibbletsInLibrariesAsync(List<ClientLibraryRequest> requests)
        {
            var libraries = new List<Library>();

            foreach (var request in requests)
            {
                // Libraries are fetched one at a time, each awaited in turn, so a batch of n stale
                // libraries costs n server round trips.
                libraries.Add(await GetLibraryAsync(request.Id));
            }

            return DownloadTreeKnibblets(libraries, requests);
        }

        public async Task<TreeNode> GetHeadingTreeAsync(Guid headingId)
        {
            if (headingId == Guid.Empty)
            {
                throw new ArgumentException("Id cannot be empty guid", "headingId");
            }

            // SingleOrDefault returns null for an empty result but throws if more than one tree
            // came back.
            return (await GetHeadingTreesAsync(new List<ClientHeadingRequest> { new ClientHeadingRequest(headingId, ContentOptions.NoContent) })).SingleOrDefault();
        }

        public async Task<List<TreeNode>> GetHeadingTreesAsync(List<ClientHeadingRequest> requests)
        {
            await Task.Yield();

            return GetHeadingTrees(requests);
        }

        public async Task<Knibblet> GetKnibbletAsync(ClientKnibbletRequest request)
        {
            if (request == null)
            {
                throw new ArgumentNullException(nameof(request));
            }
            return (await GetKnibbletsAsync(new List<ClientKnibbletRequest> { request })).FirstOrDefault();
        }

        public async Task<List<Knibblet>> GetKnibbletsAsync(IEnumerable<ClientKnibbletRequest> requests)
        {
            await Task.Yield();

            return GetKnibblets(requests);
        }

        public async Task<Library> GetLibraryAsync(Guid libraryId)
        {
            if (libraryId == Guid.Empty)
            {
                throw new ArgumentException("Id cannot be empty guid", "libraryId");
            }

            // An empty id throws before any work is done; a library the server does not return
            // comes back as null here.
            return (await GetLibrariesAsync(new List<ClientLibraryRequest> { new ClientLibraryRequest(libraryId, ContentOptions.NoContent) })).SingleOrDefault();
        }

        public async Task<List<Library>> GetLibrariesAsync(List<ClientLibraryRequest> requests)
        {
            await Task.Yield();

            return GetLibraries(requests);
        }

        public async Task<KnibbletSearchResponse> SearchCacheAsync(KnibbletSearchParams searchParams)
        {
            await Task.Yield();

            return SearchCache(searchParams);
        }

        public async Task<KnibbletSearchResponse> SearchCacheAndServerAsync(KnibbletSearchParams searchParams)
        {
            await Task.Yield();

            return SearchCacheAndServer(searchParams);
        }

        public async Task<KnibbletSearchResponse> SearchServerAsync(KnibbletSearchParams searchParams)
        {
            await Task.Yield();

            return SearchServer(searchParams);
        }

        #endregion

        /// <summary>
        /// Cache and search API must be non-null; cacheDelay is not checked, and a zero or negative
        /// delay means only items stamped in the future count as fresh, so in practice every
        /// request goes to the server.
        /// </summary>
        public ReferenceLibraryController(IReferenceLibraryCache cache, IReferenceLibrarySearchApi searchApi,
                                          TimeSpan cacheDelay)
        {
            _cache = cache ?? throw new ArgumentNullException(nameof(cache));
            _searchApi = searchApi ?? throw new ArgumentNullException(nameof(searchApi));
            _cacheDelay = cacheDelay;
        }

        public TreeNode GetHeadingTree(Guid headingId)
        {
            if (headingId == Guid.Empty)
            {
                throw new ArgumentException("Id cannot be empty guid", "headingId");
            }

            // Indexing [0] instead of SingleOrDefault means an empty result, which happens when
            // the server succeeds but omits the heading and nothing is cached, throws
            // ArgumentOutOfRangeException.
            return GetHeadingTrees(new List<ClientHeadingRequest> { new ClientHeadingRequest(headingId, ContentOptions.NoContent) })[0];
        }

        public List<TreeNode> GetHeadingTrees(List<ClientHeadingRequest> requests)
        {
            if (requests == null)
            {
                throw new ArgumentNullException(nameof(requests));
            }

            // For headings the persist lambda ignores the request and stores only the tree.
            return ProcessMultiResult(requests,
                                      request => _cache.GetHeadingTree(request.Id),
                                      requestItems => _searchApi.GetHeadingTrees(requestItems),
                                      (request, item) =>
                                      {
                                          _cache.Persist(item);
                                      },
                                      item => $"No Heading with ID {item.Id} exists");
        }

        public Library GetLibrary(Guid libraryId)
        {
            if (libraryId == Guid.Empty)
            {
                throw new ArgumentException("Id cannot be empty guid", "libraryId");
            }

            var libraries = GetLibraries(new List<ClientLibraryRequest> { new ClientLibraryRequest(libraryId, ContentOptions.NoContent) });

            // An empty list means the server call succeeded but did not return this library and no
            // cached copy exists.
            if (libraries.Count == 0)
            {
                throw new ArgumentException("Library Id does not match any libraries", "libraryId");
            }

            return libraries[0];
        }

        public List<Library> GetLibraries(List<ClientLibraryRequest> requests)
        {
            if (requests == null)
            {
                throw new ArgumentNullException(nameof(requests));
            }

            return ProcessMultiResult(requests,
                                      request => _cache.GetLibrary(request.Id),
                                      requestItems => _searchApi.GetLibraries(requestItems),
                                      (request, item) =>
                                      {
                                          _cache.Persist(item);
                                      },
                                      item => $"No Library with ID {item.Id} exists");
        }

        public Knibblet GetKnibblet(ClientKnibbletRequest request)
        {
            if (request == null)
            {
                throw new ArgumentNullException(nameof(request));
            }

            // Returns null when the knibblet is absent from both the cache and a successful server
            // response.
            return GetKnibblets(new List<ClientKnibbletRequest> { request }).FirstOrDefault();
        }

        public List<Knibblet> GetKnibblets(IEnumerable<ClientKnibbletRequest> requests)
        {
            if (requests == null)
            {
                throw new ArgumentNullException(nameof(requests));
            }

            // Knibblets differ from headings and libraries: the whole request is passed to the
            // cache lookup and to Persist, not just the id.
            return ProcessMultiResult(requests,
                                      request => _cache.GetKnibblet(request),
                                      requestItems => _searchApi.GetKnibblets(requestItems),
                                      (request, item) =>
                                      {
                                          _cache.Persist(request, item);
                                      },
                                      item => $"No knibblet with ID {item.Id} exists");
        }

        public List<Knibblet> GetAllKnibbletsInLibrary(ClientLibraryRequest request)
        {
            // GetLibrary throws when the library is not found, so the tree passed on is never null
            // on this path.
            var tree = GetLibrary(request.Id);

            return DownloadTreeKnibblets(new List<Library> { tree }, new List<ClientLibraryRequest> { request });
        }

        public List<Knibblet> GetAllKnibbletsInLibraries(List<ClientLibraryRequest> requests)
        {
            var libraries = new List<Library>();

            foreach (var request in requests)
            {
                // Each library is fetched separately, so any library that is stale or missing
                // costs its own server call.
                libraries.Add(GetLibrary(request.Id));
            }

            return DownloadTreeKnibblets(libraries, requests);
        }

        public Library DownloadLibraryTree(ClientLibraryRequest request)
        {
            // Returns null if no library comes back for the request.
            return DownloadLibraryTrees(new List<ClientLibraryRequest> { request }).FirstOrDefault();
        }

        public List<Library> DownloadLibraryTrees(List<ClientLibraryRequest> requests)
        {
            var trees = GetLibraries(requests);

            DownloadTreeKnibblets(trees, requests);

            return trees;
        }

        /// <summary>
        /// Collects the ids of all children below each tree's root and fetches them as a single
        /// batch through GetKnibblets. knibbletIds is shared across trees and never cleared, so
        /// each id is requested once, with the ContentOptions of the first tree that contains it.
        /// Example: library A (IncludeContent) holds k1 and k2, library B (IncludeCSS) holds k2 and
        /// k3; k1 and k2 are requested with IncludeContent and k3 with IncludeCSS.
        /// </summary>
        private List<Knibblet> DownloadTreeKnibblets(List<Library> trees, List<ClientLibraryRequest> requests)
        {
            var knibbletIds = new Dictionary<Guid, bool>();

            // Build a consistent list of knibblets to download as a set
            var clientKnibbletRequests = new List<ClientKnibbletRequest>();

            var clientKnibbletDictionary = new Dictionary<Guid, ClientKnibbletRequest>();

            // Build some lookup tables to make things more efficient
            var requestDictionary = new Dictionary<Guid, ClientLibraryRequest>();

            foreach (var request in requests)
            {
                // When several requests share an id, the last one's ContentOptions win.
                requestDictionary[request.Id] = request;
            }

            foreach (var tree in trees)
            {
                // Null trees, which the async path can produce for libraries that were not found,
                // are skipped.
                if (tree != null)
                {
                    FlattenLibraryTree(tree.Root, knibbletIds);

                    foreach (var item in knibbletIds)
                    {
                        if (!clientKnibbletDictionary.ContainsKey(item.Key))
                        {
                            // Every tree's Id must match one of the requests; otherwise the
                            // dictionary lookup throws KeyNotFoundException.
                            var knibbletRequest = new ClientKnibbletRequest(item.Key, requestDictionary[tree.Id].ContentOptions);
                            clientKnibbletDictionary[item.Key] = knibbletRequest;
                            clientKnibbletRequests.Add(knibbletRequest);
                        }
                    }
                }
            }

            // One batch call, so fresh cached knibblets are reused and only stale or missing ones
            // reach the server.
            return GetKnibblets(clientKnibbletRequests);
        }

        /// <summary>
        /// Adds the id of every child, headings included, to the set, but descends only into
        /// children whose type is Heading, so the children of any other node are not collected; the
        /// root's own id is never added.
        /// </summary>
        private void FlattenLibraryTree(TreeNode tree, Dictionary<Guid, bool> treeKnibblets)
        {
            foreach (var child in tree.Children)
            {
                // The dictionary serves as a set; the bool value carries no meaning.
                if (!treeKnibblets.ContainsKey(child.Id))
                {
                    treeKnibblets[child.Id] = true;
                }

                if (child.KnibbletType == KnibbletType.Heading)
                {
                    FlattenLibraryTree(child, treeKnibblets);
                }
            }
        }

        public void EvictHeadingFromCache(Guid headingId)
        {
            _cache.EvictHeadingFromPersistence(headingId);
        }

        public void EvictLibraryFromCache(Guid libraryId)
        {
            _cache.EvictLibraryFromPersistence(libraryId);
        }

        public void EvictKnibbletFromCache(Guid knibbletId)
        {
            _cache.EvictKnibbletFromPersistence(knibbletId);
        }

        public void EvictAllFromCache()
        {
            _cache.EvictAll();
        }

        public KnibbletSearchResponse SearchCacheAndServer(KnibbletSearchParams searchParams)
        {
            // Runs the cache search first, then sends the cached ids with their timestamps in
            // searchParams.CachedKnibblets, which changes the caller's search parameters object,
            // so the server can see which copies the client already holds.
            var cacheResults = SearchCache(searchParams);

            var cachedKnibblets = new List<ClientKnibbletRequest>();
            var knibblets = new Dictionary<Guid, Knibblet>();

            if (cacheResults?.Knibblets != null)
            {
                foreach (var knibblet in cacheResults.Knibblets)
                {
                    knibblets[knibblet.Id] = knibblet;
                    cachedKnibblets.Add(new ClientKnibbletRequest(knibblet.Id, searchParams.ContentOptions)
                    {
                        LastUpdatedUtc = knibblet.LastUpdatedUtc
                    });
                }
            }

            searchParams.CachedKnibblets = cachedKnibblets;

            // ResultCount starts as the cached count and is replaced by the server's count only
            // when the server search succeeds.
            var resultSet = new KnibbletSearchResponse
            {
                Knibblets = new List<Knibblet>(),
                ResultCount = cachedKnibblets.Count
            };

            var updatedKnibblets = _searchApi.SearchKnibblets(searchParams);

            // A null or failed server response leaves the cached results as the answer, and
            // nothing is persisted.
            var searchSucceeded = updatedKnibblets != null && updatedKnibblets.SearchSucceeded;

            if (searchSucceeded)
            {
                resultSet.ResultCount = updatedKnibblets.ResultCount;

                foreach (var knibblet in updatedKnibblets.Knibblets)
                {
                    // A server copy replaces the cached copy that has the same id.
                    knibblets[knibblet.Id] = knibblet;
                }
            }

            foreach (var knibblet in knibblets)
            {
                var item = knibblet.Value;

                resultSet.Knibblets.Add(item);

                // On success, every result, cached-only ones included, is restamped with the
                // current time and persisted with this search's ContentOptions.
                if (searchSucceeded)
                {
                    // Refresh the last updated time and persist since knibblet is still valid
                    item.LastUpdatedUtc = DateTime.UtcNow;
                    _cache.Persist(new ClientKnibbletRequest(item.Id, searchParams.ContentOptions), item);
                }
            }

            return resultSet;
        }

        public KnibbletSearchResponse SearchServer(KnibbletSearchParams searchParams)
        {
            // Passes straight through to the server; the cache is neither read nor updated.
            return _searchApi.SearchKnibblets(searchParams);
        }

        public KnibbletSearchResponse SearchCache(KnibbletSearchParams searchParams)
        {
            // Only the cache is consulted; ResultCount is simply the number of cached matches.
            var cacheResults = _cache.Search(searchParams);

            return new KnibbletSearchResponse
            {
                Knibblets = cacheResults,
                ResultCount = cacheResults.Count
            };
        }

        /// <summary>
        /// Generic cache-then-server routine: splits requests into fresh cached items and items to
        /// refresh, queries the server once for the latter, fills gaps with stale cached copies,
        /// and persists everything when the server succeeds. Example with a 10 minute delay at
        /// 12:00: an item updated at 11:55 is fresh and used directly, one updated at 11:45 is sent
        /// to the server, and if the server fails the 11:45 copy is returned instead.
        /// </summary>
        private List<TResult> ProcessMultiResult<TResult, TRequest>(IEnumerable<TRequest> requests,
                                                                    GetItemFromCache<TResult, TRequest> getFromCache,
                                                                    QueryServer<TResult, TRequest> query,
                                                                    Persist<TResult, TRequest> persist,
                                                                    GenerateErrorMessage<TRequest> errorMessage)
            where TResult : ICacheItem
            where TRequest : IRequestItem
        {
            // The content from both cache and server
            var cacheAndServerResult = new Dictionary<Guid, TResult>();

            // Item -> Request data source
            var itemRequests = new Dictionary<Guid, TRequest>();

            // The items returned from the cache that are fresh
            var freshCacheResult = new Dictionary<Guid, TResult>();

            // The items returned from the cache that are stale
            var staleCacheResults = new Dictionary<Guid, TResult>();

            // The items that need to be refreshed (cache)
            var itemsNeedingRefresh = new Dictionary<Guid, TRequest>();

            // Check cache first
            foreach (var request in requests)
            {
                // Duplicate ids are ignored after the first request, so the result holds at most
                // one item per id and the first request's options apply.
                if (!itemRequests.ContainsKey(request.Id))
                {
                    itemRequests[request.Id] = request;

                    var cachedItem = getFromCache(request);

                    // Fresh means updated strictly after now minus the cache delay.
                    if (cachedItem != null && cachedItem.LastUpdatedUtc > DateTime.UtcNow - _cacheDelay)
                    {
                        // This item was updated less than the cache delay, so use it.
                        freshCacheResult[cachedItem.Id] = cachedItem;
                    }
                    else // Needs to be refreshed
                    {
                        // If we have a cached item then the "LastUpdatedUtc" is the latest returned from the server
                        var minDate = DateTime.MinValue;

                        if (cachedItem != null)
                        {
                            staleCacheResults[cachedItem.Id] = cachedItem;
                            minDate = cachedItem.LastUpdatedUtc;
                        }

                        // This changes the caller's request: DateTime.MinValue marks an item the
                        // client does not hold, and otherwise the cached copy's time tells the
                        // server what the client already has.
                        request.LastUpdatedUtc = minDate;
                        itemsNeedingRefresh[request.Id] = request;
                    }
                }
            }

            // If all items are in the cache already skip the server
            if (freshCacheResult.Count == itemRequests.Count)
            {
                var results = new List<TResult>();

                foreach (var item in freshCacheResult)
                {
                    results.Add(item.Value);
                }

                return results;
            }

            // Only the missing or stale requests are sent to the server.
            var searchResult = query(itemsNeedingRefresh.Values);

            var searchSucceeded = searchResult != null && searchResult.SearchSucceeded;

            if (searchSucceeded)
            {
                foreach (var item in searchResult.Results)
                {
                    cacheAndServerResult[item.Id] = item;
                }
            }

            // When the server failed or left some items out, stale cached copies fill the gaps;
            // items with no cached copy stay missing.
            if (itemsNeedingRefresh.Count > cacheAndServerResult.Count)
            {
                foreach (var item in itemsNeedingRefresh)
                {
                    if (!cacheAndServerResult.ContainsKey(item.Key) && staleCacheResults.ContainsKey(item.Key))
                    {
                        cacheAndServerResult[item.Key] = staleCacheResults[item.Key];
                    }
                }
            }

            // Fresh cached items are added last; they were never sent to the server, so they
            // overwrite no server result.
            foreach (var item in freshCacheResult.Values)
            {
                cacheAndServerResult[item.Id] = item;
            }

            // Something bad happened
            if (cacheAndServerResult.Count != itemRequests.Count)
            {
                foreach (var item in itemRequests)
                {
                    if (!cacheAndServerResult.ContainsKey(item.Key) && !searchSucceeded)
                    {
                        throw new Exception("Server did not return a valid response and knibblet is not in the cache");
                    }
                }
            }

            var resultSet = new List<TResult>();

            foreach (var item in cacheAndServerResult)
            {
                // After a successful query, every result, including fresh and stale cached copies,
                // is restamped and persisted; after a failure nothing is written, so stale items
                // keep their old times and are retried on the next call.
                if (searchSucceeded)
                {
                    // Refresh the last updated time and persist since result is still valid
                    item.Value.LastUpdatedUtc = DateTime.UtcNow;
                    // The server must return items whose Id matches a requested id, or this lookup
                    // throws KeyNotFoundException.
                    persist(itemRequests[item.Value.Id], item.Value);
                }

                resultSet.Add(item.Value);
            }

            return resultSet;
        }
    }
}
