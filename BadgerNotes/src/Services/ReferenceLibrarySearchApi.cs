/*
 * Exposes the reference library's server endpoints as blocking calls. Each fetch or search first
 * checks for full internet access, then posts the caller's requests to a route ending in the
 * current user's selected entity id, waits for the async post and wraps the outcome in a response
 * whose SearchSucceeded mirrors the call's success. Offline, a failed response is returned at
 * once, and because the connectivity check comes first, no credential lookup or HTTP call is made.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using BadgerNotes.Services.Interfaces;
using BadgerNotes.Services.WebServices.Http.Interfaces;
using ReferenceLibraryXPlatform;
using Xamarin.Essentials;
using Xamarin.Essentials.Interfaces;

namespace BadgerNotes.Services
{
    public class ReferenceLibrarySearchApi : IReferenceLibrarySearchApi
    {
        private readonly IHttpService _httpService;
        private readonly IAuthService _authService;
        private readonly IConnectivity _connectivity;

        public ReferenceLibrarySearchApi(IHttpService httpService, IAuthService authService, IConnectivity connectivity)
        {
            _httpService = httpService;
            _authService = authService;
            _connectivity = connectivity;
        }

        public KnibbletResponse GetKnibblets(IEnumerable<ClientKnibbletRequest> requests)
        {
            // Only NetworkAccess.Internet passes; constrained, local or unknown access all take
            // the offline path below.
            if (_connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                // Task.Run moves the async post onto the thread pool and .Result blocks the caller
                // until it completes; the route, including the entity-id lookup, is built inside
                // the lambda, so that lookup also runs on the pool thread.
                var knibbletResult = Task.Run(async () => await _httpService.Post<IEnumerable<Knibblet>>($"api/v1/ReferenceLibraryApi/GetKnibblets/{GetCurrentEntityId()}", requests, CancellationToken.None, showConnectionErrorToast: false)).Result;

                // On failure Results is null rather than empty, so callers must check
                // SearchSucceeded or null before reading it; on success the returned items are
                // copied into a new list.
                return new KnibbletResponse
                {
                    Results = knibbletResult.Success ? new List<Knibblet>(knibbletResult.Value) : null,
                    SearchSucceeded = knibbletResult.Success
                };
            }

            return new KnibbletResponse
            {
                Results = null,
                SearchSucceeded = false
            };
        }

        public LibraryResponse GetLibraries(IEnumerable<ClientLibraryRequest> requests)
        {
            if (_connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                // This posts to the DownloadLibraryTrees route, and the reply is shaped like the
                // knibblet fetch above.
                var librariesResult = Task.Run(async () => await _httpService.Post<List<Library>>($"api/v1/ReferenceLibraryApi/DownloadLibraryTrees/{GetCurrentEntityId()}", requests, CancellationToken.None, showConnectionErrorToast: false)).Result;

                return new LibraryResponse
                {
                    Results = librariesResult.Success ? new List<Library>(librariesResult.Value) : null,
                    SearchSucceeded = librariesResult.Success
                };
            }

            return new LibraryResponse
            {
                Results = null,
                SearchSucceeded = false
            };
        }

        public HeadingResponse GetHeadingTrees(IEnumerable<ClientHeadingRequest> requests)
        {
            if (_connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                var headingTreeResult = Task.Run(async () => await _httpService.Post<List<TreeNode>>($"api/v1/ReferenceLibraryApi/GetHeadingTrees/{GetCurrentEntityId()}", requests, CancellationToken.None, showConnectionErrorToast: false)).Result;

                return new HeadingResponse
                {
                    Results = headingTreeResult.Success ? new List<TreeNode>(headingTreeResult.Value) : null,
                    SearchSucceeded = headingTreeResult.Success
                };
            }

            return new HeadingResponse
            {
                Results = null,
                SearchSucceeded = false
            };
        }

        public KnibbletSearchResponse SearchKnibblets(KnibbletSearchParams searchParams)
        {
            if (_connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                var knibbletSearchResult = Task.Run(async () => await _httpService.Post<KnibbletSearchResponse>($"api/v1/ReferenceLibraryApi/SearchKnibblets/{GetCurrentEntityId()}", searchParams, CancellationToken.None, showConnectionErrorToast: false)).Result;
                // Unlike the other methods, a successful reply is passed back as the server's own
                // KnibbletSearchResponse, so its SearchSucceeded value comes from the deserialized
                // payload; only a failed call builds a fresh response here.
                if (!knibbletSearchResult.Success)
                {
                    return new KnibbletSearchResponse
                    {
                        SearchSucceeded = false
                    };
                }

                return knibbletSearchResult.Value;
            }

            return new KnibbletSearchResponse
            {
                SearchSucceeded = false
            };
        }

        public LibrarySearchResponse SearchLibraries(LibrarySearchParams searchParams)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Blocks on the credential lookup and returns its SelectedEntityId; each request calls
        /// this anew, so a change of selected entity applies to the next call.
        /// </summary>
        Guid GetCurrentEntityId() => Task.Run(async () => await _authService.GetCurrentUserCredentials()).Result.SelectedEntityId;
    }
}
