/*
 * Carries a downloaded file's full name, extension and raw bytes together.
 */
namespace BadgerNotes.Models.Http
{
    public class FileDownloadResponse
    {
        public string FileFullName { get; set; }
        public string FileExtension { get; set; }
        public byte[] FileContents { get; set; }
    }
}
