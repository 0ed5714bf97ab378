/*
 * File operations take short paths; GetFullPath and GetRootPath expose the full forms.
 */
namespace BadgerNotes.Services.Core.Interfaces;

public interface IFileHelper
{
    void CreateDirectory(string shortPath);

    void WriteByteArrayToFile(string shortPath, byte[] bytes);

    string GetFullPath(string shortPath);

    string GetRootPath();
}
