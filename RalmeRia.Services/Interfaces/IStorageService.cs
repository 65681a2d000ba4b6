/*
 * Declares storage operations for JSON objects scoped by folder name, raw content written by file
 * name alone, and a storage permission request; the write methods return the path of the written
 * file.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace RalmeRia.Services.Interfaces
{
    public interface IStorageService
    {
        Task RemoveSingleFileInFolder(string folderName, string fileName);
        Task RemoveAllFilesInFolder(string folderName);

        Task<string> WriteObjectToFile<T>(T o, string folderName, string fileName);

        Task<T> ReadObjectFromFile<T>(string folderName, string fileName);
        Task<IEnumerable<T>> ReadAllObjectsFromFolder<T>(string folderName);

        Task<string> WriteStringToFile(string fileName, string content);
        Task<string> WriteMemoryStreamToFile(string fileName, MemoryStream contentStream);

        Task<bool> EnsureStoragePermissions(string justificationText, string justificationTitle);
    }
}
