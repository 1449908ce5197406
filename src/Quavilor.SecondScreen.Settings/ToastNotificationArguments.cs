/*
 * Defines three fixed string constants for toast notification arguments, usable in switch cases
 * because they are const.
 */
namespace Quavilor.SecondScreen.Settings
{
    public class ToastNotificationArguments
    {
        public const string DisconnectTabletWiFi = "disconnectTabletWiFi";
        public const string DisconnectAnotherDisplay = "disconnectAnotherDisplay";
        public const string CancelAnotherDisplay = "cancelAnotherDisplay";
    }
}
