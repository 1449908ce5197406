/*
 * Describes one nearby device for IPC messages. It stores the device type and the connection state
 * as plain integers, so the data contract carries numbers and not enum names. Name is excluded
 * from the data contract and is set only by the four-argument constructor.
 */
using Quavilor.SecondScreen.NearbyDevices.Ipc;
using System.Runtime.Serialization;

namespace Quavilor.SecondScreen.NearbyDevices
{
    [DataContract]
    public class DeviceInfo
    {
        [DataMember]
        public string DeviceId
        {
            get;
            set;
        }

        [DataMember]
        public int DeviceType
        {
            get;
            set;
        }

        [DataMember]
        public int State
        {
            get;
            set;
        }

        /// <summary>
        /// IgnoreDataMember leaves this out of the data contract.
        /// </summary>
        [IgnoreDataMember]
        public string Name
        {
            get;
            set;
        }

        public DeviceInfo(string deviceId, DeviceType deviceType, ConnectionState state)
        {
            this.DeviceId = deviceId;
            this.DeviceType = (int)deviceType;
            this.State = (int)state;
        }

        public DeviceInfo(string deviceId, DeviceType deviceType, ConnectionState state, string name)
        {
            this.DeviceId = deviceId;
            this.DeviceType = (int)deviceType;
            this.State = (int)state;
            this.Name = name;
        }

        /// <summary>
        /// Casts the stored integer back to the enum, so State 2 gives Connected. A number outside
        /// 0 to 2 comes back as an unnamed enum value.
        /// </summary>
        public ConnectionState GetConnectionState()
        {
            return (ConnectionState)this.State;
        }

        public void SetConnectionState(ConnectionState state)
        {
            this.State = (int)state;
        }
    }
}
