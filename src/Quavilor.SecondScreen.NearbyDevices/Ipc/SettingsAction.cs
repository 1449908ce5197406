/*
 * Setting actions. Both the JSON IsOn value and a plain integer map 0 to OFF and 1 to ON.
 */
namespace Quavilor.SecondScreen.NearbyDevices.Ipc
{
    public enum SettingsAction
    {
        OFF,
        ON
    }
}
