/*
 * Hands files to other Android apps through the system share sheet and finds the public Documents
 * folder. OpenFileNative maps the file extension to a MIME type, wraps the path in a FileProvider
 * content URI, and starts a chooser from the application context.
 */
using System;
using Android.App;
using Android.Views;
using RalmeRia.Services.Interfaces;
using Java.IO;
using Environment = Android.OS.Environment;
using File = Java.IO.File;
using Uri = Android.Net.Uri;
using Android.Content;
using Android.Support.V4.Content;
using Android.OS;

namespace RalmeRia.Droid.Services
{
    public class NativeFileService : INativeFileService
    {
        #region Public Methods
        public void OpenFileNative(string path)
        {
            // Takes the text after the last dot and lower-cases it, so "Report.PDF" gives "pdf". A
            // path with no dot yields the whole path, which falls to the octet-stream default.
            string ext = path.Substring(path.LastIndexOf(".", StringComparison.Ordinal) + 1).ToLower();
            string type;
            switch (ext)
            {
                case "pdf":
                    type = "application/pdf";
                    break;
                case "csv":
                    type = "text/csv";
                    break;
                default:
                    type = "application/octet-stream";
                    break;
            }
            var filetoshare = new Java.IO.File(path);
            // A FileProvider content URI lets the receiving app read the file without a direct
            // file path. The authority must match a provider declared for the app.
            global::Android.Net.Uri uri = FileProvider.GetUriForFile(Application.Context,"com.calnolio.ralmeria.provider", filetoshare);
            Intent intent = new Intent(Intent.ActionSend);
            intent.SetType(type).PutExtra(Intent.ExtraStream, uri);
            intent.PutExtra(Intent.ExtraText, string.Empty);
            intent.PutExtra(Intent.ExtraSubject, string.Empty);
            var shareIntent = Intent.CreateChooser(intent, "Title");

            shareIntent.SetFlags(ActivityFlags.ClearTop);
            // NewTask is needed because the activity is started from the application context
            // rather than from an Activity.
            shareIntent.SetFlags(ActivityFlags.NewTask);

            Application.Context.StartActivity(shareIntent);
        }
        public string GetDocumentsFolder()
        {
            var docsFolder = Environment.GetExternalStoragePublicDirectory(Environment.DirectoryDocuments);
            // Mkdirs creates the folder and any missing parents when they are absent.
            new File(docsFolder.AbsolutePath).Mkdirs();
            return docsFolder.AbsolutePath;
        }
        #endregion
    }
}
