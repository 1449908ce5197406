/*
 * Device kinds, which DeviceInfo stores in DeviceType as the integers 0 to 3.
 */
namespace Quavilor.SecondScreen.NearbyDevices.Ipc
{
    public enum DeviceType
    {
        Phone,
        Tablet,
        PC,
        Monitor
    }
}
