/*
 * An empty base for request payloads, each of which is parsed from the IPC data string.
 */
using System.Runtime.Serialization;
namespace Quavilor.SecondScreen.NearbyDevices.Ipc
{
    [DataContract]
    public abstract class IpcRequestData
    { }
}
