/*
 * Bundles a CheckPackageRequest with an McfDevice; both are set only by the constructor, since
 * their setters are private.
 */
using Quavilor.SecondScreen.MCF.Message;

namespace Quavilor.SecondScreen.MCF
{
    public sealed class CheckPackageRequestReceivedEventArgs
    {
        public CheckPackageRequest Request { get; private set; }
        public McfDevice Device { get; private set; }

        public CheckPackageRequestReceivedEventArgs(CheckPackageRequest request, McfDevice device)
        {
            Request = request;
            Device = device;
        }
    }
}
