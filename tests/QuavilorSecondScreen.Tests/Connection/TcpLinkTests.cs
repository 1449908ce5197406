/*
 * Links a TcpServer and a TcpClient over loopback and records what each end raises through Ends.
 * InitializeAsync picks a free port, starts the server, connects the client and waits until both
 * ends have raised Connected; DisposeAsync disconnects the client and stops the server. Received
 * bytes go into a blocking queue, so a test takes an exact byte count however the sends were split
 * into reads.
 */
using Quavilor.SecondScreen.Connection;
using Quavilor.SecondScreen.Connection.Protocol;
using System.Collections.Concurrent;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Windows.Networking;
using Xunit;

namespace Quavilor.SecondScreen.Tests.Connection
{
    /// <summary>
    /// A TcpServer listening on a free loopback port with one TcpClient linked to it.
    /// </summary>
    public class TcpLinkTests : IAsyncLifetime
    {
        private const int Timeout = 5000;

        private readonly TcpServer server = TcpServer.Create();

        private readonly Ends serverEnd;

        private TcpClient client;

        private Ends clientEnd;

        private string port;

        public TcpLinkTests()
        {
            serverEnd = new Ends(server);
        }

        public async Task InitializeAsync()
        {
            // Binding port 0 makes the system choose a free port; the probe is stopped so the
            // server can bind that same port.
            var probe = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            port = ((IPEndPoint)probe.LocalEndpoint).Port.ToString();
            probe.Stop();

            await server.ListenAsync(port);
            client = CreateClient();
            clientEnd = new Ends(client);
            client.Connect();
            // Both ends must have raised Connected before any test runs, or the sends would have
            // no link.
            Assert.True(clientEnd.Linked.Wait(Timeout));
            Assert.True(serverEnd.Linked.Wait(Timeout));
        }

        public async Task DisposeAsync()
        {
            client.Disconnect();
            await server.StopListenAsync();
        }

        private TcpClient CreateClient()
        {
            // Tests also use this to make a second client for the same server.
            return TcpClient.Create(new HostName("127.0.0.1"), port);
        }

        [Fact]
        public async Task LinkCarriesBytesBothWaysUntilOneEndCloses()
        {
            // Each end's remote host comes from the args of its Connected event.
            Assert.Equal("127.0.0.1", clientEnd.RemoteHostName.ToString());
            Assert.Equal("127.0.0.1", serverEnd.RemoteHostName.ToString());

            await client.SendPacketAsync(new byte[] { 1, 2, 3 });
            Assert.Equal(new byte[] { 1, 2, 3 }, serverEnd.Take(3));

            await server.SendPacketAsync(new byte[] { 4, 5 });
            Assert.Equal(new byte[] { 4, 5 }, clientEnd.Take(2));

            client.Disconnect();
            // Disconnecting the client makes the server's end raise Disconnected.
            Assert.True(serverEnd.Unlinked.Wait(Timeout));
        }

        [Fact]
        public async Task StopListenDropsTheLink()
        {
            // Stopping the server drops the existing link too, and both ends raise Disconnected.
            await server.StopListenAsync();

            Assert.True(clientEnd.Unlinked.Wait(Timeout));
            Assert.True(serverEnd.Unlinked.Wait(Timeout));
        }

        [Fact]
        public async Task SecondClientIsIgnoredWhileLinked()
        {
            var handled = new ManualResetEventSlim();
            // Raised after the server's own handler, which subscribed first.
            server.listener.ConnectionReceived += (sender, args) => handled.Set();

            TcpClient second = CreateClient();
            second.Connect();
            try
            {
                Assert.True(handled.Wait(Timeout));
                // Once the server has handled the second connection, its Connected count is still
                // 1 and the first link still carries bytes.
                Assert.Equal(1, serverEnd.ConnectedCount);

                await client.SendPacketAsync(new byte[] { 7 });
                Assert.Equal(new byte[] { 7 }, serverEnd.Take(1));
            }
            finally
            {
                // Disconnecting in finally closes the second socket even when an assert fails.
                second.Disconnect();
            }
        }

        [Fact]
        public async Task RtspPacketCrossesTheLink()
        {
            byte[] sent = new RtspPacket(MethodType.SET, new RotationBody(RotationDegree.Degree270)).ToPacket();

            await client.SendPacketAsync(sent);
            // Exactly the packet's length is taken, so the parsed packet has none of any later
            // bytes.
            var received = new RtspPacket(serverEnd.Take(sent.Length));

            Assert.Equal(MethodType.SET, received.Method);
            Assert.Equal(RotationDegree.Degree270, Assert.IsType<RotationBody>(received.Body).Degree);
            // The body's ToString gives its wire line without the CRLF.
            Assert.Equal("Rotation:270", received.Body.ToString());
        }

        /// <summary>
        /// What one end of the link has raised.
        /// </summary>
        private sealed class Ends
        {
            /// <summary>
            /// A blocking queue lets Take wait for bytes raised on another thread.
            /// </summary>
            private readonly BlockingCollection<byte> received = new BlockingCollection<byte>();

            private int connectedCount;

            public Ends(BaseConnection end)
            {
                end.Connected += (sender, args) =>
                {
                    RemoteHostName = args.RemoteHostName;
                    // Interlocked is used because the event can run on another thread, and
                    // ConnectedCount pairs it with a volatile read.
                    Interlocked.Increment(ref connectedCount);
                    Linked.Set();
                };
                end.Disconnected += (sender, args) => Unlinked.Set();
                end.Received += (sender, args) =>
                {
                    foreach (byte b in args.Packet)
                    {
                        received.Add(b);
                    }
                };
            }

            public ManualResetEventSlim Linked { get; } = new ManualResetEventSlim();

            public ManualResetEventSlim Unlinked { get; } = new ManualResetEventSlim();

            public HostName RemoteHostName { get; private set; }

            public int ConnectedCount
            {
                get { return Volatile.Read(ref connectedCount); }
            }

            public byte[] Take(int count)
            {
                var bytes = new byte[count];
                for (int i = 0; i < count; i++)
                {
                    // Each byte is waited for up to five seconds; if none arrives, the test fails.
                    Assert.True(received.TryTake(out bytes[i], Timeout));
                }
                return bytes;
            }
        }
    }
}
