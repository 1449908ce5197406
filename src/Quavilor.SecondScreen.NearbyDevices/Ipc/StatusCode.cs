/*
 * Result codes sent as integers in responses: 1 for success and 2 for failure.
 */
namespace Quavilor.SecondScreen.NearbyDevices.Ipc
{
    public enum StatusCode
    {
        RESULT_CODE_SUCCESS = 1,
        RESULT_CODE_FAILURE = 2
    }
}
