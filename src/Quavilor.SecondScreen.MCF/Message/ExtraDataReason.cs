using Quavilor.SecondScreen.Data;
using System.Runtime.Serialization;

namespace Quavilor.SecondScreen.MCF.Message
{
    /// <summary>
    /// Provides basic information about extra data with reason
    /// </summary>
    [DataContract]
    public class ExtraDataReason : ExtraData
    {
        /// <summary>
        /// The reason of launch Second Screen.
        /// </summary>
        [DataMember(Name = "REASON")]
        public string Reason { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ExtraDataReason"/> class.
        /// </summary>
        /// <param name="mcfId">The MCF device Id.</param>
        /// <param name="deviceId">The device Id.</param>
        /// <param name="deviceName">The whose uniqueness is requested.</param>
        /// <param name="deviceType">The device type whose uniqueness is requested.</param>
        /// <param name="type">The usage type to launch application.</param>
        /// <param name="reason">The usage reason to launch application.</param>
        public ExtraDataReason(string mcfId, string deviceId, string deviceName, int deviceType, string type, string reason) 
            : base (mcfId, deviceId, deviceName, deviceType, type)
        {
            // REASON is added next to the base fields in the same flat JSON object, so a reader
            // expecting plain ExtraData can still parse it.
            this.Reason = reason;
        }

        /// <summary>
        /// Converts a message instance to a string which serialized as json.
        /// </summary>
        /// <returns>The message serialized as json string.</returns>
        public override string ToString()
        {
            // Serializing as the derived type is needed so that REASON appears in the output;
            // serializing through the base contract would leave it out.
            return JsonDataSerializer.Serialize<ExtraDataReason>(this);
        }
    }
}
