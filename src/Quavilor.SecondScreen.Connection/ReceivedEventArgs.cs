/*
 * Carries one received chunk and its sender's host to Received handlers; both values are fixed at
 * construction.
 */
using Windows.Networking;

namespace Quavilor.SecondScreen.Connection
{
    public sealed class ReceivedEventArgs
    {
        public HostName RemoteHostName { get; private set; }

        public byte[] Packet { get; private set; }

        public ReceivedEventArgs(HostName remoteHostName, byte[] packet)
        {
            RemoteHostName = remoteHostName;
            Packet = packet;
        }
    }
}
