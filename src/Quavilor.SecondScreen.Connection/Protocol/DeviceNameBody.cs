/*
 * Formats the device name as "Device-Name:name". Since SplitBody splits only at the first colon, a
 * name containing colons is read back whole.
 */
namespace Quavilor.SecondScreen.Connection.Protocol
{
    public sealed class DeviceNameBody : IRtspBody
    {
        public const string DeviceNameKey = "Device-Name";

        public string DeviceName { get; private set; }

        public DeviceNameBody(string deviceName)
        {
            DeviceName = deviceName;
        }

        public override string ToString()
        {
            return RtspFormat.GetBody(DeviceNameKey, DeviceName);
        }
    }
}
