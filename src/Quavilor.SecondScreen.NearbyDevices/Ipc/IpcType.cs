/*
 * Message types carried in IpcBase.Type. IPC_TYPE_UNKNOWN is 0, which is also what a failed
 * ValueSet read leaves behind. The others run from 100 to 200 in steps of 10.
 */
namespace Quavilor.SecondScreen.NearbyDevices.Ipc
{
    public enum IpcType
    {
        IPC_TYPE_UNKNOWN,
        IPC_TYPE_REGISTER_LISTENER = 100,
        IPC_TYPE_SETTINGS = 110,
        IPC_TYPE_CHECK_SETTINGS = 120,
        IPC_TYPE_DEVICE_STATE = 130,
        IPC_TYPE_ALL_DEVICE_STATE = 140,
        IPC_TYPE_REQUEST_DISCONNECT = 150,
        IPC_TYPE_REQUEST_CONNECT = 160,
        IPC_TYPE_GET_APP_VERSION = 170,
        IPC_TYPE_DEVICE_ID = 180,
        IPC_TYPE_DEVICE_CONNECTABLE_STATUS = 190,
        IPC_TYPE_REQUEST_CONNECT_DISCONNECT_PRE = 200,
    }
}
