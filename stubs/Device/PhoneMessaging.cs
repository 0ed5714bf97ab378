// Stand-in for the phone's push messaging (Firebase Cloud Messaging on Android): the device token it
// gives this phone, kept in the phone's folder as Firebase keeps it across starts, the messages it
// delivers to the app, and the notifications the app shows in the phone's tray.
using System.Collections.Concurrent;

namespace BadgerNotes.Device;

public sealed class PhoneMessaging(string folder)
{
    readonly string _tokenFile = Path.Combine(folder, "PushToken.txt");

    /// <summary>This phone's device token.</summary>
    public string Token
    {
        get
        {
            if (!File.Exists(_tokenFile))
                File.WriteAllText(_tokenFile, "fcm-" + Guid.NewGuid().ToString("N"));
            return File.ReadAllText(_tokenFile);
        }
    }

    /// <summary>The notifications shown in the tray, oldest first.</summary>
    public ConcurrentQueue<string> Shown { get; } = new();

    /// <summary>A delivered message's data (its "message" entry is the payload the server sent).</summary>
    public event Func<IDictionary<string, string>, Task>? MessageReceived;

    /// <summary>Delivers a push message with the payload to the app, as the messaging service does.</summary>
    public Task DeliverAsync(string payload) =>
        MessageReceived?.Invoke(new Dictionary<string, string> { ["message"] = payload }) ?? Task.CompletedTask;
}
