// Stand-in for Mono.Android's Android.OS.Environment: the shared (external) storage, a folder
// from the setting RALMERIA_STORAGE (default: ralmeria-storage in the temp folder).
using System.IO;

namespace Android.OS
{
    public static class Environment
    {
        public const string DirectoryDocuments = "Documents";

        public static Java.IO.File ExternalStorageDirectory
        {
            get
            {
                var path = System.Environment.GetEnvironmentVariable("RALMERIA_STORAGE");
                if (string.IsNullOrEmpty(path))
                    path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "ralmeria-storage");
                return new Java.IO.File(System.IO.Path.GetFullPath(path));
            }
        }

        public static Java.IO.File GetExternalStoragePublicDirectory(string type) =>
            new Java.IO.File(System.IO.Path.Combine(ExternalStorageDirectory.AbsolutePath, type));
    }
}
