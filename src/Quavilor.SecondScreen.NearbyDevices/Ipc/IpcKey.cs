/*
 * Key names shared by IpcBase.ToValueSet and the ValueSet constructor, so both sides must use the
 * same strings.
 */
namespace Quavilor.SecondScreen.NearbyDevices.Ipc
{
    public class IpcKey
    {
        public const string APP_ID = "APP_ID";

        public const string IPC_TYPE = "IPC_TYPE";

        public const string IPC_DATA = "IPC_DATA";

        public IpcKey()
        {
        }
    }
}
