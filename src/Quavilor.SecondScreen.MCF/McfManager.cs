/*
 * Wraps one shared MCF SDK instance: it initializes the SDK on demand, runs discovery and
 * advertisement with one-shot retry and timeout timers, tracks nearby devices, and sends and
 * dispatches simple messages. StartDiscovery and StartAdvertisement initialize lazily, attach SDK
 * handlers with a detach-then-attach pair and start the message listener, while Deinitialize stops
 * both activities before finalizing the SDK. SDK callbacks rescan nearby devices on the thread
 * pool and diff the scan against FoundDevices, raising found, updated and disappeared events. A
 * lock on the instance guards the initialization flags and FoundDevices, and the IsDiscovering and
 * IsAdvertising flags decide whether a start call does fresh work or only extends its timeout.
 */
using McfSdkLib;
using McfSdkLib.Models.Enums;
using McfSdkLib.Models.Connection;
using Quavilor.SecondScreen.MCF.Message;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Windows.ApplicationModel;
using Windows.System.Threading;
using Log = Quavilor.SecondScreen.Diagnostics.Log;
using McfSdkLib.Models;
using McfSdkLib.Interface;

namespace Quavilor.SecondScreen.MCF
{
    /// <summary>
    /// Created lazily on first access to Current, and the constructor is private, so all callers
    /// share one SDK instance, one set of device lists and one set of timers.
    /// </summary>
    public sealed class McfManager 
    {
        /// <summary>
        /// Used only after an initialization failure in a retry-requiring discovery start. The
        /// first call sets the count to 5 and schedules a retry, and each retry uses one more. The
        /// fifth retry finds the count at 0 and goes on to start discovery even if the SDK is still
        /// uninitialized.
        /// </summary>
        private const int MaxRetryCount = 5;

        public static McfManager Current => current.Value;
        /// <summary>
        /// Cast to the SDK's AppId enum when Initialize calls the SDK.
        /// </summary>
        public int AppId { get; private set; } = McfConst.SecondScreenMcfAppId;

        private McfSdk sdk = null;
        private IDiscoveryManager discoveryManager;
        private ISimpleMessageManager simpleMessageManager;
        private ISessionManager sessionManager;

        public string Version { get; private set; }
        public bool IsInitialized { get; private set; } = false;
        public bool IsDiscovering { get; private set; } = false;
        public bool IsAdvertising { get; private set; } = false;
        public int RemainRetryCount { get; private set; }

        public McfFailureReason FailureReason { get; private set; }

        /// <summary>
        /// Holds an empty device id until Initialize obtains the local device, so CreateExtraData
        /// called before then carries an empty sender id.
        /// </summary>
        public McfDevice MyDevice { get; private set; } = new McfDevice(string.Empty);

        /// <summary>
        /// Replaced in place by each scan diff, under the instance lock.
        /// </summary>
        public List<McfDevice> FoundDevices { get; private set; } = new List<McfDevice>();
        /// <summary>
        /// This class only adds to this list, at most once per DeviceId, so it still holds devices
        /// after they leave FoundDevices. Incoming check-package responses resolve their sender
        /// here.
        /// </summary>
        public List<McfDevice> CachedDevices { get; private set; } = new List<McfDevice>();

        /// <summary>
        /// Lets only one Initialize run at a time. Tested and set under the instance lock.
        /// </summary>
        private bool isInitializing = false;
        /// <summary>
        /// Non-empty while a pre-connection is held. It blocks a second acquire and is cleared on
        /// release or on a COMPLETED status.
        /// </summary>
        private string PreConnectedDeviceId = string.Empty;

        /// <summary>
        /// One-shot delayed restarts after a failed start. Each is cancelled and nulled by its Stop
        /// method.
        /// </summary>
        private ThreadPoolTimer discoveryRetryTimer;
        private ThreadPoolTimer advertisementRetryTimer;
        /// <summary>
        /// One-shot timeouts: discovery stops after 60 seconds and advertisement after 3 minutes
        /// unless a new start call rearms them.
        /// </summary>
        private ThreadPoolTimer discoveryTimer;
        private ThreadPoolTimer advertisementTimer;

        public event EventHandler<McfDevice> DeviceFound;
        public event EventHandler<McfDevice> DeviceDisappeared;
        public event EventHandler<McfDevice> DeviceUpdated;

