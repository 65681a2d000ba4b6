/*
 * Declares platform-specific file hooks: opening a file natively and locating the documents
 * folder.
 */
namespace RalmeRia.Services.Interfaces
{
    public interface INativeFileService
    {
        void OpenFileNative(string path);
        string GetDocumentsFolder();
    }
}
