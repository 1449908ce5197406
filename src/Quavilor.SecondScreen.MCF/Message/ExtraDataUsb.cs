using Quavilor.SecondScreen.Data;
using System.Runtime.Serialization;

namespace Quavilor.SecondScreen.MCF.Message
{
    /// <summary>
    /// Provides basic information about extra data with usb
    /// </summary>
    [DataContract]
    public class ExtraDataUsb : ExtraData
    {
        /// <summary>
        /// The usb status of Android device.
        /// </summary>
        [DataMember(Name = "USB")]
        public int Usb { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ExtraDataUsb"/> class.
        /// </summary>
        /// <param name="mcfId">The MCF device Id.</param>
        /// <param name="deviceId">The device Id.</param>
        /// <param name="deviceName">The whose uniqueness is requested.</param>
        /// <param name="deviceType">The device type whose uniqueness is requested.</param>
        /// <param name="type">The usage type to launch application.</param>
        /// <param name="isUsbEnabled">Usb status.</param>
        public ExtraDataUsb(string mcfId, string deviceId, string deviceName, int deviceType, string type, bool isUsbEnabled) :
            base(mcfId, deviceId, deviceName, deviceType, type)
        {
            // USB is sent as 1 for enabled and 0 for disabled rather than as a JSON boolean, so
            // the receiving side has to read it as a number.
            this.Usb = isUsbEnabled ? 1 : 0;
        }

        /// <summary>
        /// Converts a message instance to a string which serialized as json.
        /// </summary>
        /// <returns>The message serialized as json string.</returns>
        public override string ToString()
        {
            // The derived type is named here so that the USB field is included next to the base
            // fields.
            return JsonDataSerializer.Serialize<ExtraDataUsb>(this);
        }
    }
}
