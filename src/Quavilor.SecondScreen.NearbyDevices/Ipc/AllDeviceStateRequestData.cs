/*
 * A request for the state of every device. The data string passed in is not read.
 */
namespace Quavilor.SecondScreen.NearbyDevices.Ipc
{
    public class AllDeviceStateRequestData : IpcRequestData
    {
        public AllDeviceStateRequestData(string data)
        {
            
        }
    }
}
