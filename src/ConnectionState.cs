/// <summary>
/// Five connection phases whose implicit values run zero to four in order.
/// </summary>
public enum ConnectionState
{
    Disconnected,
    Connecting,
    Connected,
    Disconnecting,
    InitializingApplication,
}
