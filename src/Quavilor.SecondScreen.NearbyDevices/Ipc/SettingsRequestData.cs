/*
 * Parses a settings change from either a JSON object with DeviceId and IsOn or a plain integer
 * string, and exposes the result as Action.
 */
using Quavilor.SecondScreen.Data;
using System.Runtime.Serialization;
using Quavilor.SecondScreen.Diagnostics;

namespace Quavilor.SecondScreen.NearbyDevices.Ipc
{
    [DataContract]
    public class SettingsRequestData : IpcRequestData
    {
        [DataMember]
        public string DeviceId
        {
            get;
            set;
        }

        [DataMember]
        public int IsOn
        {
            get;
            set;
        }

        public SettingsAction Action
        {
            get;
            private set;
        }

        public SettingsRequestData(string data)
        {
            SettingsRequestData settingsRequestData = null;
            try
            {
                settingsRequestData = JsonDataSerializer.Deserialize<SettingsRequestData>(data);
            }
            catch
            {
                Log.Write("Not json format");
                // In the non-JSON fallback, "1" gives ON and text that cannot be parsed gives 0,
                // which is OFF. DeviceId stays null.
                int.TryParse(data, out int settingsAction);
                this.Action = (SettingsAction)settingsAction;
            }

            if (settingsRequestData == null)
            {
                return;
            }

            this.DeviceId = settingsRequestData.DeviceId;
            this.IsOn = settingsRequestData.IsOn;
            // Action mirrors the JSON IsOn number, so IsOn 1 gives ON.
            this.Action = (SettingsAction)settingsRequestData.IsOn;
        }
    }
}
