/*
 * Represents one node of a library's heading tree, with its child nodes, type and timestamps. The
 * search-document constructor fills a node from an index hit but gives it no children. Children
 * starts as an empty list in both constructors, so a tree is assembled by adding to it afterwards.
 */
using System;
using System.Collections.Generic;

namespace ReferenceLibraryXPlatform
{
    public class TreeNode : ICacheItem
    {
        public Guid Id { get; set; }
        public string Heading { get; set; }
        public KnibbletType KnibbletType { get; set; }
        public List<TreeNode> Children { get; set; }
        public HeadingType HeadingType { get; set; }
        public DateTime ActiveNoteTime { get; set; }
        public DateTime LastUpdatedUtc { get; set; }

        public TreeNode()
        {
            Children = new List<TreeNode>();
        }

        public TreeNode(HeadingSearchDocument searchDoc, ElasticTypeToKnibbletType typeConverter)
        {
            ActiveNoteTime = searchDoc.NoteTime;
            // Heading falls back to Title when Heading is null or empty.
            Heading = string.IsNullOrEmpty(searchDoc.Heading) ? searchDoc.Title : searchDoc.Heading;
            Id = searchDoc.ElasticParentId;
            KnibbletType = typeConverter(searchDoc.ElasticType);
            LastUpdatedUtc = searchDoc.LastUpdatedUtc;
            // Only the exact store value "Smart" gives a smart heading; a null SectionType or any
            // other value is a plain (Dumb) heading.
            HeadingType = searchDoc.SectionType?.StoreValue == "Smart" ? HeadingType.Smart : HeadingType.Dumb;
            Children = new List<TreeNode>();
        }
    }
}