        public event EventHandler<CheckPackageResponseReceivedEventArgs> CheckPackageResponseReceived;
        public event EventHandler<CheckPackageRequestReceivedEventArgs> CheckPackageRequestReceived;
        public event EventHandler<StartIntentReceivedEventArgs> StartIntentReceived;
        public event EventHandler<EventArgs> BackgroundPermissionErrorOccurred;
        public event EventHandler<MessageSentEventArgs> MessageSent;

        private static readonly Lazy<McfManager> current = new Lazy<McfManager>(() => new McfManager());

        /// <summary>
        /// SDK event subscriptions are made once here and last for the life of the singleton, so
        /// Deinitialize and later re-initialization don't resubscribe them.
        /// </summary>
        private McfManager()
        {
            Log.Write("(+)");

            sdk = new McfSdk();
            sdk.CoreErrorOccurred += Sdk_CoreErrorOccurred;
            sdk.CoreStatusChanged += Sdk_CoreStatusChanged;
            sdk.BluetoothConnectivityStatusChanged += Sdk_BluetoothConnectivityStatusChanged;
            discoveryManager = sdk.DiscoveryManager;
            sessionManager = sdk.SessionManager;
            simpleMessageManager = sdk.SimpleMessageManager;
            simpleMessageManager.MessageSent += SimpleMessage_MessageSent;
            simpleMessageManager.MessageReceived += SimpleMessageManager_MessageReceived;
            simpleMessageManager.SimpleMessageErrorOccurred += SimpleMessageManager_SimpleMessageErrorOccurred;
        }



        private void Sdk_CoreStatusChanged(object sender, EventArgs e)
        {
            Log.Write("(+)");

            // Info can be null, for example before initialization completes, so only the status
            // change itself is guaranteed.
            if (sdk.Info == null) return;

            Log.Write("Status = " + sdk.Info.Status.ToString());
        }

        private void Sdk_CoreErrorOccurred(object sender, CoreResult e)
        {
            Log.Write("(+) " + $"CoreErrorStatusCode = {e.ToString()}");

        }

        private void Sdk_BluetoothConnectivityStatusChanged(object sender, ConnectivityStatusEventArgs e)
        {
            Log.Write("(+)");

            if (e == null) return;

            Log.Write("Status = " + e.Status.ToString());

            // On reconnection while IsAdvertising is true, StartAdvertisement takes its early
            // branch and only rearms the 3-minute timeout; it doesn't reissue the SDK
            // advertisement call.
            if (e.Status == ConnectivityStatus.Connected)
            {
                if (IsAdvertising)
                {
                    StartAdvertisement();
                }
            }
        }

        #region Initialize
        /// <summary>
        /// A second concurrent call returns at once without waiting, so its caller can still see
        /// IsInitialized false. An SDK error code resets both flags, but an exception is only
        /// logged and the method continues.
        /// </summary>
        public async Task Initialize()
        {
            Log.Write("(+)");
            lock (this)
            {
                Log.Write("isInitializing = " + isInitializing.ToString());
                if (isInitializing) return;

                isInitializing = true;
                Log.Write($"IsInitialized = {IsInitialized})");
            }

            // Fallback version, used when the package identity can't be read and the property
            // access throws.
            string applicationVersion = "1.0.0.0";
            try
            {
                applicationVersion = $"{Package.Current.Id.Version.Major}.{Package.Current.Id.Version.Minor}.{Package.Current.Id.Version.Build}.{Package.Current.Id.Version.Revision}";
                Log.Write("applicationVersion = " + applicationVersion);
            }
            catch (Exception ex)
            {
                Log.Write("Exception : " + ex.Message);
            }



            McfSdkLib.Models.ApplicationInfo appInfo = new McfSdkLib.Models.ApplicationInfo(McfConst.SecondScreenAppName,
                applicationVersion, "ExampleVendor.SecondScreen_placeholder");

            try
            {
                ErrorCode result = (ErrorCode)await sdk.Initialize((McfSdkLib.Models.Enums.AppId)AppId, true, appInfo);

                Log.Write($"result = {result}");

                // Nonzero SDK result: both flags are reset under the lock so a later call can try
                // again.
                if (result != ErrorCode.MCF_ERROR_NONE)
                {
                    lock (this)
                    {
                        isInitializing = false;
                        IsInitialized = false;
                        return;
                    }
                }

                if (sdk.Info != null)
                {
                    Version = sdk.Info.Version;
                    Log.Write($"Version = {sdk.Info.Version}, Status = {sdk.Info.Status}");
                }
            }
            catch (Exception ex)
            {
                Log.Write("Exception : " + ex.Message);
            }


            await Task.Delay(TimeSpan.FromMilliseconds(50));
            var mydevice = sdk.GetMyDevice();
            // If the SDK returns no local device, MyDevice keeps its previous value, which starts
            // as the empty-id placeholder.
            if(mydevice != null)
            {
                MyDevice = new McfDevice(mydevice);
                Log.Write("MyDeviceId = " + Log.MaskString(MyDevice.DeviceId));
            }

            lock (this)
            {
                isInitializing = false;
                IsInitialized = true;
            }

            Log.Write("(-)");
        }

