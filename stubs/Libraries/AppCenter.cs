// Stand-in for Microsoft.AppCenter, Microsoft.AppCenter.Analytics and Microsoft.AppCenter.Crashes:
// AppCenter.Start turns on the services it is given; Analytics then prints each tracked event to
// standard output as one line ("Analytics: Name" plus any properties) instead of sending it.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        static readonly HashSet<Type> started = new HashSet<Type>();

        public static void Start(string appSecret, params Type[] services)
        {
            foreach (var s in services) started.Add(s);
        }

        internal static bool IsStarted(Type service) => started.Contains(service);
    }
}

namespace Microsoft.AppCenter.Analytics
{
    public static class Analytics
    {
        public static void TrackEvent(string name, IDictionary<string, string> properties = null)
        {
            if (!AppCenter.IsStarted(typeof(Analytics))) return; // like the SDK: nothing is tracked before Start
            var props = properties == null || properties.Count == 0 ? "" : " " + string.Join(", ", properties.Select(p => p.Key + "=" + p.Value));
            Console.WriteLine("Analytics: " + name + props);
        }
    }
}

namespace Microsoft.AppCenter.Crashes
{
    public static class Crashes { }
}
