// Stand-in for Mono.Android's Android.Content.ContentResolver: opens file: URIs, and content: URIs
// of the external storage documents provider (document id "primary:<path in shared storage>"),
// as a file manager hands them out; a query gives the document's display name and size.
using System;
using System.IO;
using Android.Database;
using Android.Provider;

namespace Android.Content
{
    public class ContentResolver
    {
        private const string ExternalStorageDocuments = "com.android.externalstorage.documents";

        private static string LocalPath(Android.Net.Uri uri)
        {
            if (uri.Scheme == "file")
                return uri.Path;
            if (uri.Scheme == "content" && uri.Authority == ExternalStorageDocuments && uri.LastPathSegment.StartsWith("primary:"))
                return System.IO.Path.Combine(Android.OS.Environment.ExternalStorageDirectory.AbsolutePath, uri.LastPathSegment.Substring("primary:".Length));
            throw new FileNotFoundException($"No content provider: {uri}");
        }

        public Stream OpenInputStream(Android.Net.Uri uri) => File.OpenRead(LocalPath(uri));

        public ICursor Query(Android.Net.Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder)
        {
            var file = new FileInfo(LocalPath(uri));
            if (!file.Exists)
                return null;
            return new MatrixCursor(new[] { OpenableColumns.DisplayName, OpenableColumns.Size }, new object[] { file.Name, file.Length });
        }
    }
}
