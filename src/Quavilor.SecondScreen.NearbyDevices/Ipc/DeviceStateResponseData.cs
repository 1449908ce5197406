/*
 * A response that reports one device's DeviceInfo along with the status and the reason, all
 * serialized together by ToJson.
 */
using Quavilor.SecondScreen.Data;
using System.Runtime.Serialization;

namespace Quavilor.SecondScreen.NearbyDevices.Ipc
{
    [DataContract]
    public class DeviceStateResponseData : IpcResponseData
    {
        [DataMember]
        public DeviceInfo DeviceState
        {
            get;
            set;
        }

        public DeviceStateResponseData(DeviceInfo device, StatusCode statusCode, Reason reason) : base(statusCode, reason)
        {
            this.DeviceState = device;
        }

        public override string ToJson()
        {
            return JsonDataSerializer.Serialize(this);
        }
    }
}
