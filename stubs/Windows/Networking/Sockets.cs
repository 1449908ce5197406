// Stand-in for the Windows Runtime TCP socket types in Windows.Networking.Sockets (StreamSocket,
// StreamSocketInformation, StreamSocketListener, StreamSocketListenerConnectionReceivedEventArgs),
// handing on to System.Net.Sockets on this machine. A socket's InputStream and OutputStream are
// its System.Net.Sockets.NetworkStream, which the DataReader and DataWriter stand-ins read and write.
using global::System.Net;
using global::System.Threading.Tasks;
using Windows.Foundation;

namespace Windows.Networking.Sockets
{
    public sealed class StreamSocket : global::System.IDisposable
    {
        private readonly global::System.Net.Sockets.TcpClient client;

        public StreamSocket()
        {
            client = new global::System.Net.Sockets.TcpClient();
        }

        internal StreamSocket(global::System.Net.Sockets.TcpClient accepted)
        {
            client = accepted;
            HostName remoteAddress = RemoteAddressOf(accepted);
            Information = new StreamSocketInformation(remoteAddress, remoteAddress);
        }

        /// <summary>
        /// Set once the socket is connected or accepted.
        /// </summary>
        public StreamSocketInformation Information { get; private set; }

        public global::System.IO.Stream InputStream
        {
            get { return client.GetStream(); }
        }

        public global::System.IO.Stream OutputStream
        {
            get { return client.GetStream(); }
        }

        /// <summary>
        /// The service name is the remote port number.
        /// </summary>
        public async Task ConnectAsync(HostName remoteHostName, string remoteServiceName)
        {
            await client.ConnectAsync(remoteHostName.ToString(), int.Parse(remoteServiceName));
            Information = new StreamSocketInformation(remoteHostName, RemoteAddressOf(client));
        }

        public void Dispose()
        {
            client.Close();
        }

        private static HostName RemoteAddressOf(global::System.Net.Sockets.TcpClient connected)
        {
            return new HostName(((IPEndPoint)connected.Client.RemoteEndPoint).Address.ToString());
        }
    }

    public sealed class StreamSocketInformation
    {
        internal StreamSocketInformation(HostName remoteHostName, HostName remoteAddress)
        {
            RemoteHostName = remoteHostName;
            RemoteAddress = remoteAddress;
        }

        public HostName RemoteHostName { get; private set; }

        public HostName RemoteAddress { get; private set; }
    }

    public sealed class StreamSocketListener : global::System.IDisposable
    {
        private global::System.Net.Sockets.TcpListener listener;

        public event TypedEventHandler<StreamSocketListener, StreamSocketListenerConnectionReceivedEventArgs> ConnectionReceived;

        /// <summary>
        /// Listens on every local address at the port that the service name gives, and raises
        /// ConnectionReceived for each socket accepted until the listener is disposed.
        /// </summary>
        public Task BindServiceNameAsync(string localServiceName)
        {
            listener = new global::System.Net.Sockets.TcpListener(IPAddress.Any, int.Parse(localServiceName));
            listener.Start();
            _ = AcceptAsync(listener);
            return Task.CompletedTask;
        }

        private async Task AcceptAsync(global::System.Net.Sockets.TcpListener bound)
        {
            while (true)
            {
                global::System.Net.Sockets.TcpClient accepted;
                try
                {
                    accepted = await bound.AcceptTcpClientAsync();
                }
                catch (global::System.Exception)
                {
                    // The listener was stopped.
                    return;
                }

                ConnectionReceived?.Invoke(this, new StreamSocketListenerConnectionReceivedEventArgs(new StreamSocket(accepted)));
            }
        }

        public void Dispose()
        {
            listener?.Stop();
        }
    }

    public sealed class StreamSocketListenerConnectionReceivedEventArgs
    {
        internal StreamSocketListenerConnectionReceivedEventArgs(StreamSocket socket)
        {
            Socket = socket;
        }

        public StreamSocket Socket { get; private set; }
    }
}
