/*
 * Sends reference-library requests to a server over HTTP and wraps the replies in response
 * objects, blocking the caller until each reply arrives. Each working method first checks network
 * access and only then posts to an endpoint whose path ends with the current user's selected
 * entity id from the auth service. When there is no Internet access or the post fails, the method
 * returns a response with SearchSucceeded false and no results.
 */
using BadgerNotes.Services.Core.Interfaces;
using Microsoft.Maui.Networking;
using ReferenceLibraryXPlatform;

namespace BadgerNotes.Services.Core;

public class ReferenceLibrarySearchApi(IHttpService httpService, IAuthService authService, IConnectivity connectivity)
	: IReferenceLibrarySearchApi
{
    private readonly IHttpService _httpService = httpService;
    private readonly IAuthService _authService = authService;
    private readonly IConnectivity _connectivity = connectivity;

    public KnibbletResponse GetKnibblets(IEnumerable<ClientKnibbletRequest> requests)
	{
		// Any NetworkAccess value other than Internet skips the server call and falls through to
		// the failure response below.
		if(_connectivity.NetworkAccess == NetworkAccess.Internet)
		{
			// The lambda resolves the entity id first, which blocks on the auth service, and then
			// posts; Result holds the calling thread until both steps finish.
			var result = Task.Run(async () => { return await _httpService.Post<IEnumerable<Knibblet>>($"api/v1/ReferenceLibraryApi/GetKnibblets/{GetCurrentEntityId()}", 
                requests, new CancellationToken()); }).Result;

            // Results is set only when Success is true and is null otherwise, so callers should
            // check SearchSucceeded before reading Results.
            return new KnibbletResponse
            {
                Results = result.Success ? result.Value.ToList() : null,
                SearchSucceeded = result.Success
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
            var result = Task.Run(async () => { return await _httpService.Post<List<Library>>($"api/v1/ReferenceLibraryApi/DownloadLibraryTrees/{GetCurrentEntityId()}",
                requests, new CancellationToken()); }).Result;

            return new LibraryResponse
            {
                Results = result.Success ? result.Value.ToList() : null,
                SearchSucceeded = result.Success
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
            var result = Task.Run(async () => { return await _httpService.Post<List<TreeNode>>($"api/v1/ReferenceLibraryApi/GetHeadingTrees/{GetCurrentEntityId()}",
                requests, new CancellationToken()); }).Result;

            return new HeadingResponse
            {
                Results = result.Success ? result.Value.ToList() : null,
                SearchSucceeded = result.Success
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
            // A successful response is returned as sent by the server.
            var result = Task.Run(async () => { return await _httpService.Post<KnibbletSearchResponse>($"api/v1/ReferenceLibraryApi/SearchKnibblets/{GetCurrentEntityId()}",
                searchParams, new CancellationToken()); }).Result;

            // On failure the new response sets only SearchSucceeded to false, and its other
            // members keep their defaults.
            return !result.Success ?
                new KnibbletSearchResponse
                {
                    SearchSucceeded = false
                } : result.Value;
        }

        return new KnibbletSearchResponse
        {
            SearchSucceeded = false
        };
    }

	public LibrarySearchResponse SearchLibraries(LibrarySearchParams searchParams)
	{
		throw new NotSupportedException();
	}

    /// <summary>
    /// Blocks until the auth service returns credentials and keeps only SelectedEntityId, the value
    /// that ends every endpoint path above.
    /// </summary>
    private Guid GetCurrentEntityId()
    {
        return Task.Run(async () => { return await _authService.GetCurrentUserCredentials(); }).Result.SelectedEntityId;

    }
}
