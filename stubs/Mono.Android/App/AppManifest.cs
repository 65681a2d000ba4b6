// Stand-in for what Android reads from the installed package's AndroidManifest.xml, found in the
// app's base directory.
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Android.App
{
    internal static class AppManifest
    {
        private static readonly XNamespace A = "http://schemas.android.com/apk/res/android";
        private static readonly Lazy<XElement> Root = new Lazy<XElement>(() =>
            XDocument.Load(System.IO.Path.Combine(AppContext.BaseDirectory, "AndroidManifest.xml")).Root);

        public static string Package => Root.Value.Attribute("package")?.Value;
        public static string VersionName => Root.Value.Attribute(A + "versionName")?.Value;
        public static int VersionCode => int.Parse(Root.Value.Attribute(A + "versionCode")?.Value ?? "0");

        // The paths file ("@xml/name" -> Resources/xml/name.xml) of the FileProvider with this authority.
        public static string FileProviderPaths(string authority)
        {
            var resource = Root.Value.Descendants("provider")
                .Where(p => (string)p.Attribute(A + "authorities") == authority)
                .Elements("meta-data")
                .Where(m => (string)m.Attribute(A + "name") == "android.support.FILE_PROVIDER_PATHS")
                .Select(m => (string)m.Attribute(A + "resource"))
                .FirstOrDefault();
            return resource == null ? null
                : System.IO.Path.Combine(AppContext.BaseDirectory, "Resources", "xml", resource.Substring("@xml/".Length) + ".xml");
        }
    }
}
