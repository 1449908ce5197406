/*
 * Parses a connect request that can be either a JSON object with DeviceId and DisplayType or a
 * bare device id string.
 */
using Quavilor.SecondScreen.Data;
using Quavilor.SecondScreen.Diagnostics;
using System.Runtime.Serialization;

namespace Quavilor.SecondScreen.NearbyDevices.Ipc
{
    [DataContract]
    public class ConnectRequestData : IpcRequestData
    {
        [DataMember]
        public string DeviceId
        {
            get;
            set;
        }

        [DataMember]
        public int DisplayType
        {
            get;
            set;
        }

        public ConnectRequestData(string data)
        {
            ConnectRequestData connectRequestData = null;
            try
            {
                connectRequestData = JsonDataSerializer.Deserialize<ConnectRequestData>(data);
            }
            catch
            {
                Log.Write("Not json format");
                // When the text is not JSON, the whole text becomes the device id. For example,
                // "abc" gives DeviceId "abc" and DisplayType 0.
                this.DeviceId = data;
            }

            // Null here means either the fallback above already set DeviceId, or the parse
            // returned nothing.
            if (connectRequestData == null)
            {
                return;
            }

            Log.Write("DeviceId = " + Log.MaskString(connectRequestData.DeviceId));
            this.DeviceId = connectRequestData.DeviceId;
            this.DisplayType = connectRequestData.DisplayType;
        }
    }
}