        /// <summary>
        /// Runs entirely under the instance lock. IsInitialized is cleared first, and both stops
        /// cancel their timers and detach their handlers before the listener stops and the SDK is
        /// finalized. Called from the failure paths of both start methods.
        /// </summary>
        public void Deinitialize()
        {
            Log.Write("(+)");
            lock (this)
            {
                Log.Write($"isInitializing = {isInitializing}, IsInitialized = {IsInitialized}");
                Log.Write($"IsAdvertising = {IsAdvertising}, IsDiscovering = {IsDiscovering}");

                IsInitialized = false;
                StopAdvertisement();
                StopDiscovery();
                simpleMessageManager.StopMessageListener();

                ErrorCode result = (ErrorCode)sdk.Finalize();
                isInitializing = false;
                Log.Write($"result = {result}");
            }
            Log.Write("(-)");
        }
        #endregion Initialize

        #region Discovery
        /// <summary>
        /// Fire-and-forget entry point that callers can't await. Passes true so initialization and
        /// start failures schedule retries.
        /// </summary>
        public async void StartDiscovery()
        {
            await StartDiscovery(true);
        }

        private async Task StartDiscovery(bool isRetryRequired)
        {
            Log.Write($"(+) IsInitialized = {IsInitialized}, isRetryRequired = {isRetryRequired}");
            Log.Write($"(+) IsDiscovering = {IsDiscovering}");

            // Already discovering: DeviceFound is raised again for every device in FoundDevices,
            // and the 60-second timeout restarts; no new SDK call is made.
            if (IsDiscovering)
            {
                lock (this)
                {
                    foreach (var foundDevice in FoundDevices)
                    {
                        DeviceFound?.Invoke(this, foundDevice);
                    }
                }
                StartDiscoveryTimer();
                return;
            }
            // Set before awaiting Initialize so a concurrent call takes the replay branch instead
            // of starting a second discovery.
            IsDiscovering = true;
            lock (this)
            {
                FoundDevices.Clear();
            }

            if (!IsInitialized)
            {
                await Initialize();
            }

            Log.Write("IsInitialized = " + IsInitialized.ToString());
            if (!IsInitialized)
            {
                if (isRetryRequired)
                {
                    // Only a retry-requiring call resets the budget. Timer retries pass false and
                    // consume what is left.
                    RemainRetryCount = MaxRetryCount;
                }
                Log.Write("RemainRetryCount = " + RemainRetryCount.ToString());
                if (RemainRetryCount > 0)
                {
                    RemainRetryCount--;
                    StartDiscoveryRetryTimer(TimeSpan.FromSeconds(3));
                    return;
                }
            }

            // Detach-then-attach leaves exactly one subscription per handler however often
            // discovery is restarted.
            discoveryManager.DiscoveryStatusChanged -= DiscoveryManager_DiscoveryStatusChanged;
            discoveryManager.DiscoveryStatusChanged += DiscoveryManager_DiscoveryStatusChanged;
            discoveryManager.DeviceChanged -= DiscoveryManager_DeviceChanged;
            discoveryManager.DeviceChanged += DiscoveryManager_DeviceChanged;

            // Timeout is armed before the SDK call, so discovery is stopped after 60 seconds even
            // if no devices are reported.
            StartDiscoveryTimer();
            simpleMessageManager.StartMessageListener();
            ErrorCode result = (ErrorCode)discoveryManager.StartDiscovery();

            Log.Write($"result = {result}");

            if (result != ErrorCode.MCF_ERROR_NONE && isRetryRequired)
            {
                // Deinitialize calls StopDiscovery, which clears IsDiscovering; the retry 1 second
                // later therefore starts fresh. The retry passes false, so a second SDK failure
                // doesn't reschedule.
                Deinitialize();

                StartDiscoveryRetryTimer(TimeSpan.FromSeconds(1));
            }
        }

