/*
 * Imports a firmware file that another app hands over through a view intent and saves it to the
 * app's firmware folder. HandleIntentAsync picks a reader by the intent's URI scheme. File URIs
 * first need storage permission and take their name from the last path segment, while content URIs
 * ask the provider for a display name. Either reader loads the whole stream into an StmFile
 * stamped with the current time, which is written to storage before a success alert. Any exception
 * on the way is logged at debug level and turned into an error alert, so it never reaches the
 * caller.
 */
using System;
using System.Threading.Tasks;
using RalmeRia.Common;
using RalmeRia.Common.Services;
using RalmeRia.Services.Interfaces;
using Android.Content;
using Android.Database;
using Android.Provider;
using RalmeRia.Dtos;
using RalmeRia.Helpers;
using RalmeRia.Properties;
using Java.IO;

namespace RalmeRia.Droid.Services
{
    internal class FirmwareImporter
    {
        private const string FileScheme = "file";
        private const string ContentScheme = "content";

        private readonly IStorageService _storageService;
        private readonly INorvedexDialogService _dialogService;
        private readonly ILogger _logger;

        public FirmwareImporter(IStorageService storageService
            , INorvedexDialogService dialogService
            , ILogger logger)
        {
            _storageService = storageService ?? throw new ArgumentNullException(nameof(storageService));
            _dialogService = dialogService ?? throw new ArgumentNullException(nameof(dialogService));
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        }

        public async Task HandleIntentAsync(Context context, Intent intent)
        {
            try
            {
                StmFile stmFile;
                // The comparison ignores case, so "FILE" and "file" take the same path.
                if (string.Equals(intent.Scheme, FileScheme, StringComparison.OrdinalIgnoreCase))
                {
                    // Permission is awaited before the file is opened, because a raw file path
                    // needs storage access, while a content URI is read through its provider.
                    await _storageService.EnsureStoragePermissions(AppResourceStrings.Firmware_Import_Storage_Permission_Justification, null);
                    stmFile = CreateStmFileFromFileIntent(context, intent);
                }
                else if (string.Equals(intent.Scheme, ContentScheme, StringComparison.OrdinalIgnoreCase))
                {
                    stmFile = CreateStmFileFromContentIntent(context, intent);
                } else {
                    // Any other scheme, e.g. http, is caught below and ends in the error alert.
                    throw new NotSupportedException($"Unsupported scheme '{intent.Scheme}'");
                }

                // The stored file takes the cleaned source name as its file name inside the
                // firmware folder.
                await _storageService.WriteObjectToFile(stmFile, AppConstants.FirmwareFolder, stmFile.FileName);
                await _dialogService.AlertAsync(string.Format(AppResourceStrings.Firmware_Import_Message_Success, stmFile.FileName), AppResourceStrings.Success);
            }
            catch (Exception ex)
            {
                _logger.Debug($"Failed to handle FileIntent.{Environment.NewLine}{ex.Message}");
                await _dialogService.AlertAsync(AppResourceStrings.Firmware_Import_Message_Error, AppResourceStrings.Error_Loading_Failed);
            }
        }

        private StmFile CreateStmFileFromFileIntent(Context context, Intent intent)
        {
            string fileName = GetPlainFileName(intent.Data.LastPathSegment);
            using (var stream = context.ContentResolver.OpenInputStream(intent.Data))
            {
                // The whole file is read into memory before the StmFile is built.
                byte[] fileBytes = stream.ToArray();
                return new StmFile(fileName, fileBytes) { DateAdded = DateTime.Now };
            }
        }

        private StmFile CreateStmFileFromContentIntent(Context context, Intent intent)
        {
            using (ICursor cursor = context.ContentResolver.Query(intent.Data, null, null, null, null))
            {
                cursor.MoveToFirst();
                // Only the first row is read. DisplayName is the name the provider shows to users
                // and can differ from the URI's path.
                string fileName = GetPlainFileName(cursor.GetString(cursor.GetColumnIndex(OpenableColumns.DisplayName)));
                using (var stream = context.ContentResolver.OpenInputStream(intent.Data))
                {
                    byte[] fileBytes = stream.ToArray();
                    return new StmFile(fileName, fileBytes) { DateAdded = DateTime.Now };
                }
            }
        }

        /// <summary>
        /// Reduces a name to its last path component, treating backslashes as separators too, so
        /// "a\b/fw.stm" becomes "fw.stm". A null name becomes empty, and empty, whitespace, "." or
        /// ".." results throw ArgumentException, which HandleIntentAsync reports as an import
        /// error.
        /// </summary>
        private static string GetPlainFileName(string name)
        {
            string plain = System.IO.Path.GetFileName((name ?? string.Empty).Replace('\\', '/'));
            if (string.IsNullOrWhiteSpace(plain) || plain == "." || plain == "..")
                throw new ArgumentException($"Invalid file name '{name}'");
            return plain;
        }
    }
}
