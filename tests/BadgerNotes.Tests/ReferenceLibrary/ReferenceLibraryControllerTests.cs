/*
 * Tests how ReferenceLibraryController chooses between the in-memory cache and the search API.
 * Fresh cached libraries are served without a call, stale and missing ones go to the server
 * together, and a failed call falls back to stale copies. xUnit makes a new instance for each
 * test, so each test starts with an empty cache and no recorded batches. Get builds a new
 * controller over these with a 30-minute cache delay.
 */
using ReferenceLibraryXPlatform;

namespace BadgerNotes.Tests.ReferenceLibrary;

/// <summary>
/// The cache-then-server rules of ReferenceLibraryController over the in-memory cache.
/// </summary>
public class ReferenceLibraryControllerTests
{
    /// <summary>Records each batch the controller sends and answers with what the test sets.</summary>
    private class RecordingSearchApi : IReferenceLibrarySearchApi
    {
        /// <summary>
        /// One list per GetLibraries call, so a test can count the calls and read each batch's
        /// requests.
        /// </summary>
        public List<List<ClientLibraryRequest>> LibraryBatches { get; } = new();
        /// <summary>
        /// By default each requested id is answered with a library of that id, updated now; tests
        /// replace this to return a stray id or a failed search.
        /// </summary>
        public Func<List<ClientLibraryRequest>, LibraryResponse> Answer { get; set; } =
            requests => new LibraryResponse { SearchSucceeded = true, Results = requests.Select(r => NewLibrary(r.Id, DateTime.UtcNow)).ToList() };

        public LibraryResponse GetLibraries(IEnumerable<ClientLibraryRequest> requests)
        {
            // Materialized once, so the recorded batch and the answer see the same requests.
            var batch = requests.ToList();
            LibraryBatches.Add(batch);
            return Answer(batch);
        }

        /// <summary>
        /// Only library lookups are used here; the other calls throw, so any use of them fails the
        /// test.
        /// </summary>
        public KnibbletResponse GetKnibblets(IEnumerable<ClientKnibbletRequest> requests) => throw new NotSupportedException();
        public HeadingResponse GetHeadingTrees(IEnumerable<ClientHeadingRequest> requests) => throw new NotSupportedException();
        public KnibbletSearchResponse SearchKnibblets(KnibbletSearchParams searchParams) => throw new NotSupportedException();
    }

    /// <summary>
    /// A library last updated within this span is fresh: one updated five minutes ago is, and one
    /// updated two hours ago is not.
    /// </summary>
    private static readonly TimeSpan CacheDelay = TimeSpan.FromMinutes(30);
    private readonly InMemoryCache _cache = new();
    private readonly RecordingSearchApi _server = new();

    private static Library NewLibrary(Guid id, DateTime updated) =>
        new() { Id = id, Title = "Library " + id, LastUpdatedUtc = updated, Root = new TreeNode() };

    /// <summary>
    /// Each call builds a new controller over the same cache and server, so a later call sees what
    /// an earlier one cached.
    /// </summary>
    private List<Library> Get(params Guid[] ids) =>
        new ReferenceLibraryController(_cache, _server, CacheDelay)
            .GetLibraries(ids.Select(id => new ClientLibraryRequest(id, ContentOptions.NoContent)).ToList());

    [Fact]
    public void FreshCachedItemsAreNotAskedForAgain()
    {
        var id = Guid.NewGuid();
        _cache.Persist(NewLibrary(id, DateTime.UtcNow.AddMinutes(-5)));

        var result = Get(id);

        Assert.Equal(id, Assert.Single(result).Id);
        Assert.Empty(_server.LibraryBatches);
    }

    [Fact]
    public void StaleAndMissingItemsGoToTheServerInOneBatchWithTheirCachedTimes()
    {
        var fresh = Guid.NewGuid();
        var stale = Guid.NewGuid();
        var missing = Guid.NewGuid();
        var staleTime = DateTime.UtcNow.AddHours(-2);
        _cache.Persist(NewLibrary(fresh, DateTime.UtcNow));
        _cache.Persist(NewLibrary(stale, staleTime));

        // Stale is asked for twice, yet the single batch holds it once, so duplicate ids are
        // merged before the call.
        var result = Get(fresh, stale, missing, stale);

        var batch = Assert.Single(_server.LibraryBatches);
        // OrderBy on g != stale puts stale first, because false sorts before true, so the check
        // does not depend on the batch's order.
        Assert.Equal(new[] { stale, missing }, batch.Select(r => r.Id).OrderBy(g => g != stale));
        // Each request carries the cached copy's LastUpdatedUtc, or DateTime.MinValue when nothing
        // is cached.
        Assert.Equal(staleTime, batch.Single(r => r.Id == stale).LastUpdatedUtc);
        Assert.Equal(DateTime.MinValue, batch.Single(r => r.Id == missing).LastUpdatedUtc);
        Assert.Equal(new[] { fresh, stale, missing }.OrderBy(g => g), result.Select(l => l.Id).OrderBy(g => g));
        // The server's answer for the missing id was written to the cache with its new time.
        Assert.True(_cache.GetLibrary(missing).LastUpdatedUtc > DateTime.UtcNow.AddMinutes(-1));
    }

    [Fact]
    public void AnAnswerHoldingAnIdThatWasNotAskedForIsRefused()
    {
        _server.Answer = _ => new LibraryResponse { SearchSucceeded = true, Results = new() { NewLibrary(Guid.NewGuid(), DateTime.UtcNow) } };

        // An answer holding an id that was never asked for makes the controller throw
        // KeyNotFoundException.
        Assert.Throws<KeyNotFoundException>(() => Get(Guid.NewGuid()));
    }

    [Fact]
    public void AFailedCallServesStaleCopiesAndThrowsForItemsWithNoCopy()
    {
        var stale = Guid.NewGuid();
        _cache.Persist(NewLibrary(stale, DateTime.UtcNow.AddHours(-2)));
        _server.Answer = _ => new LibraryResponse { SearchSucceeded = false };

        // A failed search still serves the stale cached copy.
        Assert.Equal(stale, Assert.Single(Get(stale)).Id);
        // With one id that has no copy, the whole call throws; xUnit's Throws requires the exact
        // type Exception, not a subclass.
        Assert.Throws<Exception>(() => Get(stale, Guid.NewGuid()));
    }
}
