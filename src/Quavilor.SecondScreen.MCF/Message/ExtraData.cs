using Quavilor.SecondScreen.Data;
using System.Runtime.Serialization;

namespace Quavilor.SecondScreen.MCF.Message
{
    /// <summary>
    /// Provides basic information about extra data.
    /// </summary>
    [DataContract]
    public class ExtraData
    {
        /// <summary>
        /// The MCF device Id.
        /// </summary>
        /// <value>The device Id.</value>
        [DataMember(Name = "MCF_ID")]
        public string McfId { get; private set; }

        /// <summary>
        /// The device Id.
        /// </summary>
        /// <value>The device Id.</value>
        [DataMember(Name = "DEVICE_ID")]
        public string DeviceId { get; private set; }

        /// <summary>
        /// The device name whose uniqueness is requested.
        /// </summary>
        /// <value>The string representation of the device name.</value>
        [DataMember(Name = "DEVICE_NAME")]
        public string DeviceName { get; private set; }

        /// <summary>
        /// The device type whose uniqueness is requested.
        /// </summary>
        /// <value>The device type.</value>
        [DataMember(Name = "DEVICE_TYPE")]
        public int DeviceType { get; private set; }

        /// <summary>
        /// The usage type to launch application.
        /// </summary>
        /// <value>The string representation of the usage type.</value>
        [DataMember(Name = "TYPE")]
        public string Type { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ExtraData"/> class.
        /// </summary>
        /// <param name="mcfId">The MCF device Id.</param>
        /// <param name="deviceId">The device Id.</param>
        /// <param name="deviceName">The whose uniqueness is requested.</param>
        /// <param name="deviceType">The device type whose uniqueness is requested.</param>
        /// <param name="type">The usage type to launch application.</param>
        public ExtraData(string mcfId, string deviceId, string deviceName, int deviceType, string type)
        {
            // The values are stored unchecked; null strings and any device type number pass
            // through into the JSON as they are.
            this.McfId = mcfId;
            this.DeviceId = deviceId;
            this.DeviceName = deviceName;
            // The device type is kept as an int rather than as McfDeviceType, so the wire value
            // matches the enum order, where Phone is 1 and Tablet is 2.
            this.DeviceType = deviceType;
            // TYPE here is a string, unlike the integer TYPE on McfMessage; the two are separate
            // JSON objects, so the names do not clash.
            this.Type = type;
        }

        /// <summary>
        /// Converts a message instance to a string which serialized as json.
        /// </summary>
        /// <returns>The message serialized as json string.</returns>
        public override string ToString()
        {
            // The result of this method is the text placed in the EXTRA field of a start request,
            // so it is JSON nested inside a JSON string.
            return JsonDataSerializer.Serialize<ExtraData>(this);
        }
    }
}
