/*
 * A response to a connect-or-disconnect request that holds only the status and the reason, which
 * ToJson serializes.
 */
using Quavilor.SecondScreen.Data;
using System.Runtime.Serialization;

namespace Quavilor.SecondScreen.NearbyDevices.Ipc
{
    [DataContract]
    public class ConnectDisconnectResponseData : IpcResponseData
    {
        public ConnectDisconnectResponseData(StatusCode statusCode, Reason reason) : base(statusCode, reason)
        {
        }

        public override string ToJson()
        {
            return JsonDataSerializer.Serialize(this);
        }
    }
}
