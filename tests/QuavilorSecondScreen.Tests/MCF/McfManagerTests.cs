/*
 * Exercises McfManager.Current against simulated tablets, each its own McfSdk initialized with the
 * second-screen app id and listening for simple messages. Tests drive discovery, advertisement,
 * messaging and pre-connection, and they wait for the manager's events through WhenRaised, which
 * subscribes, runs an action, takes the first matching event args and unsubscribes. Dispose
 * releases any pre-connection, deinitializes the manager and finalizes every tablet NewTablet
 * made.
 */
using McfSdkLib;
using McfSdkLib.Models;
using McfSdkLib.Models.Enums;
using Quavilor.SecondScreen.MCF;
using Quavilor.SecondScreen.MCF.Message;
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using Xunit;

namespace Quavilor.SecondScreen.Tests.MCF
{
    /// <summary>
    /// McfManager.Current is one per process, so its tests share this one class and run one after
    /// another; each deinitializes it at the end. The tablets are McfSdk devices of their own on the
    /// same in-process air, each test with new ids.
    /// </summary>
    public class McfManagerTests : IDisposable
    {
        /// <summary>
        /// Every test instance gets the same manager, which is why Dispose puts it back to
        /// uninitialized.
        /// </summary>
        private readonly McfManager manager = McfManager.Current;
        private readonly List<McfSdk> tablets = new List<McfSdk>();
        private readonly McfSdk tablet;
        private readonly string tabletId;

        public McfManagerTests()
        {
            // The out id is what IsTablet compares against, so only this tablet's events match.
            tablet = NewTablet("Tab S", out tabletId);
        }

        public void Dispose()
        {
            manager.ReleasePreConnection();
            // This runs even after a test has already deinitialized, as the advertisement test
            // does, so a second call must be harmless.
            manager.Deinitialize();
            tablets.ForEach(x => x.Finalize());
        }

        [Fact]
        public async Task DiscoveryFindsUpdatesReplaysAndLosesTheTablet()
        {
            await manager.Initialize();
            // The manager reports the McfSdk assembly's version.
            Assert.Equal(typeof(McfSdk).Assembly.GetName().Version.ToString(), manager.Version);
            manager.StartDiscovery();

            // Advertising starts only after discovery is running, so DeviceFound fires when the
            // tablet appears.
            McfDevice found = await WhenRaised<McfDevice>(h => manager.DeviceFound += h, h => manager.DeviceFound -= h,
                () => tablet.DiscoveryManager.StartAdvertisement(), IsTablet);
            Assert.Equal("Tab S", found.DisplayName);
            Assert.Equal(McfDeviceType.Tablet, found.DeviceType);

            McfDevice updated = await WhenRaised<McfDevice>(h => manager.DeviceUpdated += h, h => manager.DeviceUpdated -= h,
                () => tablet.Rename("Tab S9"), IsTablet);
            Assert.Equal("Tab S9", updated.DisplayName);

            McfDevice replayed = await WhenRaised<McfDevice>(h => manager.DeviceFound += h, h => manager.DeviceFound -= h,
                () => manager.StartDiscovery(), IsTablet);
            // Starting discovery again raises DeviceFound for the known tablet with the very
            // object DeviceUpdated carried, so the manager holds one McfDevice per tablet.
            Assert.Same(updated, replayed);

            await WhenRaised<McfDevice>(h => manager.DeviceDisappeared += h, h => manager.DeviceDisappeared -= h,
                () => tablet.DiscoveryManager.StopAdvertisement(), IsTablet);
            Assert.DoesNotContain(manager.FoundDevices, IsTablet);
            // Once the tablet disappears, FoundDevices drops it but CachedDevices keeps one entry
            // for it, and that entry has the name "Tab S".
            Assert.Equal("Tab S", Assert.Single(manager.CachedDevices, IsTablet).DisplayName);
        }

