/*
 * A response that carries the device list together with the status and the reason, all turned into
 * JSON by ToJson.
 */
using Quavilor.SecondScreen.Data;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Quavilor.SecondScreen.NearbyDevices.Ipc
{
    [DataContract]
    public class AllDeviceStateResponseData : IpcResponseData
    {
        [DataMember]
        public List<DeviceInfo> DeviceList
        {
            get;
            set;
        }

        public AllDeviceStateResponseData(List<DeviceInfo> deviceList, StatusCode statusCode, Reason reason)
            : base(statusCode, reason)
        {
            // Only the reference is stored, so later changes to the caller's list show up in the
            // JSON.
            this.DeviceList = deviceList;
        }

        public override string ToJson()
        {
            return JsonDataSerializer.Serialize(this);
        }
    }
}
