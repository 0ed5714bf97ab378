/*
 * Builds paths under the system temp folder and creates directories or writes byte arrays there.
 * Each method joins the short path onto GetRootPath through Path.Combine.
 */
using System.IO;

namespace BadgerNotes.Helpers
{
    public class FileHelper : IFileHelper
    {
        public void CreateDirectory(string shortPath)
        {
            Directory.CreateDirectory(Path.Combine(GetRootPath(), shortPath));
        }

        public void WriteByteArrayToFile(string shortPath, byte[] bytes)
        {
            // FileMode.Create replaces any existing file at this path, so the file ends up holding
            // exactly these bytes.
            using var outputStream = new FileStream(Path.Combine(GetRootPath(), shortPath), FileMode.Create, FileAccess.Write);
            outputStream.Write(bytes, 0, bytes.Length);
        }

        public string GetFullPath(string shortPath)
        {
            return Path.Combine(GetRootPath(), shortPath);
        }

        public string GetRootPath()
        {
            return Path.GetTempPath();
        }
    }
}
