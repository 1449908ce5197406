/*
 * Accepts incoming TCP connections and serves one at a time. A server either wraps a socket
 * already accepted elsewhere and starts reading at once, or uses a StreamSocketListener. That
 * listener is either created and bound here or supplied by the caller, and its handler adopts a
 * socket only when none is active. StopListenAsync drops the active socket and the listener
 * together.
 */
using Quavilor.SecondScreen.Diagnostics;
using System;
using System.Threading.Tasks;
using Windows.Networking.Sockets;

namespace Quavilor.SecondScreen.Connection
{
    public class TcpServer : BaseTcp
    {
        /// <summary>
        /// Set by Listen or ListenAsync and cleared by StopListenAsync.
        /// </summary>
        public StreamSocketListener listener;

        public static TcpServer Create()
        {
            Log.Write("(+)");
            return new TcpServer();
        }

        public static TcpServer Create(StreamSocket socket)
        {
            Log.Write("(+) socket");
            return new TcpServer(socket);
        }

        private TcpServer()
        {
        }

        /// <summary>
        /// Reading begins here, before Create returns; no Connected event is raised on this path.
        /// </summary>
        private TcpServer(StreamSocket socket)
        {
            Socket = socket;
            Receive();
        }

        /// <summary>
        /// Attaches to a listener supplied by the caller without binding it or stopping any earlier
        /// listener.
        /// </summary>
        public void Listen(StreamSocketListener listener)
        {
            Log.Write("(+)");
            this.listener = listener;
            this.listener.ConnectionReceived += Listener_ConnectionReceived;

        }

        public async Task ListenAsync(string portNumber)
        {
            Log.Write("(+) portNumber = " + portNumber);

            // Stopping first closes any active connection and disposes the previous listener, so a
            // repeated call does not leave two listeners attached.
            await StopListenAsync();

            try
            {
                listener = new StreamSocketListener();
                listener.ConnectionReceived += Listener_ConnectionReceived;
                await listener.BindServiceNameAsync(portNumber);
            }
            catch (Exception e)
            {
                // A bind failure, such as a port in use, is logged and passed on to the caller.
                Log.Write("Exception : " + e.Message);
                throw;
            }
        }

        public async Task StopListenAsync()
        {
            try
            {
                // The active socket is closed before the listener, and a listener that was already
                // disposed is tolerated.
                Disconnect();
                if (listener != null)
                {
                    try
                    {
                        listener.Dispose();
                    }
                    catch (ObjectDisposedException)
                    {
                        Log.Write("Ingnored!! ObjectDisposedException");
                    }
                    listener = null;
                }
            }
            catch (Exception e)
            {
                Log.Write("Exception : " + e.Message);
            }
        }

        private void Listener_ConnectionReceived(StreamSocketListener sender, StreamSocketListenerConnectionReceivedEventArgs args)
        {
            Log.Write("(+) RemoteAddress = " + Log.MaskString(args.Socket.Information.RemoteAddress.ToString()));
            // A second incoming connection while one is active is refused: its socket is closed.
            if (Socket != null)
            {
                args.Socket.Dispose();
                return;
            }

            Socket = args.Socket;
            Receive();
            // Connected reports the remote address of the socket just adopted.
            OnConnected(args.Socket.Information.RemoteAddress);
        }
    }
}
