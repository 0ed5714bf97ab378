/*
 * Defines the shared vocabulary for the reference library client: the kinds of content item, a
 * flag set of content options, the delegate shapes used by the controller's generic
 * cache-then-server routine, and the interfaces for request items, server responses, cached items,
 * item managers and the local cache. Requests and cached items are both keyed by a Guid Id and
 * carry a LastUpdatedUtc, and that pairing is what lets the controller decide whether a cached
 * copy is fresh enough to skip the server.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace ReferenceLibraryXPlatform
{
    /// <summary>
    /// Each member carries a Description attribute holding a lowercase name; Unknown is the first
    /// member, so it is the default value of the enum.
    /// </summary>
    public enum KnibbletType
    {
        [Description("unknown")]
        Unknown,

        [Description("leaflet")]
        Leaflet,

        [Description("topic")]
        Topic,

        [Description("urllink")]
        URLLink,

        [Description("heading")]
        Heading,

        [Description("program")]
        Program,

        [Description("plan")]
        Plan,

        [Description("template")]
        Template,

        [Description("hyperlink")]
        Hyperlink,

        [Description("leafAdapter")]
        LeafAdapter,

        [Description("chart")]
        Chart
    }

    public enum HeadingType
    {
        Dumb,
        Smart
    }

    /// <summary>
    /// Every member is a distinct power of two, so options combine with bitwise OR, for example
    /// IncludeContent | IncludeCSS gives 6.
    /// </summary>
    [Flags]
    public enum ContentOptions
    {
        /// <summary>
        /// NoContent is 1, not 0, so a zero value matches no named option and NoContent can be
        /// combined with other flags.
        /// </summary>
        NoContent = 1,
        IncludeContent = 2,
        IncludeCSS = 4,
        IncludeHTMLBodyTag = 8,
        IncludeInlineImages = 0x10,
        IncludeMarkdown = 0x20,
        IncludeThumbnail = 0x40,
        IncludeDescription = 0x80,
        IncludeRptBlkInfo = 0x100,
        GlossaryTerms = 0x200,
        GlossaryMaternity = 0x400
    }

    /// <summary>
    /// Builds the message for a request item that could not be found.
    /// </summary>
    internal delegate string GenerateErrorMessage<TRequest>(TRequest missing);
    /// <summary>
    /// Returns the cached item for a request; the controller treats null as not cached.
    /// </summary>
    internal delegate TResult GetItemFromCache<TResult, TRequest>(TRequest request);
    /// <summary>
    /// Sends a whole batch of requests in one call and returns the combined server response.
    /// </summary>
    internal delegate IServerResponse<TResult> QueryServer<TResult, TRequest>(IEnumerable<TRequest> requests);
    /// <summary>
    /// Stores one item, together with the request that produced it, in the local cache.
    /// </summary>
    internal delegate void Persist<TResult, TRequest>(TRequest request, TResult item);

    /// <summary>
    /// A request for one cached item: its id, and the time of the copy the client holds.
    /// </summary>
    public interface IRequestItem
    {
        Guid Id { get; }
        /// <summary>
        /// Settable because the controller overwrites it before querying the server: it holds the
        /// cached copy's time, or DateTime.MinValue when nothing is cached.
        /// </summary>
        DateTime LastUpdatedUtc { get; set; }
    }

    /// <summary>
    /// The server's answer to a batch request: the items, and whether the call succeeded.
    /// </summary>
    public interface IServerResponse<T>
    {
        List<T> Results { get; set; }
        bool SearchSucceeded { get; set; }
    }

    public interface ICacheItem
    {
        /// <summary>
        /// Compared with the current time minus the cache delay to decide freshness, and set to
        /// DateTime.UtcNow after a successful server query.
        /// </summary>
        DateTime LastUpdatedUtc { get; set; }
        Guid Id { get; set; }
    }

    public interface IKnibbletDirectory
    {
        IEnumerable<IKnibbletManager> GetKnibbletInfos();
        IKnibbletManager GetKnibbletManagerByElasticType(string elasticType);
        IKnibbletManager GetKnibbletManager(KnibbletType knibbletType);
    }

    public interface IKnibbletManager
    {
        KnibbletType KnibbletType { get; }
        string DigString { get; }
        string ElasticType { get; }
        Type SearchDocType { get; }
        Type DigType { get; }

        string GetDisplayHTML(Guid id, DateTime noteTime, ContentOptions options);
        KnibbletEntityAttachment GetFileContent(Guid id, DateTime noteTime);
        KnibbletEntityAttachment GetFileContent(Guid id);
        KnibbletEntityAttachment GetThumbnailContent(Guid id);
        KnibbletEntityAttachment GetAttachment(Guid attachmentId);
    }

    public interface IReferenceLibraryCache
    {
        Knibblet GetKnibblet(ClientKnibbletRequest request);
        Library GetLibrary(Guid libraryId);
        IEnumerable<Library> GetAllLibrarys();
        TreeNode GetHeadingTree(Guid headingId);

        List<Knibblet> Search(KnibbletSearchParams searchParams);
        List<Library> Search(LibrarySearchParams searchParams);

        /// <summary>
        /// Unlike the other Persist overloads, this one also receives the request, so a knibblet
        /// can be stored along with the request that produced it.
        /// </summary>
        void Persist(ClientKnibbletRequest request, Knibblet knibblet);
        void Persist(Library library);
        void Persist(TreeNode heading);
        void EvictHeadingFromPersistence(Guid headingId);
        void EvictLibraryFromPersistence(Guid libraryId);

        void EvictKnibbletFromPersistence(Guid knibbletId);
        void EvictAll();
    }
}
