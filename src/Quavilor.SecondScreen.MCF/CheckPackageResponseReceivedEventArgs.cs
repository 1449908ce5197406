/*
 * Bundles a CheckPackageResponse with an McfDevice; both are set only by the constructor, since
 * their setters are private.
 */
using Quavilor.SecondScreen.MCF.Message;

namespace Quavilor.SecondScreen.MCF
{
    public sealed class CheckPackageResponseReceivedEventArgs
    {
        public CheckPackageResponse PackageResponse { get; private set; }

        public McfDevice Device { get; private set; }

        public CheckPackageResponseReceivedEventArgs(CheckPackageResponse packageResponse, McfDevice device)
        {
            PackageResponse = packageResponse;
            Device = device;
        }
    }
}
