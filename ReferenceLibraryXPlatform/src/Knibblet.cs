/*
 * Holds one knibblet as served to the client: its content in Markdown, HTML or Base64 form, plus
 * metadata. The search-document constructor copies metadata from an index hit, maps the index type
 * string through the supplied converter, and parses the comma-separated related library list; it
 * leaves the content fields unset. InjectJavascriptParameters later rewrites a placeholder
 * assignment inside HTMLContent with real page parameters.
 */
using System;
using System.Collections.Generic;

namespace ReferenceLibraryXPlatform
{
    public class Knibblet : ICacheItem
    {
        public Guid Id { get; set; }
        public string Title { get; set; }
        public DateTime LastUpdatedUtc { get; set; }
        public DateTime ActiveNoteTime { get; set; }
        public string MarkdownContent { get; set; }
        public string HTMLContent { get; set; }
        public string Base64Content { get; set; }
        public string Base64ContentMimeType { get; set; }
        public KnibbletType KnibbletType { get; set; }
        public string Term { get; set; }
        public string TopicId { get; set; }
        public string FileName { get; set; }
        public List<DisplayIdPair> Tags { get; set; }
        public List<Guid> RelatedLibraryIds { get; set; }
        public string LocalizationKey { get; set; }
        public string LanguageCode { get; set; }
        public Guid? ThumbnailId { get; set; }
        public string Base64Thumbnail { get; set; }
        public string Base64ThumbnailMimeType { get; set; }
        public string Url { get; set; }
        public string Description { get; set; }
        public List<RptBlk_TypeInfo> CustomReportBlocks { get; set; }

        public Knibblet() { }

        public Knibblet(KnibbletSearchDocument searchDoc, ElasticTypeToKnibbletType typeConverter)
        {
            // The index entry's parent id becomes this knibblet's Id.
            Id = searchDoc.ElasticParentId;
            Title = searchDoc.Title;
            LastUpdatedUtc = searchDoc.LastUpdatedUtc;
            ActiveNoteTime = searchDoc.NoteTime;
            // The caller's converter decides which KnibbletType an index type string maps to,
            // including strings it does not recognise.
            KnibbletType = typeConverter(searchDoc.ElasticType);
            // RelatedLibraryIds stays null when the field is null or empty. It becomes an empty
            // list only when every piece fails to parse.
            if (!string.IsNullOrEmpty(searchDoc.RelatedLibraries))
            {
                RelatedLibraryIds = new List<Guid>();

                // Each comma-separated piece is trimmed and parsed on its own. A piece that is not
                // a valid Guid is dropped by the empty catch, and the remaining pieces are still
                // added.
                string[] ids = searchDoc.RelatedLibraries.Split(',');

                foreach (string idString in ids)
                {
                    try
                    {
                        RelatedLibraryIds.Add(new Guid(idString.Trim()));
                    }
                    catch (Exception) { }
                }
            }
            Term = searchDoc.Term;
            TopicId = searchDoc.TopicId;
            Tags = searchDoc.Tags;
            LocalizationKey = searchDoc.LocalizationKey;
            LanguageCode = searchDoc.LanguageCode;
            ThumbnailId = searchDoc.ThumbnailId;
            Url = searchDoc.Url;
        }

        public void InjectJavascriptParameters(string pageParameters)
        {
            // Null or empty HTML is left unchanged.
            if (!String.IsNullOrEmpty(HTMLContent))
            {
                // This string will need to be literal in JavaScript as well if we want it to work with multiple clients.
                string jsPageParamInsertPattern = @"'{{pageParameters}}'";      

                // Replaces the exact text _htmlRenderPageParameters='{{pageParameters}}'; with an
                // assignment of pageParameters, inserted as given. Spacing must match exactly, and
                // HTML without that text is left unchanged.
                HTMLContent = HTMLContent.Replace($"_htmlRenderPageParameters={jsPageParamInsertPattern};", $"_htmlRenderPageParameters = {pageParameters};");
            }
        }
    }
}
