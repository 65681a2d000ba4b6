/*
 * Persists data as files in two places: JSON objects go into named subfolders under the app data
 * directory, while raw strings and memory streams go straight into the documents folder supplied
 * by the native file service. Every file operation, reads included, first takes one shared
 * semaphore, so calls on one instance run one at a time, and a method holding it must not call
 * another of these methods. Write and single-object read failures are logged and rethrown, and the
 * storage permission request is passed through to the permission service.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using RalmeRia.Common;
using RalmeRia.Common.Services;
using RalmeRia.Services.Interfaces;
using Newtonsoft.Json;
using Plugin.Permissions.Abstractions;
using Xamarin.Essentials;

namespace RalmeRia.Services.Implementations
{
    public class StorageService : IStorageService
    {
        private readonly ILogger _logger;
        private readonly INativeFileService _nativeFileService;
        private readonly IPermissionService _permissionService;
        private readonly string _rootFolderPath;
        /// <summary>
        /// Allows one holder at a time and is not reentrant; each method releases it in a finally
        /// block, so an exception thrown while working does not leave it taken.
        /// </summary>
        private readonly SemaphoreSlim _semaphore;

        public StorageService(
            ILogger logger,
            INativeFileService nativeFileService,
            IPermissionService permissionService)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _nativeFileService = nativeFileService ?? throw new ArgumentNullException(nameof(nativeFileService));
            _permissionService = permissionService ?? throw new ArgumentNullException(nameof(permissionService));

            _rootFolderPath = FileSystem.AppDataDirectory;
            _semaphore = new SemaphoreSlim(1, 1);
        }

        public async Task RemoveSingleFileInFolder(string folderName, string fileName)
        {
            try
            {
                await _semaphore.WaitAsync();

                var path = Path.Combine(_rootFolderPath, folderName);
                // A missing folder makes this a no-op; File.Delete also does nothing when the
                // named file is absent, so deleting twice is harmless.
                if (Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                    File.Delete(Path.Combine(path, fileName));
                }
            }
            finally
            {
                _semaphore.Release();
            }
        }

        public async Task RemoveAllFilesInFolder(string folderName)
        {
            try
            {
                await _semaphore.WaitAsync();

                var path = Path.Combine(_rootFolderPath, folderName);
                if (Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                    // Only files directly inside the folder are deleted; subfolders and their
                    // contents stay.
                    var files = Directory.GetFiles(path);
                    foreach (var file in files)
                    {
                        File.Delete(file);
                    }
                }
            }
            finally
            {
                _semaphore.Release();
            }
        }

        public async Task<IEnumerable<T>> ReadAllObjectsFromFolder<T>(string folderName)
        {
            var resultList = new List<T>();
            try
            {
                await _semaphore.WaitAsync();

                var path = Path.Combine(_rootFolderPath, folderName);
                // A missing folder yields an empty list rather than an error.
                if (Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                    var files = Directory.GetFiles(path);
                    foreach (var file in files)
                    {
                        // A file that cannot be parsed as T makes the whole call throw; the order
                        // of items follows Directory.GetFiles, which is not guaranteed to be
                        // sorted.
                        var element = JsonConvert.DeserializeObject<T>(File.ReadAllText(file));
                        // Duplicates are dropped using Equals, so for a class without an Equals
                        // override every file is kept, since each deserialized instance is a
                        // distinct reference.
                        if (!resultList.Contains(element))
                        {
                            resultList.Add(element);
                        }
                    }
                }
            }
            finally
            {
                _semaphore.Release();
            }

            return resultList;
        }

        public async Task<string> WriteStringToFile(string fileName, string content)
        {
            try
            {
                await _semaphore.WaitAsync();

                var filePath = GetFilePath(fileName);
                // Passing false overwrites any existing file instead of appending; the returned
                // value is the full path in the documents folder.
                using (var sw = new StreamWriter(filePath, false))
                {
                    await sw.WriteAsync(content);
                }

                return filePath;
            }
            catch (Exception e)
            {
                _logger.Error(
                    $"Error while writing the file [{fileName}] to the filesystem.{Environment.NewLine}{e}");
                throw;
            }
            finally
            {
                _semaphore.Release();
            }
        }

        public async Task<string> WriteMemoryStreamToFile(string fileName, MemoryStream contentStream)
        {
            try
            {
                await _semaphore.WaitAsync();

                var filePath = GetFilePath(fileName);
                if (File.Exists(filePath))
                {
                    File.Delete(filePath);
                }

                using (var file = File.Open(filePath, FileMode.Create))
                {
                    // Rewinding copies the whole buffer wherever the caller left the position; a
                    // stream left at position 10 of 10 bytes would otherwise copy nothing and
                    // yield an empty file.
                    contentStream.Position = 0;
                    contentStream.CopyTo(file);
                    file.Flush();
                    file.Close();
                }

                return filePath;
            }
            catch (Exception e)
            {
                _logger.Error(
                    $"Error while writing the file [{fileName}] to the filesystem.{Environment.NewLine}{e}");
                throw;
            }
            finally
            {
                _semaphore.Release();
            }
        }

        public async Task<string> WriteObjectToFile<T>(T o, string folderName, string fileName)
        {
            try
            {
                await _semaphore.WaitAsync();

                var folderPath = Path.Combine(_rootFolderPath, folderName);
                // Creates the folder on first write and does nothing if it already exists.
                Directory.CreateDirectory(folderPath);

                var fileContent = JsonConvert.SerializeObject(o);
                var filePath = Path.Combine(folderPath, fileName);

                // WriteAllText replaces any previous file of the same name, so the last write for
                // a given folder and file name wins.
                File.WriteAllText(filePath, fileContent);

                return filePath;
            }
            catch (Exception e)
            {
                _logger.Error(
                    $"Error while writing the file [{fileName}] to the filesystem.{Environment.NewLine}{e}");
                throw;
            }
            finally
            {
                _semaphore.Release();
            }
        }

        public async Task<T> ReadObjectFromFile<T>(string folderName, string fileName)
        {
            try
            {
                await _semaphore.WaitAsync();

                var folderPath = Path.Combine(_rootFolderPath, folderName);
                // A missing folder or file returns default(T), which is null for reference types,
                // instead of throwing, so callers must handle that case; only I/O and parse
                // failures reach the catch.
                if (!Directory.Exists(folderPath))
                {
                    return default(T);
                }

                var filePath = Path.Combine(folderPath, fileName);
                if (!File.Exists(filePath))
                {
                    return default(T);
                }

                var fileContent = File.ReadAllText(filePath);
                return JsonConvert.DeserializeObject<T>(fileContent);
            }
            catch (Exception e)
            {
                _logger.Error(
                    $"Error while reading the file [{fileName}] from the filesystem.{Environment.NewLine}{e}");
                throw;
            }
            finally
            {
                _semaphore.Release();
            }
        }

        public async Task<bool> EnsureStoragePermissions(string justificationText, string justificationTitle)
        {
            // Unlike the file methods this does not take the semaphore, so it can run alongside a
            // file operation.
            return await _permissionService.EnsureHasPermissions(Permission.Storage, justificationText,
                justificationTitle);
        }

        private string GetFilePath(string fileName)
        {
            // String and stream writes land here, outside the app data root used by the object
            // methods, so their file names are not scoped by any folder name.
            return Path.Combine(_nativeFileService.GetDocumentsFolder(), fileName);
        }
    }
}
