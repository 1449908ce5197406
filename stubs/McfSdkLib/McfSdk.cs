// Stand-in for McfSdkLib.McfSdk, the maker's SDK for finding nearby devices and sending them short
// messages, and for the radio behind it. Every initialized McfSdk in this process is a device on
// one shared in-process air: a device that advertises is found by the others that discover, and a
// message reaches the listening device with the id it is sent to. An McfSdk is its own discovery,
// session and message manager.
using McfSdkLib.Interface;
using McfSdkLib.Models;
using McfSdkLib.Models.Connection;
using McfSdkLib.Models.DataTransfer;
using McfSdkLib.Models.Enums;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace McfSdkLib
{
    public sealed class McfSdk : IDiscoveryManager, ISessionManager, ISimpleMessageManager
    {
        /// <summary>
        /// The initialized devices; it also guards the state of each of them.
        /// </summary>
        private static readonly List<McfSdk> air = new List<McfSdk>();
        private static int lastMessageId;

        private Device device;
        private bool isAdvertising;
        private bool isDiscovering;
        private bool isListening;

        /// <summary>
        /// Null while the SDK is not initialized.
        /// </summary>
        public CoreInfo Info { get; private set; }
        public IDiscoveryManager DiscoveryManager => this;
        public ISessionManager SessionManager => this;
        public ISimpleMessageManager SimpleMessageManager => this;

        public event EventHandler CoreStatusChanged;
#pragma warning disable CS0067 // nothing in-process fails the core, turns the radio off or breaks a message
        public event EventHandler<CoreResult> CoreErrorOccurred;
        public event EventHandler<ConnectivityStatusEventArgs> BluetoothConnectivityStatusChanged;
        public event Action<CoreResult> SimpleMessageErrorOccurred;
#pragma warning restore CS0067
        public event Action<CoreResult, CoreResult> DiscoveryStatusChanged;
        public event Action DeviceChanged;
        public event Action<CoreResult> AdvertisementStatusChanged;
        public event Action<string, NetworkType, PreConnectionStatus> PreConnectionStatusChanged;
        public event Action<int, CoreResult> MessageSent;
        public event Action<string, byte[]> MessageReceived;

        /// <summary>
        /// The SDK on this PC: a PC named after the machine, with an address of its own.
        /// </summary>
        public McfSdk() : this(new Device(string.Join(":", Guid.NewGuid().ToByteArray().Take(6).Select(x => x.ToString("X2"))),
            Environment.MachineName, "PC", 5))
        {
        }

        /// <summary>
        /// The SDK on a device of the caller's choosing.
        /// </summary>
        public McfSdk(Device device)
        {
            this.device = device;
        }

        /// <summary>
        /// Puts this device on the air; the app's id, option and info change nothing in-process.
        /// </summary>
        public Task<int> Initialize(AppId appId, bool option, ApplicationInfo applicationInfo)
        {
            lock (air)
            {
                if (!air.Contains(this)) air.Add(this);
            }
            Info = new CoreInfo(typeof(McfSdk).Assembly.GetName().Version.ToString(), CoreResult.MCF_OK);
            CoreStatusChanged?.Invoke(this, EventArgs.Empty);
            return Task.FromResult((int)ErrorCode.MCF_ERROR_NONE);
        }

        /// <summary>
        /// Takes this device off the air.
        /// </summary>
        public int Finalize()
        {
            lock (air)
            {
                air.Remove(this);
                isAdvertising = isDiscovering = isListening = false;
            }
            Info = null;
            CoreStatusChanged?.Invoke(this, EventArgs.Empty);
            NotifyDiscoverers();
            return (int)ErrorCode.MCF_ERROR_NONE;
        }

        /// <summary>
        /// Null while the SDK is not initialized.
        /// </summary>
        public Device GetMyDevice()
        {
            lock (air) return air.Contains(this) ? device : null;
        }

        /// <summary>
        /// The device's user gives it another name.
        /// </summary>
        public void Rename(string displayName)
        {
            lock (air) device = new Device(device.DeviceId, displayName, device.ModelName, device.DeviceType);
            NotifyDiscoverers();
        }

        public int StartDiscovery()
        {
            lock (air)
            {
                if (!air.Contains(this)) return (int)ErrorCode.MCF_ERROR_NOT_INITIALIZED;
                isDiscovering = true;
            }
            DiscoveryStatusChanged?.Invoke(CoreResult.MCF_OK, CoreResult.MCF_OK);
            return (int)ErrorCode.MCF_ERROR_NONE;
        }

        public int StopDiscovery()
        {
            lock (air) isDiscovering = false;
            return (int)ErrorCode.MCF_ERROR_NONE;
        }

        public int StartAdvertisement()
        {
            lock (air)
            {
                if (!air.Contains(this)) return (int)ErrorCode.MCF_ERROR_NOT_INITIALIZED;
                isAdvertising = true;
            }
            AdvertisementStatusChanged?.Invoke(CoreResult.MCF_OK);
            NotifyDiscoverers();
            return (int)ErrorCode.MCF_ERROR_NONE;
        }

        public int StopAdvertisement()
        {
            lock (air) isAdvertising = false;
            NotifyDiscoverers();
            return (int)ErrorCode.MCF_ERROR_NONE;
        }

        public Device[] GetMyNearbyDevices()
        {
            lock (air) return air.Where(x => x != this && x.isAdvertising).Select(x => x.device).ToArray();
        }

        /// <summary>
        /// Links to the device at once when it is on the air, and fails otherwise.
        /// </summary>
        public void AcquirePreConnection(string deviceId)
        {
            McfSdk peer;
            lock (air) peer = air.Contains(this) ? air.FirstOrDefault(x => x.device.DeviceId == deviceId) : null;
            PreConnectionStatus status = peer != null ? PreConnectionStatus.COMPLETED : PreConnectionStatus.FAILED;
            peer?.PreConnectionStatusChanged?.Invoke(device.DeviceId, NetworkType.BLUETOOTH, status);
            PreConnectionStatusChanged?.Invoke(deviceId, NetworkType.BLUETOOTH, status);
        }

        /// <summary>
        /// An in-process link holds nothing to free.
        /// </summary>
        public void ReleasePreConnection(string deviceId)
        {
        }

        public void StartMessageListener()
        {
            lock (air) isListening = air.Contains(this);
        }

        public void StopMessageListener()
        {
            lock (air) isListening = false;
        }

        /// <summary>
        /// Delivers the message to the listening device with that id, then reports MessageSent.
        /// </summary>
        public SimpleMessageResult SendSimpleMessage(string deviceId, byte[] message)
        {
            McfSdk receiver;
            lock (air)
            {
                if (!air.Contains(this)) return new SimpleMessageResult(ErrorCode.MCF_ERROR_NOT_INITIALIZED);
                receiver = air.FirstOrDefault(x => x.isListening && x.device.DeviceId == deviceId);
            }
            int messageId = Interlocked.Increment(ref lastMessageId);
            receiver?.MessageReceived?.Invoke(device.DeviceId, (byte[])message.Clone());
            MessageSent?.Invoke(messageId, receiver != null ? CoreResult.MCF_OK : CoreResult.MCF_BT_CONNECTION_FAILED);
            return new SimpleMessageResult(ErrorCode.MCF_ERROR_NONE);
        }

        /// <summary>
        /// Tells the other discovering devices that what they can find has changed.
        /// </summary>
        private void NotifyDiscoverers()
        {
            McfSdk[] discoverers;
            lock (air) discoverers = air.Where(x => x != this && x.isDiscovering).ToArray();
            foreach (var discoverer in discoverers)
            {
                discoverer.DeviceChanged?.Invoke();
            }
        }
    }
}