        [Fact]
        public async Task StartIntentRequestReachesTheTabletAndMessageSentReportsTheResult()
        {
            await manager.Initialize();
            string senderId = null;
            StartIntentRequest delivered = null;
            tablet.SimpleMessageManager.MessageReceived += (sender, message) =>
            {
                senderId = sender;
                // The tablet's handler records who sent the message and parses the bytes back into
                // a StartIntentRequest.
                delivered = new StartIntentRequest(message);
            };
            // The USB extra data ends up in the message as "USB":1, which is checked below.
            var request = StartIntentRequest.CreateNewSecondScreenRequest(manager.CreateExtraDataUsb("usb-id", "Tab S", "usb", true).ToString());

            MessageSentEventArgs sent = await WhenRaised<MessageSentEventArgs>(h => manager.MessageSent += h, h => manager.MessageSent -= h,
                () => manager.SendSimpleMessage(tabletId, request));
            Assert.True(sent.IsSuccess);
            // On success FailureReason stays Unknown, and the sender the tablet saw is the PC's
            // own device id.
            Assert.Equal(McfFailureReason.Unknown, manager.FailureReason);
            Assert.Equal(manager.MyDevice.DeviceId, senderId);
            Assert.Equal(McfConst.StartIntentRequestType, delivered.Type);
            Assert.Equal(McfConst.NewSecondScreenAndroidPackageName, delivered.Package);
            Assert.Equal(McfConst.NewSecondScreenActionName, delivered.ActionName);
            ExtraData extra = delivered.GetExtraData();
            Assert.Equal(manager.MyDevice.DeviceId, extra.McfId);
            Assert.Equal((int)McfDeviceType.Pc, extra.DeviceType);
            Assert.Contains("\"USB\":1", delivered.Message);

            sent = await WhenRaised<MessageSentEventArgs>(h => manager.MessageSent += h, h => manager.MessageSent -= h,
                () => manager.SendSimpleMessage("00:00:00:00:00:00", request));
            Assert.False(sent.IsSuccess);
            Assert.Equal(McfFailureReason.BluetoothConnectionFailed, manager.FailureReason);
        }

        [Fact]
        public async Task MessagesFromTheTabletRaiseTheirEvents()
        {
            // The tablet advertises before the manager initializes, so it is already present when
            // discovery starts.
            tablet.DiscoveryManager.StartAdvertisement();
            await manager.Initialize();
            await WhenRaised<McfDevice>(h => manager.DeviceFound += h, h => manager.DeviceFound -= h,
                () => manager.StartDiscovery(), IsTablet);
            string pcId = manager.MyDevice.DeviceId;

            var request = await WhenRaised<CheckPackageRequestReceivedEventArgs>(h => manager.CheckPackageRequestReceived += h,
                h => manager.CheckPackageRequestReceived -= h, () => Send(new CheckPackageRequest(McfConst.SecondScreenWindowsPackageName)));
            Assert.Equal(McfConst.SecondScreenWindowsPackageName, request.Request.Package);
            // The tablet was discovered first, so the event carries it as the sending device.
            Assert.Equal(tabletId, request.Device.DeviceId);

            var response = await WhenRaised<CheckPackageResponseReceivedEventArgs>(h => manager.CheckPackageResponseReceived += h,
                h => manager.CheckPackageResponseReceived -= h, () => Send(new CheckPackageResponse(McfConst.GaldaRio5SecondScreenMinimumVersion)));
            Assert.Equal(McfConst.GaldaRio5SecondScreenMinimumVersion, response.PackageResponse.Version);
            Assert.Equal("Tab S", response.Device.DisplayName);

            var intent = await WhenRaised<StartIntentReceivedEventArgs>(h => manager.StartIntentReceived += h, h => manager.StartIntentReceived -= h,
                () => Send(StartIntentRequest.CreateSecondScreenRequest(new ExtraDataReason(tabletId, pcId, "Tab S", 2, "wireless", "user").ToString())));
            Assert.Equal(tabletId, intent.Device.DeviceId);
            ExtraDataReason extra = intent.Request.GetExtraDataReason();
            // The extra's DeviceId is the second constructor argument, the PC's id.
            Assert.Equal(pcId, extra.DeviceId);
            Assert.Equal("user", extra.Reason);
        }

        [Fact]
        public async Task CheckPackageResponseFromAnUndiscoveredDeviceHasNoDevice()
        {
            // There is no Initialize call and no discovery, so the replying tablet is unknown to
            // the manager and Device stays null.
            await manager.StartAdvertisement(true);

            var response = await WhenRaised<CheckPackageResponseReceivedEventArgs>(h => manager.CheckPackageResponseReceived += h,
                h => manager.CheckPackageResponseReceived -= h, () => Send(new CheckPackageResponse(1)));
            Assert.Equal(1, response.PackageResponse.Version);
            Assert.Null(response.Device);
        }

