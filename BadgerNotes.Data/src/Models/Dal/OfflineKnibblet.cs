using BadgerNotes.Data.Models.Interfaces;
using Newtonsoft.Json;
using ReferenceLibraryXPlatform;
using SQLite;

namespace BadgerNotes.Data.Models.Dal
{
    /// <summary>
    /// Only some fields apply to a given row, as the field notes describe; the others may stay
    /// empty.
    /// </summary>
    public class OfflineKnibblet : IOfflineKnibblet
    {
        [PrimaryKey]
        public Guid Id { get; set; }

        public string Title { get; set; }

        public DateTime LastUpdatedUtc { get; set; }

        public DateTime ActiveNoteTime { get; set; }

        public string MarkdownContent { get; set; }

        public string HTMLContent { get; set; }

        public string Base64Content { get; set; }

        /// <summary>
        /// Mobile Data is a Topic
        /// </summary>
        public KnibbletType KnibbletType { get; set; }

        /// <summary>
        /// Mobile Data is a Glossary
        /// </summary>
        public string Term { get; set; }

        /// <summary>
        /// Mobile Data is a Quiz
        /// </summary>
        public string TopicId { get; set; }

        /// <summary>
        /// Mobile Data is a Media Asset
        /// </summary>
        public string FileName { get; set; }

        /// <summary>
        /// Mobile Data is a Media Asset
        /// </summary>
        public string Base64Thumbnail { get; set; }

        /// <summary>
        /// Mobile Data is a Media Asset
        /// </summary>
        public Guid ThumbnailId { get; set; }

        /// <summary>
        /// Mobile Data is a URL
        /// </summary>
        public string Url { get; set; }

        public string Description { get; set; }

        public string LanguageCode { get; set; }

        public string LocalizationKey { get; set; }

        /// <summary>
        /// The list itself is not stored; it is kept through the JSON column below.
        /// </summary>
        [Ignore]
        public List<Guid> RelatedLibraryIds { get; set; }

        /// <summary>
        /// An empty or null column leaves RelatedLibraryIds null instead of an empty list.
        /// </summary>
        public string RelatedLibraryIdsJson
        {
            get => RelatedLibraryIds == null ? null : JsonConvert.SerializeObject(RelatedLibraryIds);
            set
            {
                if (!String.IsNullOrEmpty(value))
                {
                    RelatedLibraryIds = JsonConvert.DeserializeObject<List<Guid>>(value);
                }
            }
        }
    }
}
