/*
 * Base for connections that publishes connect, disconnect and receive notifications as events;
 * subclasses call the protected On methods, which do nothing when no handler is attached.
 */
using System;
using Windows.Networking;

namespace Quavilor.SecondScreen.Connection
{
    public class BaseConnection
    {
        public event EventHandler<ConnectedEventArgs> Connected;

        public event EventHandler<DisconnectedEventArgs> Disconnected;

        public event EventHandler<ReceivedEventArgs> Received;

        protected void OnConnected(HostName remoteHostName)
        {
            Connected?.Invoke(this, new ConnectedEventArgs(remoteHostName));
        }

        protected void OnDisconnected()
        {
            Disconnected?.Invoke(this, new DisconnectedEventArgs());
        }

        /// <summary>
        /// The packet array is handed to handlers as it was passed in.
        /// </summary>
        protected void OnReceived(HostName remoteHostName, byte[] packet)
        {
            Received?.Invoke(this, new ReceivedEventArgs(remoteHostName, packet));
        }
    }
}
