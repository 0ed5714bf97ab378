using System.Collections.Generic;

namespace ReferenceLibraryXPlatform
{
    /// <summary>
    /// The server side of the reference library: batch reads and the content search.
    /// </summary>
    public interface IReferenceLibrarySearchApi
    {
        KnibbletResponse GetKnibblets(IEnumerable<ClientKnibbletRequest> requests);
        LibraryResponse GetLibraries(IEnumerable<ClientLibraryRequest> requests);
        HeadingResponse GetHeadingTrees(IEnumerable<ClientHeadingRequest> requests);
        KnibbletSearchResponse SearchKnibblets(KnibbletSearchParams searchParams);
    }
}
