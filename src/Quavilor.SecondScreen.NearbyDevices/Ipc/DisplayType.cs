/*
 * Display modes; a request's DisplayType carries 0 for Duplicate and 1 for Extend.
 */
namespace Quavilor.SecondScreen.NearbyDevices.Ipc
{
    public enum DisplayType
    {
        Duplicate,
        Extend
    }
}
