// Stand-in for the Microsoft.AppCenter packages: App Center start, the Analytics and Crashes switches, and tracked errors kept for the stand-in phone and tests.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        static readonly List<Type> startedServices = new List<Type>();

        /// <summary>The app secret string given to Start, as written.</summary>
        public static string StartedSecret { get; private set; }

        public static IReadOnlyList<Type> StartedServices => startedServices;

        public static void Start(string appSecret, params Type[] services)
        {
            StartedSecret = appSecret;
            foreach (var service in services)
            {
                if (!startedServices.Contains(service))
                {
                    startedServices.Add(service);
                }
            }
        }
    }
}

namespace Microsoft.AppCenter.Analytics
{
    public static class Analytics
    {
        static bool enabled = true;

        public static Task SetEnabledAsync(bool enabled)
        {
            Analytics.enabled = enabled;
            return Task.CompletedTask;
        }

        public static Task<bool> IsEnabledAsync() => Task.FromResult(enabled);
    }
}

namespace Microsoft.AppCenter.Crashes
{
    public static class Crashes
    {
        static readonly List<(Exception Exception, IDictionary<string, string> Properties)> trackedErrors =
            new List<(Exception Exception, IDictionary<string, string> Properties)>();

        static bool enabled = true;

        /// <summary>Errors sent to App Center, oldest first.</summary>
        public static IReadOnlyList<(Exception Exception, IDictionary<string, string> Properties)> TrackedErrors => trackedErrors;

        public static Task SetEnabledAsync(bool enabled)
        {
            Crashes.enabled = enabled;
            return Task.CompletedTask;
        }

        public static Task<bool> IsEnabledAsync() => Task.FromResult(enabled);

        /// <summary>Sent only once Crashes is started and while it is enabled.</summary>
        public static void TrackError(Exception exception, IDictionary<string, string> properties = null)
        {
            if (enabled && AppCenter.StartedServices.Contains(typeof(Crashes)))
            {
                trackedErrors.Add((exception, properties));
            }
        }
    }
}
