/*
 * The envelope of an IPC message, holding an app id, a message type and a data string. It converts
 * to and from a ValueSet under the IpcKey names. AppId defaults to APPID_SECOND_SCREEN and can be
 * changed only by reading a ValueSet.
 */
using Windows.Foundation.Collections;
using Quavilor.SecondScreen.Diagnostics;
using System.Runtime.Serialization;

namespace Quavilor.SecondScreen.NearbyDevices.Ipc
{
    [DataContract]
    public class IpcBase : IIpc
    {
        public IpcType Type
        {
            get;
            protected set;
        }

        public string Data
        {
            get;
            protected set;
        }

        public IpcAppId AppId
        {
            get;
            private set;
        } = IpcAppId.APPID_SECOND_SCREEN;

        public IpcBase(IpcType type, string data)
        {
            this.Type = type;
            this.Data = data;
        }

        /// <summary>
        /// Reads the three keys in order and logs any exception. Values read before a failure are
        /// kept. For example, a bad IPC_TYPE leaves AppId set, Type at 0 (IPC_TYPE_UNKNOWN) and
        /// Data null.
        /// </summary>
        public IpcBase(ValueSet valueSet)
        {
            try
            {
                this.AppId = (IpcAppId)valueSet[IpcKey.APP_ID];
                this.Type = (IpcType)valueSet[IpcKey.IPC_TYPE];
                // The "as" cast gives null instead of throwing when the value is not a string.
                this.Data = valueSet[IpcKey.IPC_DATA] as string;
            }
            catch (System.Exception exception)
            {
                Log.Write("Exception : " + exception.Message);
            }
        }

        /// <summary>
        /// Enums are written as ints, and the ValueSet constructor casts them back when reading.
        /// </summary>
        public ValueSet ToValueSet()
        {
            return new ValueSet()
            {
                { IpcKey.APP_ID, (int)this.AppId },
                { IpcKey.IPC_TYPE, (int)this.Type },
                { IpcKey.IPC_DATA, this.Data }
            };
        }
    }
}
