/*
 * Drives an app-service channel with both ends in one process: the client side carries Callback,
 * and the provider side, built inside the host's handler, carries Desktop. A call names a method
 * and passes a parameter array; it yields the typed result, or the default the caller gave when no
 * answer comes, and it raises CommunicationFailed when the channel is absent or too slow. The
 * tests cover typed and void calls, an explicitly implemented callback, a missing connection or
 * host, a late answer, an unknown method, closing one end and a repeated connect.
 */
using Quavilor.SecondScreen.AppService;
using System;
using System.Threading;
using System.Threading.Tasks;
using Windows.ApplicationModel.AppService;
using Xunit;

namespace Quavilor.SecondScreen.Tests.AppService
{
    /// <summary>
    /// Each test hosts an app service of its own name, whose host makes the provider's channel from the
    /// connection handed to it and registers the desktop's instance; the UI side registers its callbacks.
    /// </summary>
    public class AppCommunicationTests : IDisposable
    {
        private const string Family = "Quavilor.SecondScreen.Tests_family";
        /// <summary>
        /// A fresh GUID per test instance keeps one test's host from answering another's client.
        /// </summary>
        private readonly string name = Guid.NewGuid().ToString();
        private readonly Desktop desktop = new Desktop();
        private readonly Callback callback = new Callback();
        private AppCommunication provider;
        /// <summary>
        /// Counts how often the host's handler ran, which shows that a repeated connect made no new
        /// connection.
        /// </summary>
        private int connections;

        public AppCommunicationTests()
        {
            AppServiceHost.Register(name, Family, connection =>
            {
                connections++;
                // The handler runs for every incoming connection, and each run replaces provider
                // with a channel for the newest one.
                provider = AppCommunication.CreateChannel(connection);
                provider.AddCallbackInstance(desktop);
            });
        }

        public void Dispose()
        {
            // Removes this test's host so it does not outlive the test.
            AppServiceHost.Unregister(name, Family);
        }

        [Fact]
        public async Task CallAcrossReturnsTypedValue()
        {
            DesktopProxy proxy = new DesktopProxy { Channel = await ConnectAsync() };

            Assert.True(await proxy.IsDesktopAppInstalled("GaldaRio"));
            Assert.False(await proxy.IsDesktopAppInstalled("Other"));
            // Naming the method explicitly gives the same answer as the proxy, which leaves the
            // name to be filled in.
            Assert.True(await proxy.Channel.RunMethodAsync<bool>(methodName: nameof(Desktop.IsDesktopAppInstalled), parameters: new object[] { "GaldaRio" }));
        }

        [Fact]
        public async Task VoidCallAnswersAtOnceAndParametersArriveInOrder()
        {
            DesktopProxy proxy = new DesktopProxy { Channel = await ConnectAsync() };

            Task call = proxy.StartSecondScreen("id", "Tab", 2, true);
            // The void call's task finishes within five seconds even though
            // Desktop.StartSecondScreen is still blocked on Gate, so the caller does not wait for
            // the method to run.
            Assert.Same(call, await Task.WhenAny(call, Task.Delay(5000)));
            Assert.False(desktop.Started.Task.IsCompleted);

            desktop.Gate.Set();
            // Releasing Gate lets the desktop method finish; its parameters arrive in order, and
            // the bool is rendered as "True" by interpolation.
            Assert.Equal("id|Tab|2|True", await Within(desktop.Started.Task));
        }

        [Fact]
        public async Task ExplicitInterfaceMethodIsInvoked()
        {
            await ConnectAsync();

            // This call goes from the provider to the client. OnProjectionFailed exists on
            // Callback only as an explicit interface member, so it has to be found through
            // ISecondScreenDesktopCallback; null is the default for the object result.
            await provider.RunMethodAsync<object>(null, nameof(ISecondScreenDesktopCallback.OnProjectionFailed), "busy");

            Assert.Equal("busy", await Within(callback.ProjectionFailed.Task));
        }

