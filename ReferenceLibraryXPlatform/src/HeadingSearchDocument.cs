/*
 * Mirrors one heading entry as stored in the search index. TreeNode's constructor reads it:
 * Heading falls back to Title, ElasticParentId becomes the node Id, and a SectionType store value
 * of "Smart" marks a smart heading.
 */
using System;
using System.Collections.Generic;

namespace ReferenceLibraryXPlatform
{
    public class HeadingSearchDocument
    {
        public string Heading { get; set; }
        public string Title { get; set; }
        public List<DisplayIdPair> KnibbletList { get; set; }
        public DateTime LastUpdatedUtc { get; set; }
        public DateTime NoteTime { get; set; }
        public Guid ElasticParentId { get; set; }
        public string ElasticType { get; set; }
        public SimplePicklist SectionType { get; set; }
    }
}
