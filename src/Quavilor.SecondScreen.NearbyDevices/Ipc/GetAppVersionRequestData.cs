/*
 * A request for the app version. The data string passed in is not read.
 */
using System.Runtime.Serialization;
namespace Quavilor.SecondScreen.NearbyDevices.Ipc
{
    [DataContract]
    public class GetAppVersionRequestData : IpcRequestData
    {
        public GetAppVersionRequestData(string data)
        {
        }
    }
}
