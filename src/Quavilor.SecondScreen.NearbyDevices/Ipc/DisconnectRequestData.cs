/*
 * Parses a disconnect request. DeviceId comes from a JSON object or, if the text is not JSON, from
 * the whole string.
 */
using Quavilor.SecondScreen.Data;
using Quavilor.SecondScreen.Diagnostics;
using System.Runtime.Serialization;

namespace Quavilor.SecondScreen.NearbyDevices.Ipc
{
    [DataContract]
    public class DisconnectRequestData : IpcRequestData
    {
        [DataMember]
        public string DeviceId
        {
            get;
            set;
        }

        public DisconnectRequestData(string data)
        {
            DisconnectRequestData disconnectRequestData = null;
            try
            {
                disconnectRequestData = JsonDataSerializer.Deserialize<DisconnectRequestData>(data);
            }
            catch
            {
                Log.Write("Not json format");
                // In the fallback the raw text becomes the id, so "abc" gives DeviceId "abc". The
                // null check below then returns early.
                this.DeviceId = data;
            }

            if (disconnectRequestData == null)
            {
                return;
            }

            Log.Write("DeviceId = " + Log.MaskString(disconnectRequestData.DeviceId));
            this.DeviceId = disconnectRequestData.DeviceId;
        }
    }
}
