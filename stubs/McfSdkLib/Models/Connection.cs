// Stand-in for the connectivity event data of McfSdkLib, the device discovery and messaging SDK.
using McfSdkLib.Models.Enums;

namespace McfSdkLib.Models.Connection
{
    public sealed class ConnectivityStatusEventArgs
    {
        public ConnectivityStatus Status { get; private set; }

        public ConnectivityStatusEventArgs(ConnectivityStatus status)
        {
            Status = status;
        }
    }
}
