// Stand-in for the data types of McfSdkLib, the device discovery and messaging SDK.
using McfSdkLib.Models.Enums;

namespace McfSdkLib.Models
{
    /// <summary>
    /// A device on the air. DeviceType numbers the kinds of device: 1 phone, 2 tablet, 5 PC.
    /// </summary>
    public sealed class Device
    {
        public string DeviceId { get; private set; }
        public string DisplayName { get; private set; }
        public string ModelName { get; private set; }
        public int DeviceType { get; private set; }

        public Device(string deviceId, string displayName, string modelName, int deviceType)
        {
            DeviceId = deviceId;
            DisplayName = displayName;
            ModelName = modelName;
            DeviceType = deviceType;
        }
    }

    /// <summary>
    /// Names the app to the SDK; nothing on the in-process air reads it.
    /// </summary>
    public sealed class ApplicationInfo
    {
        public ApplicationInfo(string name, string version, string packageName)
        {
        }
    }

    /// <summary>
    /// The state of an initialized SDK.
    /// </summary>
    public sealed class CoreInfo
    {
        public string Version { get; private set; }
        public CoreResult Status { get; private set; }

        public CoreInfo(string version, CoreResult status)
        {
            Version = version;
            Status = status;
        }
    }
}