        /// <summary>
        /// Clears the flag, cancels both discovery timers and detaches the handlers before asking
        /// the SDK to stop. The SDK call is made even when discovery wasn't running.
        /// </summary>
        public void StopDiscovery()
        {
            Log.Write("(+) IsInitialized = " + IsInitialized.ToString());
            IsDiscovering = false;

            StopDiscoveryRetryTimer();
            StopDiscoveryTimer();

            discoveryManager.DiscoveryStatusChanged -= DiscoveryManager_DiscoveryStatusChanged;
            discoveryManager.DeviceChanged -= DiscoveryManager_DeviceChanged;

            ErrorCode result = (ErrorCode)discoveryManager.StopDiscovery();
            Log.Write($"result = {result}");
        }
        #endregion Discovery

        #region Advertisement
        public async void StartAdvertisement()
        {
            await StartAdvertisement(true);
        }

        /// <summary>
        /// Unlike discovery, this has no retry budget: an initialization or SDK failure with retry
        /// clears IsAdvertising and schedules one retry 5 seconds later. That retry passes false,
        /// so if it still fails to initialize it goes on to the SDK call.
        /// </summary>
        public async Task StartAdvertisement(bool isRetryRequired)
        {
            Log.Write($"(+) IsInitialized = {IsInitialized}, isRetryRequired = {isRetryRequired}");
            Log.Write($"(+) IsAdvertising = {IsAdvertising}");
            if (IsAdvertising)
            {
                StartAdvertisementTimer();
                return;
            }
            IsAdvertising = true;

            if (!IsInitialized)
            {
                await Initialize();
            }

            Log.Write("IsInitialized = " + IsInitialized.ToString());
            if (!IsInitialized && isRetryRequired)
            {
                IsAdvertising = false;
                StartAdvertisementRetryTimer();
                return;
            }

            discoveryManager.AdvertisementStatusChanged -= DiscoveryManager_AdvertisementStatusChanged;
            discoveryManager.AdvertisementStatusChanged += DiscoveryManager_AdvertisementStatusChanged;
            StartAdvertisementTimer();
            simpleMessageManager.StartMessageListener();
            ErrorCode result = (ErrorCode)discoveryManager.StartAdvertisement();

            Log.Write($"result = {result}");

            if (result != ErrorCode.MCF_ERROR_NONE && isRetryRequired)
            {
                IsAdvertising = false;
                Deinitialize();
                StartAdvertisementRetryTimer();
            }
        }

        /// <summary>
        /// Same order as StopDiscovery: the flag, timers and handler are cleared first, then the
        /// SDK stop is called even when nothing was advertising.
        /// </summary>
        public void StopAdvertisement()
        {
            Log.Write("(+) IsInitialized = " + IsInitialized.ToString());
            IsAdvertising = false;
            StopAdvertisementRetryTimer();
            StopAdvertisementTimer();
            discoveryManager.AdvertisementStatusChanged -= DiscoveryManager_AdvertisementStatusChanged;

            ErrorCode result = (ErrorCode)discoveryManager.StopAdvertisement();
            Log.Write($"result = {result}");
        }
        #endregion Advertisement

        #region Session
        /// <summary>
        /// Only one pre-connection is held at a time, and later calls are ignored until release or
        /// completion. The guard tests the stored id, so an empty or null deviceId doesn't block a
        /// later call.
        /// </summary>
        public void AcquirePreConnection(string deviceId)
        {
            Log.Write("(+)");

            if (!string.IsNullOrEmpty(PreConnectedDeviceId))
            {
                return;
            }
            PreConnectedDeviceId = deviceId;

            Log.Write("Acquire Preconnection");
            sessionManager.PreConnectionStatusChanged += SessionManager_PreConnectionStatusChanged;
            sessionManager.AcquirePreConnection(PreConnectedDeviceId);

        }

