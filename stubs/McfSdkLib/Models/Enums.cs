// Stand-in for the enums of McfSdkLib, the device discovery and messaging SDK.
namespace McfSdkLib.Models.Enums
{
    /// <summary>
    /// The result of a call into the SDK.
    /// </summary>
    public enum ErrorCode
    {
        MCF_ERROR_NONE = 0,
        /// <summary>
        /// The SDK is not initialized, so this device is not on the air.
        /// </summary>
        MCF_ERROR_NOT_INITIALIZED = 1,
    }

    /// <summary>
    /// The result the SDK reports in its callbacks.
    /// </summary>
    public enum CoreResult
    {
        MCF_OK = 0,
        /// <summary>
        /// No link could be made to the device: it is not near.
        /// </summary>
        MCF_BT_CONNECTION_FAILED = 2209,
    }

    /// <summary>
    /// The number of the app that uses the SDK; the app passes its own.
    /// </summary>
    public enum AppId
    {
    }

    public enum ConnectivityStatus
    {
        Connected,
    }

    public enum NetworkType
    {
        BLUETOOTH,
    }

    public enum PreConnectionStatus
    {
        COMPLETED,
        /// <summary>
        /// The device is not near.
        /// </summary>
        FAILED,
    }
}