        [Fact]
        public async Task PreConnectionHoldsOneDeviceUntilCompletedOrReleased()
        {
            await manager.Initialize();
            McfSdk other = NewTablet("Tab A", out string otherId);
            var tabletStatuses = new List<PreConnectionStatus>();
            var otherStatuses = new List<PreConnectionStatus>();
            tablet.SessionManager.PreConnectionStatusChanged += (id, network, status) => tabletStatuses.Add(status);
            other.SessionManager.PreConnectionStatusChanged += (id, network, status) => otherStatuses.Add(status);

            manager.AcquirePreConnection("00:00:00:00:00:00");
            manager.AcquirePreConnection(tabletId);
            // The first acquire, for an id no tablet has, holds the pre-connection, so the acquire
            // for the tablet reaches it not at all.
            Assert.Empty(tabletStatuses);

            manager.ReleasePreConnection();
            manager.AcquirePreConnection(tabletId);
            // After the release, the tablet's acquire goes through and the tablet reports
            // COMPLETED once.
            Assert.Equal(PreConnectionStatus.COMPLETED, Assert.Single(tabletStatuses));

            manager.AcquirePreConnection(otherId);
            // The tablet's pre-connection completed, so it no longer holds, and the other tablet
            // can acquire without a release.
            Assert.Equal(PreConnectionStatus.COMPLETED, Assert.Single(otherStatuses));
        }

        [Fact]
        public async Task AdvertisementStartsAndStopsAndDeinitializeEndsDiscoveryAndAdvertising()
        {
            // The tablet discovers so it can see the PC's advertisement among its nearby devices.
            tablet.DiscoveryManager.StartDiscovery();
            await manager.StartAdvertisement(true);
            string pcId = manager.MyDevice.DeviceId;
            Assert.True(manager.IsAdvertising);
            Assert.Contains(tablet.DiscoveryManager.GetMyNearbyDevices(), x => x.DeviceId == pcId);

            manager.StopAdvertisement();
            Assert.False(manager.IsAdvertising);
            Assert.DoesNotContain(tablet.DiscoveryManager.GetMyNearbyDevices(), x => x.DeviceId == pcId);

            await manager.StartAdvertisement(true);
            manager.StartDiscovery();
            Assert.True(manager.IsDiscovering);
            // Deinitialize ends both advertising and discovery, and the PC drops out of the
            // tablet's nearby devices.
            manager.Deinitialize();
            Assert.False(manager.IsAdvertising);
            Assert.False(manager.IsDiscovering);
            Assert.False(manager.IsInitialized);
            Assert.DoesNotContain(tablet.DiscoveryManager.GetMyNearbyDevices(), x => x.DeviceId == pcId);
        }

        private McfSdk NewTablet(string name, out string id)
        {
            // A new GUID per tablet keeps ids apart across tests on the shared in-process air.
            id = Guid.NewGuid().ToString();
            var sdk = new McfSdk(new Device(id, name, "SM-X", (int)McfDeviceType.Tablet));
            // The helper is synchronous, so it blocks on Initialize with Wait.
            sdk.Initialize((AppId)McfConst.SecondScreenMcfAppId, true, new ApplicationInfo(name, "1.0", "tablet")).Wait();
            // The listener has to run before the tablet can receive the manager's simple messages.
            sdk.SimpleMessageManager.StartMessageListener();
            tablets.Add(sdk);
            return sdk;
        }

        private bool IsTablet(McfDevice device) => device.DeviceId == tabletId;

        private void Send(IMessage message)
        {
            // Sends the message's text as UTF-8 bytes to the PC's own device id.
            tablet.SimpleMessageManager.SendSimpleMessage(manager.MyDevice.DeviceId, Encoding.UTF8.GetBytes(message.ToString()));
        }

        /// <summary>
        /// Does the act and returns the first args of the event that match, failing after 5 seconds.
        /// </summary>
        private static async Task<T> WhenRaised<T>(Action<EventHandler<T>> add, Action<EventHandler<T>> remove, Action act, Func<T, bool> match = null)
        {
            // RunContinuationsAsynchronously keeps the awaiting test code from running inline on
            // the thread that raised the event.
            var raised = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            // With no match, the first event is taken; otherwise, events for other devices are
            // ignored.
            EventHandler<T> handler = (sender, e) => { if (match == null || match(e)) raised.TrySetResult(e); };
            add(handler);
            try
            {
                act();
                // Fails after five seconds; otherwise the task has completed, so Result does not
                // block.
                Assert.Same(raised.Task, await Task.WhenAny(raised.Task, Task.Delay(TimeSpan.FromSeconds(5))));
                return raised.Task.Result;
            }
            finally
            {
                // Unsubscribing in finally stops the handler from catching events in later steps.
                remove(handler);
            }
        }
    }
}
