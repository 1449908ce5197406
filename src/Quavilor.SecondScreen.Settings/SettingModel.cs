/*
 * Device records that SecondScreenSettings keeps as JSON lists; only members marked DataMember
 * belong to the data contract.
 */
using System.Runtime.Serialization;

namespace Quavilor.SecondScreen.Settings
{
    [DataContract]
    public class GalaxyTabDevice
    {
        [DataMember]
        public string DeviceId { get; set; }

        [DataMember]
        public bool IsGaldaRio5OrHigher { get; set; }

        [DataMember]
        public bool HasSecondScreenPackage { get; set; }
        /// <summary>
        /// Only DeviceId is set here; both flags start false until they are assigned.
        /// </summary>
        public GalaxyTabDevice(string deviceId)
        {
            DeviceId = deviceId;
        }
    }

    [DataContract]
    public class PairedDevice
    {
        [DataMember]
        public string DeviceId { get; set; }

        public PairedDevice(string deviceId)
        {
            DeviceId = deviceId;
        }
    }
}