        [Fact]
        public async Task NoConnectionReturnsDefaultAndRaisesCommunicationFailed()
        {
            // ConnectAppServiceAsync is never called, so the call has no connection; the default 5
            // comes back and CommunicationFailed is raised.
            AppCommunication client = AppCommunication.CreateChannel(name, Family);
            bool failed = false;
            client.CommunicationFailed += (sender, args) => failed = true;

            Assert.Equal(5, await client.RunMethodAsync<int>(5, "IsLogging"));
            Assert.True(failed);
        }

        [Fact]
        public async Task NoHostLeavesChannelUnconnectedAndCallsFail()
        {
            // No host is registered under this name, so the connect attempt fails.
            AppCommunication client = AppCommunication.CreateChannel(name + "-none", Family);
            bool failed = false;
            client.CommunicationFailed += (sender, args) => failed = true;

            await client.ConnectAppServiceAsync();

            Assert.Equal(AppServiceConnectionStatus.AppServiceUnavailable, client.AppServiceStatus);
            Assert.False(client.IsAppServiceConnected());
            // Nothing is reached, so the true returned is the caller's default, and the failure
            // event fires.
            Assert.True(await client.RunMethodAsync<bool>(true, nameof(Desktop.IsDesktopAppInstalled), "GaldaRio"));
            Assert.True(failed);
        }

        [Fact]
        public async Task CallNotAnsweredWithinTwoSecondsReturnsDefaultAndRaisesCommunicationFailed()
        {
            AppCommunication client = await ConnectAsync();
            bool failed = false;
            client.CommunicationFailed += (sender, args) => failed = true;

            // IsAnsweredLate blocks on Gate for up to five seconds and would return false, so
            // getting the default true within four seconds shows the call gave up waiting.
            Task<bool> call = client.RunMethodAsync<bool>(true, nameof(Desktop.IsAnsweredLate));

            Assert.Same(call, await Task.WhenAny(call, Task.Delay(4000)));
            Assert.True(await call);
            Assert.True(failed);
            // Releases the blocked desktop method so it does not hold its thread for the rest of
            // its five-second wait.
            desktop.Gate.Set();
        }

        [Fact]
        public async Task MethodNobodyHasReturnsDefault()
        {
            AppCommunication client = await ConnectAsync();
            bool failed = false;
            client.CommunicationFailed += (sender, args) => failed = true;

            // An unknown method name returns the default without raising CommunicationFailed,
            // unlike a missing channel.
            Assert.Equal(5, await client.RunMethodAsync<int>(5, "NoSuchMethod"));
            Assert.False(failed);
        }

        [Fact]
        public async Task ClosingOneEndRaisesChannelClosedOnTheOther()
        {
            AppCommunication client = await ConnectAsync();
            Assert.True(client.IsAppServiceConnected());
            TaskCompletionSource<AppServiceClosedEventArgs> closed = new TaskCompletionSource<AppServiceClosedEventArgs>();
            client.ChannelClosed += (sender, args) => closed.TrySetResult(args);

            // Stopping the provider's end raises ChannelClosed on the client, and its status falls
            // back to Unknown.
            provider.StopAppService();

            await Within(closed.Task);
            Assert.Equal(AppServiceConnectionStatus.Unknown, client.AppServiceStatus);
            Assert.False(client.IsAppServiceConnected());
        }

        [Fact]
        public async Task SecondConnectWithinASecondIsSkipped()
        {
            AppCommunication client = await ConnectAsync();

            // A connect made straight after the first one leaves connections at 1 and the channel
            // still connected.
            await client.ConnectAppServiceAsync();

            Assert.Equal(1, connections);
            Assert.True(client.IsAppServiceConnected());
        }

        private async Task<AppCommunication> ConnectAsync()
        {
            AppCommunication client = AppCommunication.CreateChannel(name, Family);
            // The callback is registered before connecting, so the provider can reach it as soon
            // as the link is up.
            client.AddCallbackInstance(callback);
            await client.ConnectAppServiceAsync();
            return client;
        }

        private static async Task<T> Within<T>(Task<T> task)
        {
            // Fails if the task has not finished within five seconds; awaiting it again gives its
            // result or rethrows its exception.
            Assert.Same(task, await Task.WhenAny(task, Task.Delay(5000)));
            return await task;
        }