        /// <summary>
        /// Does nothing when no id is stored. Otherwise it unsubscribes before releasing so no
        /// status for this device arrives after the id is cleared.
        /// </summary>
        public void ReleasePreConnection()
        {
            Log.Write("(+)");

            if (string.IsNullOrEmpty(PreConnectedDeviceId))
            {
                return;
            }

            Log.Write("Release Preconnection");

            sessionManager.PreConnectionStatusChanged -= SessionManager_PreConnectionStatusChanged;
            sessionManager.ReleasePreConnection(PreConnectedDeviceId);
            PreConnectedDeviceId = string.Empty;
        }

        #endregion

        #region Timer
        /// <summary>
        /// The callback runs on the thread pool. StopDiscovery clears IsDiscovering, which was left
        /// true by the failed start, so StartDiscovery(false) doesn't take the replay branch. It
        /// then waits 50 ms before restarting.
        /// </summary>
        private void StartDiscoveryRetryTimer(TimeSpan timeSpan)
        {
            Log.Write("(+)");

            StopDiscoveryRetryTimer();
            discoveryRetryTimer = ThreadPoolTimer.CreateTimer(async (c) =>
            {
                StopDiscovery();
                await Task.Delay(TimeSpan.FromMilliseconds(50));
                await StartDiscovery(false);
            }, timeSpan);
        }

        private void StopDiscoveryRetryTimer()
        {
            if (discoveryRetryTimer == null) return;
            discoveryRetryTimer.Cancel();
            discoveryRetryTimer = null;
        }

        /// <summary>
        /// Fixed 5-second delay. As with discovery, stopping first clears IsAdvertising so the
        /// restart doesn't take the early return.
        /// </summary>
        private void StartAdvertisementRetryTimer()
        {
            Log.Write("(+)");

            StopAdvertisementRetryTimer();
            advertisementRetryTimer = ThreadPoolTimer.CreateTimer(async (c) =>
            {
                StopAdvertisement();
                await StartAdvertisement(false);
            }, TimeSpan.FromSeconds(5));
        }

        private void StopAdvertisementRetryTimer()
        {
            if (advertisementRetryTimer == null) return;
            advertisementRetryTimer.Cancel();
            advertisementRetryTimer = null;
        }

        /// <summary>
        /// Cancelling first means each start call restarts the full 60 seconds; for example, a call
        /// at second 50 pushes the stop to second 110.
        /// </summary>
        private void StartDiscoveryTimer()
        {
            Log.Write("(+)");

            StopDiscoveryTimer();
            discoveryTimer = ThreadPoolTimer.CreateTimer((c) =>
            {
                Log.Write("Timeout");
                StopDiscovery();
            }, TimeSpan.FromSeconds(60));
        }

        private void StopDiscoveryTimer()
        {
            if (discoveryTimer == null) return;

            discoveryTimer.Cancel();
            discoveryTimer = null;
        }

        /// <summary>
        /// Same rearm rule as discovery, with a 3-minute limit.
        /// </summary>
        private void StartAdvertisementTimer()
        {
            Log.Write("(+)");

            StopAdvertisementTimer();
            advertisementTimer = ThreadPoolTimer.CreateTimer((c) =>
            {
                Log.Write("Timeout");
                StopAdvertisement();
            }, TimeSpan.FromMinutes(3));
        }

        private void StopAdvertisementTimer()
        {
            Log.Write("(+)");

            if (advertisementTimer == null) return;

            advertisementTimer.Cancel();
            advertisementTimer = null;
        }

        #endregion Timer

        #region Event Handler
        private void DiscoveryManager_AdvertisementStatusChanged(CoreResult result)
        {
            Log.Write("(+) result = " + result.ToString());
        }

        /// <summary>
        /// The discovery result is only logged. A background permission other than MCF_OK raises
        /// BackgroundPermissionErrorOccurred and skips the rescan.
        /// </summary>
        private void DiscoveryManager_DiscoveryStatusChanged(CoreResult result, CoreResult bgPermissionStatus)
        {
            Log.Write($"(+) result = {result}, permission = {bgPermissionStatus}");

            if (bgPermissionStatus != CoreResult.MCF_OK)
            {
                BackgroundPermissionErrorOccurred?.Invoke(this, new EventArgs());
                return;
            }
            OnDeviceFound();
        }

