/*
 * Connection states, which DeviceInfo stores as the integers 0, 1 and 2.
 */
namespace Quavilor.SecondScreen.NearbyDevices.Ipc
{
    public enum ConnectionState
    {
        Disconnected,
        Connecting,
        Connected
    }
}
