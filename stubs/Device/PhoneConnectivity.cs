// Stand-in for the phone's network state (Essentials IConnectivity): starts online on Wi-Fi;
// setting NetworkAccess switches it and raises ConnectivityChanged.
using Microsoft.Maui.Networking;

namespace BadgerNotes.Device;

public sealed class PhoneConnectivity : IConnectivity
{
    NetworkAccess _access = NetworkAccess.Internet;

    public NetworkAccess NetworkAccess
    {
        get => _access;
        set
        {
            if (_access == value) return;
            _access = value;
            ConnectivityChanged?.Invoke(this, new ConnectivityChangedEventArgs(value, ConnectionProfiles));
        }
    }

    public IEnumerable<ConnectionProfile> ConnectionProfiles =>
        _access == NetworkAccess.None ? [] : [ConnectionProfile.WiFi];

    public event EventHandler<ConnectivityChangedEventArgs>? ConnectivityChanged;
}
