// Stand-in for Microsoft.AppCenter (AppCenter, Analytics, Crashes, ErrorAttachmentLog), an analytics service:
// it records what it is given, in memory, and writes each record to the debug log. Nothing is sent.
using System.Collections.Concurrent;
using System.Diagnostics;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        public static string? AppSecret { get; private set; }
        public static IReadOnlyList<Type> Services { get; private set; } = [];

        public static void Start(string appSecret, params Type[] services)
        {
            AppSecret = appSecret;
            Services = services;
            Debug.WriteLine($"AppCenter.Start({string.Join(", ", services.Select(s => s.Name))})");
        }
    }
}

namespace Microsoft.AppCenter.Analytics
{
    public static class Analytics
    {
        public static ConcurrentQueue<(string Name, IDictionary<string, string>? Properties)> Events { get; } = new();

        /// <summary>
        /// Events are queued even before Start is called or when Analytics was not passed to it,
        /// whereas the SDK ignores calls until the service has been started.
        /// </summary>
        public static void TrackEvent(string name, IDictionary<string, string>? properties = null)
        {
            Events.Enqueue((name, properties));
            Debug.WriteLine($"Analytics.TrackEvent {name} {string.Join(", ", properties ?? new Dictionary<string, string>())}");
        }
    }
}

namespace Microsoft.AppCenter.Crashes
{
    public class ErrorAttachmentLog
    {
    }

    public static class Crashes
    {
        public static ConcurrentQueue<(Exception Exception, IDictionary<string, string>? Properties, ErrorAttachmentLog[] Attachments)> Errors { get; } = new();

        public static void TrackError(Exception exception, IDictionary<string, string>? properties = null, params ErrorAttachmentLog[] attachments)
        {
            Errors.Enqueue((exception, properties, attachments));
            Debug.WriteLine($"Crashes.TrackError {exception.GetType().Name}: {exception.Message} {string.Join(", ", properties ?? new Dictionary<string, string>())}");
        }
    }
}
