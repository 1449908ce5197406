/*
 * Failure reasons sent as integers in responses. Values after REASON_UNKNOWN_ERROR = 3 are
 * implicit, so REASON_TIMEOUT is 5, REASON_SMARTVIEW_IN_USE is 17, and no member has the value 2.
 * Inserting a member shifts every later number.
 */
namespace Quavilor.SecondScreen.NearbyDevices.Ipc
{
    public enum Reason
    {
        REASON_NONE,
        REASON_SETTING_OFF,
        REASON_UNKNOWN_ERROR = 3,
        REASON_NETWORK_ERROR,
        REASON_TIMEOUT,
        REASON_BUSY,
        REASON_UNAVAILABLE_NETWORK,
        REASON_DEVICE_NOT_FOUND,
        REASON_ALREADY_CONNECTED,
        REASON_NETWORK_RESTRICTION,
        REASON_NOT_CONNECTABLE,
        REASON_LOCATION_PERMISSION_NOT_GRANTED,
        REASON_APP_INTERNAL_ERROR,
        REASON_APP_SHOULD_BE_DISCONENCT,
        REASON_MODULE_NOT_SUPPORTED,
        REASON_SECONDSCREEN_IN_USE,
        REASON_SMARTVIEW_IN_USE
    }
}
