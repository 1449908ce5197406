/*
 * A response to a disconnect request that holds only the status and the reason, serialized by
 * ToJson.
 */
using Quavilor.SecondScreen.Data;
using System.Runtime.Serialization;

namespace Quavilor.SecondScreen.NearbyDevices.Ipc
{
    [DataContract]
    public class DisconnectResponseData : IpcResponseData
    {
        public DisconnectResponseData(StatusCode statusCode, Reason reason) : base(statusCode, reason)
        {
        }

        public override string ToJson()
        {
            return JsonDataSerializer.Serialize(this);
        }
    }
}
