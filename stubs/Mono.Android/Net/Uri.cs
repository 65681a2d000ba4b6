// Stand-in for Mono.Android's Android.Net.Uri: scheme, authority and path of a file: or content: URI.
using System;
using System.Linq;

namespace Android.Net
{
    public class Uri
    {
        private readonly string _text;

        private Uri(string text)
        {
            _text = text;
            var colon = text.IndexOf(':');
            Scheme = colon > 0 ? text.Substring(0, colon) : null;
            var rest = text.Substring(colon + 1);
            // The query and fragment are dropped from every part but ToString; Android's Uri also
            // keeps them and exposes them as Query and Fragment.
            var end = rest.IndexOfAny(new[] { '?', '#' });
            if (end >= 0)
                rest = rest.Substring(0, end);
            if (rest.StartsWith("//"))
            {
                var slash = rest.IndexOf('/', 2);
                Authority = slash < 0 ? rest.Substring(2) : rest.Substring(2, slash - 2);
                rest = slash < 0 ? "" : rest.Substring(slash);
            }
            EncodedPath = rest;
        }

        public string Scheme { get; }
        public string Authority { get; }
        public string EncodedPath { get; }
        public string Path => System.Uri.UnescapeDataString(EncodedPath);

        public string LastPathSegment =>
            EncodedPath.Split('/').Where(s => s.Length > 0).Select(System.Uri.UnescapeDataString).LastOrDefault();

        public static Uri Parse(string uriString) => new Uri(uriString);

        public static Uri FromFile(Java.IO.File file) =>
            new Uri("file://" + string.Join("/", file.AbsolutePath.Split('/').Select(System.Uri.EscapeDataString)));

        public override string ToString() => _text;
    }
}
