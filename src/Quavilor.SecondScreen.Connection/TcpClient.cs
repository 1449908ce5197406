/*
 * Outgoing TCP connection: Create stores the target host and service. Connect then opens a new
 * socket, starts the receive loop and raises Connected with the host the socket reports.
 */
using Quavilor.SecondScreen.Diagnostics;
using System;
using Windows.Networking;
using Windows.Networking.Sockets;

namespace Quavilor.SecondScreen.Connection
{
    public class TcpClient : BaseTcp
    {
        public static TcpClient Create(HostName remoteHostName, string remoteServiceName)
        {
            Log.Write(string.Format("(+) remoteHostName = {0} remoteServiceName = {1}", remoteHostName, remoteServiceName));
            return new TcpClient(remoteHostName, remoteServiceName);
        }

        private TcpClient(HostName remoteHostName, string remoteServiceName)
        {
            RemoteHostName = remoteHostName;
            RemoteServiceName = remoteServiceName;
        }

        /// <summary>
        /// Async void, so callers cannot await it: success shows as Connected, while a failed
        /// connect is only logged and raises neither Connected nor Disconnected.
        /// </summary>
        public async void Connect()
        {
            try
            {
                Log.Write("(+)");
                Socket = new StreamSocket();
                await Socket.ConnectAsync(RemoteHostName, RemoteServiceName);
                Receive();
                OnConnected(Socket.Information.RemoteHostName);
            }
            catch (Exception e)
            {
                Log.Write("Exception : " + e.Message);
            }
        }
    }
}
