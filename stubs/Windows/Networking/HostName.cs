// Stand-in for Windows.Networking.HostName: a host name or IP address, kept as the text it was
// made from, which the socket stand-ins hand on to System.Net.Sockets.
namespace Windows.Networking
{
    public sealed class HostName
    {
        private readonly string name;

        public HostName(string hostName)
        {
            name = hostName;
        }

        public override string ToString()
        {
            return name;
        }
    }
}
