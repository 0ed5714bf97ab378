/*
 * Plain holder for a downloaded file's bytes, full name and extension.
 */
namespace BadgerNotes.Services.WebServices.Http
{
    public class FileDownloadResponse
    {
        public byte[] FileContents { get; set; }

        public string FileFullName { get; set; }

        public string FileExtension { get; set; }
    }
}
