/*
 * Parses a request for one device's state. DeviceId comes from a JSON object or, if the text is
 * not JSON, from the whole string.
 */
using Quavilor.SecondScreen.Data;
using Quavilor.SecondScreen.Diagnostics;
using System.Runtime.Serialization;

namespace Quavilor.SecondScreen.NearbyDevices.Ipc
{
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
            DeviceStateRequestData deviceStateRequestData = null;
            try
            {
                deviceStateRequestData = JsonDataSerializer.Deserialize<DeviceStateRequestData>(data);
            }
            catch
            {
                Log.Write("Not json format");
                // In the fallback the raw text becomes the id, so "abc" gives DeviceId "abc". The
                // null check below then returns early.
                this.DeviceId = data;
            }

            if (deviceStateRequestData == null)
            {
                return;
            }

            Log.Write("DeviceId = " + Log.MaskString(deviceStateRequestData.DeviceId));
            this.DeviceId = deviceStateRequestData.DeviceId;
        }
    }
}
