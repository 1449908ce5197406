/*
 * Listener actions parsed from the data string as integers: 0 stops and 1 starts.
 */
namespace Quavilor.SecondScreen.NearbyDevices.Ipc
{
    public enum RegisterListenerAction
    {
        Stop,
        Start
    }
}