        /// <summary>
        /// Each change notification triggers a full rescan rather than an incremental update.
        /// </summary>
        internal void DiscoveryManager_DeviceChanged()
        {
            Log.Write("(+)");

            OnDeviceFound();

        }

        /// <summary>
        /// The scan runs on the thread pool so SDK callbacks return immediately. The lock
        /// serializes scans with each other, with StartDiscovery's replay and clearing, and with
        /// Initialize and Deinitialize, so FoundDevices is never modified concurrently. Device
        /// events are raised while the lock is held.
        /// </summary>
        private void OnDeviceFound()
        {
            Log.Write("(+)");

            Task.Run(() =>
            {
                lock (this)
                {
                    Device[] devices = discoveryManager.GetMyNearbyDevices();
                    // Found devices are handled before disappeared ones, so a device replaced for
                    // a name change is present in both FoundDevices and the scan and isn't
                    // reported as gone.
                    HandleFoundDevices(devices);
                    HandleDisappearedDevices(devices);
                }
            });
        }

        /// <summary>
        /// Matches by DeviceId. An unknown id is added and raises DeviceFound, and a known id whose
        /// DisplayName differs is replaced and raises DeviceUpdated. Example: id A seen as "TV"
        /// then as "Living TV" gives one DeviceFound and then one DeviceUpdated; a change only in
        /// ModelName raises nothing.
        /// </summary>
        private void HandleFoundDevices(Device[] devices)
        {
            foreach (var device in devices)
            {
                Log.Write($"DisplayName = {Log.MaskString(device.DisplayName)}" +
                    $", ModelName = {device.ModelName} " +
                    $"DeviceId = {Log.MaskString(device.DeviceId)}, DeviceType = {device.DeviceType}");
                McfDevice foundDevice = FoundDevices.FirstOrDefault(x => x.DeviceId == device.DeviceId);

                if (foundDevice == null)
                {
                    DeviceFound?.Invoke(this, AddDevice(device));
                }
                else
                {
                    if (foundDevice.DisplayName != device?.DisplayName)
                    {
                        FoundDevices.Remove(foundDevice);
                        DeviceUpdated?.Invoke(this, AddDevice(device));
                    }
                }
            }
        }

        /// <summary>
        /// Only COMPLETED ends the pre-connection and frees the guard. The reported address isn't
        /// compared with the stored id.
        /// </summary>
        private void SessionManager_PreConnectionStatusChanged(string deviceBtMac, NetworkType networkType, PreConnectionStatus status)
        {
            Log.Write($"(+) Id = {deviceBtMac}, networkType = {networkType}, Status = {status}");

            if (status == PreConnectionStatus.COMPLETED)
            {
                sessionManager.PreConnectionStatusChanged -= SessionManager_PreConnectionStatusChanged;
                PreConnectedDeviceId = string.Empty;
            }
        }

        /// <summary>
        /// Always adds the new wrapper to FoundDevices. CachedDevices keeps the first wrapper seen
        /// for an id, so after a rename the cache still holds the older DisplayName.
        /// </summary>
        private McfDevice AddDevice(Device device)
        {
            var addDevice = new McfDevice(device);
            FoundDevices.Add(addDevice);
            if (!CachedDevices.Any(x => x.DeviceId == device.DeviceId))
            {
                CachedDevices.Add(addDevice);
            }
            return addDevice;
        }

        /// <summary>
        /// Missing devices are collected into a separate list first, because removing from
        /// FoundDevices while enumerating it would throw InvalidOperationException.
        /// </summary>
        private void HandleDisappearedDevices(Device[] devices)
        {
            List<McfDevice> disappearedDevices = new List<McfDevice>();
            foreach (var foundDevice in this.FoundDevices)
            {
                if (!devices.Any(x => x.DeviceId == foundDevice.DeviceId))
                {
                    disappearedDevices.Add(foundDevice);
                }
            }

            foreach (var device in disappearedDevices)
            {
                Log.Write($"DisplayName = {Log.MaskString(device.DisplayName)}, " +
                    $"DeviceId = {Log.MaskString(device.DeviceId)}, DeviceType = {device.DeviceType}");
                FoundDevices.Remove(device);
                DeviceDisappeared?.Invoke(this, device);
            }
        }
        #endregion Event Handler


        #region MCF Message

