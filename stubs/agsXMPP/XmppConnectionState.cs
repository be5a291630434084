// Replacement for agsXMPP's connection states (vendor build not served).
namespace agsXMPP
{
    public enum XmppConnectionState
    {
        Disconnected,
        Connecting,
        Connected,
        Authenticating,
        Authenticated,
        Binding,
        Binded,
        StartSession,
        SessionStarted
    }
}
