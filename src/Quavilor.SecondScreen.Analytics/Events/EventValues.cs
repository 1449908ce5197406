/*
 * Defines the enums that the event classes cast to int and send as text, so a member's number, not
 * its name, is what gets logged.
 */
namespace Quavilor.SecondScreen.Analytics.Events
{
    /// <summary>
    /// These members have no explicit numbers and count from 0, so inserting a member in the middle
    /// shifts the values sent for every member after it.
    /// </summary>
    public enum EntryPointEventValue
    {
        SecondScreenApp,
        GalaxyBookExperienceApp,
        QuavilorSettings,
    }

    public enum OnOffEventValue
    {
        On   = 1,
        Off  = 2 ,
    }

    public enum ConnectingDeviceEventValue
    {
        Miracast,
        EasyDiscover,
        NearbyDevices,
    }

    public enum FailedToConnectStatusEventValue
    {
        McfFailed,
        MiracastFailed,
        ConnectingMultiControl,
        Others,
        McfInitializeFailed,
        McfBluetoothConnectionFailed,
        WiFiDirectPairingFailed
    }

    public enum ConnectedEventValue
    {
        WiFiDirect,
        Usb
    }

    /// <summary>
    /// Numbering starts at 1, so no member sends "0", and Others sends "5".
    /// </summary>
    public enum DisconnectedEventValue
    {
        DisconnectButtonInApp = 1,
        PowerSettingTimeout = 2,
        DisconnectFromCastPanel = 3,
        DisconnectFromTab = 4,
        Others = 5
    }

    public enum EntryPointOfInstallQuavilorContinuityServicePopupEventValue
    {
        Unknown,
        FirstLaunched,
        AutoConnect
    }

    public enum QuavilorAccountEventValue 
    {
        /// <summary>
        ///  Signed In
        /// </summary>
        SignIn = 1,

        /// <summary>
        ///  Signed Out
        /// </summary>
        SignOut = 2,
    }
}