        /// <summary>
        /// FailureReason is reset per call on this shared instance, so concurrent sends overwrite
        /// each other's value. If the SDK isn't initialized it waits 1 second once, then sends
        /// anyway and records InitializeFailed. The message text is UTF-8 encoded from ToString,
        /// and the delivery outcome arrives later through MessageSent.
        /// </summary>
        public async Task SendSimpleMessage(string deviceId, Message.IMessage message)
        {
            Log.Write($"(+) deviceId = {Log.MaskString(deviceId)}, message = {Log.MaskString(message.ToString())}, IsInitialized = {IsInitialized}");
            FailureReason = McfFailureReason.Unknown;

            if (!IsInitialized)
            {
                await Task.Delay(TimeSpan.FromSeconds(1));
            }
            var messageBytes = Encoding.UTF8.GetBytes(message.ToString());
            await Task.Run(() =>
            {
                if (!IsInitialized)
                {
                    FailureReason = McfFailureReason.InitializeFailed;
                }

                var result = simpleMessageManager.SendSimpleMessage(deviceId, messageBytes);

                Log.Write($"result = {result?.Error}");
            });
        }

        /// <summary>
        /// A raw core result of 2209 is recorded as BluetoothConnectionFailed. The event reports
        /// success only for MCF_OK.
        /// </summary>
        private void SimpleMessage_MessageSent(int messageId, CoreResult coreResult)
        {
            Log.Write($"(+) messageId = {messageId}, coreResult = {coreResult}");
            if ((int)coreResult == 2209)
            {
                FailureReason = McfFailureReason.BluetoothConnectionFailed;
            }
            MessageSent?.Invoke(this, new MessageSentEventArgs(messageId, coreResult == CoreResult.MCF_OK));
        }

        /// <summary>
        /// The bytes are parsed once to read the type, then parsed again into the specific message
        /// type; unrecognized types raise nothing.
        /// </summary>
        private void SimpleMessageManager_MessageReceived(string senderBluetoothMac, byte[] message)
        {
            Log.Write("(+) senderBluetoothMac = " + Log.MaskString(senderBluetoothMac));
            Log.Write(Encoding.UTF8.GetString(message));

            McfMessage mcfMessage = new McfMessage(message);
            if (mcfMessage.Type == (int)MessageType.CHECK_PACKAGE_RESPONSE)
            {
                // The sender is looked up in CachedDevices by Bluetooth address as DeviceId, so it
                // is null for a sender that was never discovered.
                CheckPackageResponseReceived?.Invoke(this, new CheckPackageResponseReceivedEventArgs(new CheckPackageResponse(message),
                    CachedDevices.FirstOrDefault(x => x.DeviceId == senderBluetoothMac)));
            }
            else if (mcfMessage.Type == (int)MessageType.CHECK_PACKAGE)
            {
                // Requests carry a new McfDevice built from the sender address alone, not a device
                // from the lists.
                CheckPackageRequestReceived?.Invoke(this, new CheckPackageRequestReceivedEventArgs(new CheckPackageRequest(message),
                    new McfDevice(senderBluetoothMac)));
            }
            else if (mcfMessage.Type == (int)MessageType.START_INTENT)
            {
                StartIntentReceived?.Invoke(this, new StartIntentReceivedEventArgs(new StartIntentRequest(message),
                    new McfDevice(senderBluetoothMac)));
            }
        }

        private void SimpleMessageManager_SimpleMessageErrorOccurred(CoreResult coreResult)
        {
            Log.Write($"(+) coreResult = {coreResult}");
        }
        #endregion MCF Message

        /// <summary>
        /// Pairs the local device id and type with the target device; before Initialize the local
        /// id is empty.
        /// </summary>
        public ExtraData CreateExtraData(string deviceId, string deviceName, string type)
        {
            return new ExtraData(MyDevice.DeviceId, deviceId, deviceName, (int)MyDevice.DeviceType, type);
        }

        /// <summary>
        /// Same as CreateExtraData plus the USB flag, returned through the ExtraData base type.
        /// </summary>
        public ExtraData CreateExtraDataUsb(string deviceId, string deviceName, string type, bool isUsbEnabled)
        {
            return new ExtraDataUsb(MyDevice.DeviceId, deviceId, deviceName, (int)MyDevice.DeviceType, type, isUsbEnabled);
        }
    }
}
