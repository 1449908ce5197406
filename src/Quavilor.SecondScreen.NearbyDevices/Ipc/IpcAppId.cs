/*
 * App identifiers with explicit values, written into each ValueSet as integers.
 */
namespace Quavilor.SecondScreen.NearbyDevices.Ipc
{
    public enum IpcAppId
    {
        APPID_MC = 1,
        APPID_MYDEVICE = 11,
        APPID_SECOND_SCREEN = 34
    }
}
