// Stand-in for the send result of McfSdkLib, the device discovery and messaging SDK.
using McfSdkLib.Models.Enums;

namespace McfSdkLib.Models.DataTransfer
{
    /// <summary>
    /// Whether a message was taken for sending; its delivery is reported by MessageSent.
    /// </summary>
    public sealed class SimpleMessageResult
    {
        public ErrorCode Error { get; private set; }

        public SimpleMessageResult(ErrorCode error)
        {
            Error = error;
        }
    }
}
