/*
 * Copies an SDK Device's four fields into a local type, or holds only an identifier when built
 * from a string.
 */
using McfSdkLib.Models;

namespace Quavilor.SecondScreen.MCF
{
    public sealed class McfDevice
    {
        public string DeviceId { get; private set; }
        public string DisplayName { get; private set; }
        public string ModelName { get; private set; }
        public McfDeviceType DeviceType { get; private set; }

        public McfDevice(string deviceId) => DeviceId = deviceId;

        public McfDevice(Device device)
        {
            // A null device leaves every property at its default: null strings and the zero
            // McfDeviceType value.
            if (device == null) { return; }
            DeviceId = device.DeviceId;
            DisplayName = device.DisplayName;
            ModelName = device.ModelName;
            DeviceType = (McfDeviceType)device.DeviceType;
        }
    }
}
