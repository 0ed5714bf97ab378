/*
 * Mirrors one knibblet entry as stored in the search index. Knibblet's constructor reads part of
 * it: ElasticParentId becomes the Id, NoteTime becomes the active note time, ElasticType goes
 * through a converter, and RelatedLibraries is parsed into Guids.
 */
using System;
using System.Collections.Generic;

namespace ReferenceLibraryXPlatform
{ 
    public class KnibbletSearchDocument
    {
        public string Title { get; set; }
        public DateTime LastIndexed { get; set; }
        public Guid LastPdupId { get; set; }
        public Guid LocationId { get; set; }
        public Guid ElasticParentId { get; set; }
        public DateTime NoteTime { get; set; }
        public string Version { get; set; }
        public Guid PartId { get; set; }
        public bool Active { get; set; }
        public DateTime LastUpdatedUtc { get; set; }
        public string ElasticType { get; set; }
        public string Term { get; set; }
        public string TopicId { get; set; }
        public string Markdown { get; set; }
        /// <summary>
        /// Holds comma-separated Guid text, not a list. Knibblet splits and trims it, and drops any
        /// piece that does not parse.
        /// </summary>
        public string RelatedLibraries { get; set; }
        public bool AllowAnonymous { get; set; }
        public List<DisplayIdPair> Tags { get; set; }
        public string LocalizationKey { get; set; }
        public string LanguageCode { get; set; }
        public Guid? ThumbnailId { get; set; }
        public string Url { get; set; }
        public string Description { get; set; }
        public List<DisplayIdPair> PresentedBlocks { get; set; }
    }
}
