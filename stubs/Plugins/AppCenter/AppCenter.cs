// Stand-in for Microsoft.AppCenter (with Analytics and Crashes): keeps the services started;
// analytics events of a started Analytics go to standard error instead of the AppCenter portal.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        internal static readonly HashSet<Type> Started = new HashSet<Type>();

        public static void Start(string appSecret, params Type[] services)
        {
            lock (Started)
                Started.UnionWith(services);
        }
    }
}

namespace Microsoft.AppCenter.Analytics
{
    public static class Analytics
    {
        public static void TrackEvent(string name, IDictionary<string, string> properties = null)
        {
            lock (AppCenter.Started)
                if (!AppCenter.Started.Contains(typeof(Analytics)))
                    return;
            var props = properties == null ? "" : " " + string.Join(", ", properties.Select(p => $"{p.Key}={p.Value}"));
            Console.Error.WriteLine($"[analytics] {name}{props}");
        }
    }
}

namespace Microsoft.AppCenter.Crashes
{
    public static class Crashes
    {
    }
}
