/*
 * A request to check the setting. The data string passed in is not read.
 */
namespace Quavilor.SecondScreen.NearbyDevices.Ipc
{
    public class CheckSettingsRequestData : IpcRequestData
    {
        public CheckSettingsRequestData(string data)
        {
        }
    }
}
