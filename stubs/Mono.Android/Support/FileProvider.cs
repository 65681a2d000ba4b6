// Stand-in for Android.Support.V4.Content.FileProvider: gives a content: URI for a file under a
// root of the paths file that the manifest's provider of that authority names (external-path:
// the shared storage).
using System;
using System.Linq;
using System.Xml.Linq;
using Android.Content;

namespace Android.Support.V4.Content
{
    public class FileProvider
    {
        public static Android.Net.Uri GetUriForFile(Context context, string authority, Java.IO.File file)
        {
            var pathsFile = Android.App.AppManifest.FileProviderPaths(authority)
                ?? throw new ArgumentException($"Couldn't find meta-data for provider with authority {authority}");
            foreach (var root in XDocument.Load(pathsFile).Root.Elements("external-path"))
            {
                var rootPath = System.IO.Path.GetFullPath(System.IO.Path.Combine(
                    Android.OS.Environment.ExternalStorageDirectory.AbsolutePath, (string)root.Attribute("path") ?? ""));
                rootPath = rootPath.TrimEnd('/') + "/";
                if (!file.AbsolutePath.StartsWith(rootPath))
                    continue;
                var relative = file.AbsolutePath.Substring(rootPath.Length);
                var encoded = string.Join("/", relative.Split('/').Select(Uri.EscapeDataString));
                return Android.Net.Uri.Parse($"content://{authority}/{Uri.EscapeDataString((string)root.Attribute("name"))}/{encoded}");
            }
            throw new ArgumentException($"Failed to find configured root that contains {file.AbsolutePath}");
        }
    }
}
