/*
 * Describes a knibblet query: free text, paging, sorting, per-field include and exclude filters,
 * the content options wanted, the knibblets the client already holds, and an optional
 * updated-after bound.
 */
using System;
using System.Collections.Generic;

namespace ReferenceLibraryXPlatform
{
    public class KnibbletSearchParams
    {
        public string QueryString { get; set; }
        public int From { get; set; }
        public int Size { get; set; }
        public string SortBy { get; set; }
        public SortOrder SortOrder { get; set; }
        public SearchProp<string> TopicIds { get; set; }
        public SearchProp<string> GlossaryTerms { get; set; }
        public SearchProp<string> FileHash { get; set; }
        public SearchProp<Guid> RelatedLibraryIds { get; set; }
        public SearchProp<string> Tags { get; set; }
        public SearchProp<string> Categories { get; set; }
        public SearchProp<string> Language { get; set; }
        public string LocalizationKey { get; set; }
        public SearchProp<KnibbletType> KnibbletTypes { get; set; }
        public ContentOptions ContentOptions { get; set; }
        public List<ClientKnibbletRequest> CachedKnibblets { get; set; }
        public DateTime? LastUpdatedAfterUtc { get; set; }

        public KnibbletSearchParams()
        {
             // The default paging starts at offset 0 with a page size of 1000.
             Size = 1000;
             From = 0;
        }

        /// <summary>
        /// Uses the same paging defaults as the parameterless constructor and adds the given
        /// content options. All SearchProp filters are left null.
        /// </summary>
        public KnibbletSearchParams(ContentOptions options)
        {
            Size = 1000;
            From = 0;
            ContentOptions = options;
        }
    }
}
