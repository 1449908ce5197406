/*
 * A response to a settings check that reports IsOn along with the status and the reason as JSON.
 */
using Quavilor.SecondScreen.Data;
using System.Runtime.Serialization;
namespace Quavilor.SecondScreen.NearbyDevices.Ipc
{
    [DataContract]
    public class CheckSettingsResponseData : IpcResponseData
    {
        /// <summary>
        /// Starts as true and no constructor changes it, so to report off a caller must set it
        /// after construction.
        /// </summary>
        [DataMember]
        public bool IsOn
        {
            get;
            set;
        } = true;

        public CheckSettingsResponseData(StatusCode statusCode, Reason reason): base(statusCode, reason)
        {
        }

        public override string ToJson()
        {
            return JsonDataSerializer.Serialize(this);
        }
    }
}
