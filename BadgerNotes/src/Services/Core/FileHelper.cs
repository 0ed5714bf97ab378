/*
 * Resolves short relative paths against the system temp folder and creates directories or writes
 * byte arrays there.
 */
using BadgerNotes.Services.Core.Interfaces;
using System.IO;

namespace BadgerNotes.Services.Core
{
    public class FileHelper : IFileHelper
    {
        public void CreateDirectory(string shortPath)
        {
            Directory.CreateDirectory(Path.Combine(GetRootPath(), shortPath));
        }

        public void WriteByteArrayToFile(string shortPath, byte[] bytes)
        {
            // FileMode.Create overwrites an existing file, but the folder must already exist, for
            // example made first through CreateDirectory.
            using (var stream = new FileStream(Path.Combine(GetRootPath(), shortPath), FileMode.Create, FileAccess.Write))
            {
                stream.Write(bytes, 0, bytes.Length);
            }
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
