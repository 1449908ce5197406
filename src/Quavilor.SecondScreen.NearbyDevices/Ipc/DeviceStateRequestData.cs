using Quavilor.SecondScreen.Data;
using Quavilor.SecondScreen.Diagnostics;
using System.Runtime.Serialization;

namespace Quavilor.SecondScreen.NearbyDevices.Ipc
{
    /// <summary>
    /// Accepts either a JSON object or a bare device identifier string.
    /// </summary>
    [DataContract]
    public class DeviceStateRequestData : IpcRequestData
    {
        [DataMember]
        public string DeviceId
        {
            get;
            set;
        }

        public DeviceStateRequestData(string data)
        {
            DeviceStateRequestData deviceStateRequestDatum = null;
            try
            {
                deviceStateRequestDatum = JsonDataSerializer.Deserialize<DeviceStateRequestData>(data);
            }
            catch
            {
                // Non-JSON input becomes the device identifier unchanged.
                Log.Write("Not json format");
                this.DeviceId = data;
            }

            // Null here means the fallback ran or the input deserialized to null; either way the
            // current DeviceId stands.
            if (deviceStateRequestDatum == null)
            {
                return;
            }

            Log.Write(string.Concat("DeviceId = ", Log.MaskString(deviceStateRequestDatum.DeviceId)));
            this.DeviceId = deviceStateRequestDatum.DeviceId;
        }
    }
}
