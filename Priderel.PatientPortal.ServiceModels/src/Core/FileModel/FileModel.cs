/*
 * Holds a file's raw bytes together with its file name.
 */
namespace Priderel.PatientPortal.ServiceModels.Core.FileModel
{
    public class FileModel
    {
        public byte[] Bytes { get; set; }
        public string Filename { get; set; }
    }
}
