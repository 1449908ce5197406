// Stand-in for the manager interfaces of McfSdkLib, the device discovery and messaging SDK.
// The methods return an ErrorCode as int.
using McfSdkLib.Models;
using McfSdkLib.Models.DataTransfer;
using McfSdkLib.Models.Enums;
using System;

namespace McfSdkLib.Interface
{
    public interface IDiscoveryManager
    {
        /// <summary>
        /// Raised when a discovery starts, with its result and that of the background permission.
        /// </summary>
        event Action<CoreResult, CoreResult> DiscoveryStatusChanged;
        /// <summary>
        /// Raised while discovering, when a device near starts or stops advertising or changes its name.
        /// </summary>
        event Action DeviceChanged;
        event Action<CoreResult> AdvertisementStatusChanged;

        int StartDiscovery();
        int StopDiscovery();
        int StartAdvertisement();
        int StopAdvertisement();
        /// <summary>
        /// The other devices that advertise now.
        /// </summary>
        Device[] GetMyNearbyDevices();
    }

    public interface ISessionManager
    {
        /// <summary>
        /// Raised at both ends of a pre-connection, with the id of the device at the other end.
        /// </summary>
        event Action<string, NetworkType, PreConnectionStatus> PreConnectionStatusChanged;

        void AcquirePreConnection(string deviceId);
        void ReleasePreConnection(string deviceId);
    }

    public interface ISimpleMessageManager
    {
        /// <summary>
        /// Raised on the sender, with the message's id and whether it was delivered.
        /// </summary>
        event Action<int, CoreResult> MessageSent;
        /// <summary>
        /// Raised on a listening device, with the sender's id and the message.
        /// </summary>
        event Action<string, byte[]> MessageReceived;
        event Action<CoreResult> SimpleMessageErrorOccurred;

        void StartMessageListener();
        void StopMessageListener();
        SimpleMessageResult SendSimpleMessage(string deviceId, byte[] message);
    }
}
