/*
 * Carries the remote host of a newly connected socket to Connected handlers; the value is fixed at
 * construction.
 */
using Windows.Networking;

namespace Quavilor.SecondScreen.Connection
{
    public sealed class ConnectedEventArgs
    {
        public HostName RemoteHostName { get; private set; }

        public ConnectedEventArgs(HostName remoteHostName)
        {
            RemoteHostName = remoteHostName;
        }
    }
}