        /// <summary>
        /// The desktop's instance, with public methods.
        /// </summary>
        private class Desktop
        {
            /// <summary>
            /// Stays unset until a test sets it, so the Desktop methods that wait on it block.
            /// </summary>
            public readonly ManualResetEventSlim Gate = new ManualResetEventSlim();
            public readonly TaskCompletionSource<string> Started = new TaskCompletionSource<string>();

            public bool IsDesktopAppInstalled(string displayName)
            {
                return displayName == "GaldaRio";
            }

            public bool IsAnsweredLate()
            {
                // The five-second cap lets the method end even if a test never sets Gate.
                Gate.Wait(5000);
                return false;
            }

            public void StartSecondScreen(string id, string name, int deviceType, bool isExclusiveRun)
            {
                Gate.Wait(5000);
                Started.TrySetResult($"{id}|{name}|{deviceType}|{isExclusiveRun}");
            }
        }

        /// <summary>
        /// The UI side's calls to the desktop: each sends its own name as the method to run.
        /// </summary>
        private class DesktopProxy
        {
            public AppCommunication Channel;

            public Task<bool> IsDesktopAppInstalled(string displayName)
            {
                // No method name is passed, so the proxy's own member name is what gets sent;
                // false is the default.
                return Channel.RunMethodAsync<bool>(false, parameters: new object[] { displayName });
            }

            public Task StartSecondScreen(string id, string name, int deviceType, bool isExclusiveRun)
            {
                // object stands in for the void method's result, and the default is left out.
                return Channel.RunMethodAsync<object>(parameters: new object[] { id, name, deviceType, isExclusiveRun });
            }
        }

        /// <summary>
        /// The UI side's callbacks, implemented explicitly.
        /// </summary>
        private class Callback : ISecondScreenDesktopCallback
        {
            public readonly TaskCompletionSource<string> ProjectionFailed = new TaskCompletionSource<string>();

            /// <summary>
            /// Only this callback does anything; the others are empty so that Callback satisfies
            /// the interface.
            /// </summary>
            void ISecondScreenDesktopCallback.OnProjectionFailed(string reason) => ProjectionFailed.TrySetResult(reason);
            void ISecondScreenDesktopCallback.OnConnected(string id, string name, int deviceType, string displayMonitorInfos, bool isUsbConnected) { }
            void ISecondScreenDesktopCallback.OnConnecting(string id, string name, int deviceType) { }
            void ISecondScreenDesktopCallback.OnDisconnected() { }
            void ISecondScreenDesktopCallback.OnTcpConnected() { }
            void ISecondScreenDesktopCallback.OnTcpDisconnected() { }
            void ISecondScreenDesktopCallback.OnDeviceAdded(string id, string name, int deviceType) { }
            void ISecondScreenDesktopCallback.OnDeviceRemoved(string id, string name, int deviceType) { }
            void ISecondScreenDesktopCallback.OnDeviceUpdated(string id, string name, int deviceType) { }
            void ISecondScreenDesktopCallback.OnDeviceEnumerationCompleted(int result) { }
            void ISecondScreenDesktopCallback.OnDisplaySettingsChanged(string displayMonitorInfos) { }
            void ISecondScreenDesktopCallback.OnUibcSettingsChanged(bool isUibcEnabled) { }
            void ISecondScreenDesktopCallback.OnMultiControlStatusChanged(int status) { }
            void ISecondScreenDesktopCallback.OnMccStatusUpdated(bool isMcc) { }
            void ISecondScreenDesktopCallback.OnMobileHotspotStateChanged(bool isOn) { }
            void ISecondScreenDesktopCallback.OnIpcResponseUpdated(int type, string response) { }
            void ISecondScreenDesktopCallback.OnWallpaperSettingsChanged(int type, int rgb) { }
            void ISecondScreenDesktopCallback.OnUsbDevicesChanged(string usbDevices) { }
            void ISecondScreenDesktopCallback.OnLogsCollected() { }
        }
    }
}
