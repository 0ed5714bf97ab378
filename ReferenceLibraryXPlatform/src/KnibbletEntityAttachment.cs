using System.IO;

namespace ReferenceLibraryXPlatform
{
    /// <summary>
    /// Entity attachment model.
    /// </summary>
    public struct KnibbletEntityAttachment
    {
        /// <summary>
        /// A filename, e.g. "File One.jpg", without any directory information.
        /// </summary>
        public string Filename { get; set; }

        /// <summary>
        /// An open stream that contains the attachment.
        /// </summary>
        public Stream Stream { get; set; }

        /// <summary>
        /// The MIME type of the attachment, e.g. "image/jpeg".
        /// </summary>
        public string MimeType { get; set; }
    }
}
