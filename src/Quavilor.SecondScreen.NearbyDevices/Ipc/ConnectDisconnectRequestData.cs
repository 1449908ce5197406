/*
 * Parses a connect-or-disconnect request from a JSON string into a device id and a display type.
 * The id is logged only in masked form.
 */
using Quavilor.SecondScreen.Data;
using Quavilor.SecondScreen.Diagnostics;
using System.Runtime.Serialization;

namespace Quavilor.SecondScreen.NearbyDevices.Ipc
{
    [DataContract]
    public class ConnectDisconnectRequestData : IpcRequestData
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

        /// <summary>
        /// Deserializes the text into a second instance and copies its fields across. If parsing
        /// throws or returns null, the defaults stay: DeviceId null and DisplayType 0, which is
        /// Duplicate. Unlike the connect request, text that is not JSON is not taken as the device
        /// id.
        /// </summary>
        public ConnectDisconnectRequestData(string data)
        {
            ConnectDisconnectRequestData connectDisconnectRequestData = null;
            try
            {
                connectDisconnectRequestData = JsonDataSerializer.Deserialize<ConnectDisconnectRequestData>(data);
            }
            catch
            {
                Log.Write("Not json format");
            }

            if (connectDisconnectRequestData == null)
            {
                return;
            }

            Log.Write("DeviceId = " + Log.MaskString(connectDisconnectRequestData.DeviceId));
            this.DeviceId = connectDisconnectRequestData.DeviceId;
            this.DisplayType = connectDisconnectRequestData.DisplayType;
        }
    }
}
