/*
 * Runs both ends of a second-screen connection in one process: a tablet played by its own device
 * SDK, and this PC through McfManager. Each step waits on a TaskCompletionSource that an event
 * handler completes. The steps run in order: discovery, start request, TCP link, settings,
 * analytics and teardown. Every handler is attached before the call that raises its event, so no
 * early event is missed.
 */
using McfSdkLib;
using McfSdkLib.Models;
using McfSdkLib.Models.Enums;
using Quavilor.SecondScreen.Analytics;
using Quavilor.SecondScreen.Analytics.Events;
using Quavilor.SecondScreen.Connection;
using Quavilor.SecondScreen.Connection.Protocol;
using Quavilor.SecondScreen.MCF;
using Quavilor.SecondScreen.MCF.Message;
using Quavilor.SecondScreen.Settings;
using System;
using System.Text;
using System.Threading.Tasks;
using Windows.Networking;

namespace Quavilor.SecondScreen.Example
{
    /// <summary>
    /// One small flow of the client: find the tablet named on the command line, send it the start
    /// request, open the TCP link and send this PC's name, remember the tablet and log the event.
    /// The tablet is played in this process by its own device SDK and a TcpServer.
    /// </summary>
    internal static class Program
    {
        private static async Task<int> Main(string[] args)
        {
            // Exactly one argument, the tablet's display name, is accepted; anything else prints
            // usage and exits with code 1.
            if (args.Length != 1)
            {
                Console.WriteLine("usage: QuavilorSecondScreenExample <tablet name>");
                return 1;
            }

            // The tablet: a device of its own on the SDK's air, listening and advertising.
            string tabletId = Guid.NewGuid().ToString();
            var tablet = new McfSdk(new Device(tabletId, args[0], "SM-X", (int)McfDeviceType.Tablet));
            await tablet.Initialize((AppId)McfConst.SecondScreenMcfAppId, true, new ApplicationInfo(args[0], "1.0", "tablet"));
            var request = new TaskCompletionSource<StartIntentRequest>();
            // TrySetResult keeps only the first message received; later messages are ignored
            // instead of throwing.
            tablet.SimpleMessageManager.MessageReceived += (sender, message) => request.TrySetResult(new StartIntentRequest(message));
            tablet.SimpleMessageManager.StartMessageListener();
            tablet.DiscoveryManager.StartAdvertisement();

            McfManager manager = McfManager.Current;
            await manager.Initialize();
            Console.WriteLine($"This PC: {manager.MyDevice.DisplayName} ({manager.MyDevice.DeviceType})");

            var found = new TaskCompletionSource<McfDevice>();
            // The first device reported completes the task, whichever device that is.
            manager.DeviceFound += (sender, device) => found.TrySetResult(device);
            manager.StartDiscovery();
            McfDevice tab = await found.Task;
            Console.WriteLine($"Found: {tab.DisplayName} ({tab.DeviceType})");

            var sent = new TaskCompletionSource<MessageSentEventArgs>();
            manager.MessageSent += (sender, e) => sent.TrySetResult(e);
            ExtraData extraData = manager.CreateExtraDataUsb(tab.DeviceId, tab.DisplayName, "usb", true);
            await manager.SendSimpleMessage(tab.DeviceId, StartIntentRequest.CreateNewSecondScreenRequest(extraData.ToString()));
            // The send result from this PC is awaited first, then the tablet's parsed copy of the
            // request.
            Console.WriteLine($"Start request sent: {(await sent.Task).IsSuccess}");
            Console.WriteLine($"The tablet got: {await request.Task}");

            // The link: the tablet listens on a free loopback port, this PC connects.
            TcpServer server = TcpServer.Create();
            var received = new TaskCompletionSource<byte[]>();
            server.Received += (sender, e) => received.TrySetResult(e.Packet);
            // Binding to port 0 lets the system choose a free loopback port; the listener is
            // stopped so the TcpServer can listen on that same number.
            var listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            listener.Start();
            string port = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port.ToString();
            listener.Stop();
            await server.ListenAsync(port);

            TcpClient client = TcpClient.Create(new HostName("127.0.0.1"), port);
            var connected = new TaskCompletionSource<bool>();
            client.Connected += (sender, e) => connected.TrySetResult(true);
            // Connect is not awaited, so the Connected event is what shows the link is up before
            // anything is sent.
            client.Connect();
            await connected.Task;
            await client.SendPacketAsync(new RtspPacket(MethodType.INFO, new DeviceNameBody(manager.MyDevice.DisplayName)).ToPacket());
            // The first packet the server receives is printed as UTF-8 text, showing the INFO
            // request with this PC's name.
            Console.Write($"The tablet read:\n{Encoding.UTF8.GetString(await received.Task)}");

            SecondScreenSettings.LastConnectedDeviceId = tab.DeviceId;
            Console.WriteLine($"Last connected device: {SecondScreenSettings.LastConnectedDeviceId}");

            SecondScreenAnalytics.Initialze();
            SecondScreenAnalytics.Log(new ConnectedEvent(ConnectedEventValue.Usb));
            Console.WriteLine("Logged the connected event");

            // Teardown runs in reverse order of setup: client, server, this PC's manager, then the
            // tablet SDK.
            client.Disconnect();
            await server.StopListenAsync();
            manager.Deinitialize();
            tablet.Finalize();
            return 0;
        }
    }
}
