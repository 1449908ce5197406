/*
 * The base for responses. It keeps the status and the reason as integers, and each subclass must
 * supply its own JSON serialization.
 */
using System.Runtime.Serialization;

namespace Quavilor.SecondScreen.NearbyDevices.Ipc
{
    [DataContract]
    public abstract class IpcResponseData
    {
        [DataMember(Name="StatusCode")]
        public int StatusCode
        {
            get;
            set;
        }

        [DataMember(Name="Reason")]
        public int Reason
        {
            get;
            set;
        }

        /// <summary>
        /// For example, RESULT_CODE_FAILURE with REASON_TIMEOUT stores StatusCode 2 and Reason 5.
        /// </summary>
        public IpcResponseData(StatusCode statusCode, Reason reason)
        {
            this.StatusCode = (int)statusCode;
            this.Reason = (int)reason;
        }

        public abstract string ToJson();
    }
}
