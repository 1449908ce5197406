using Quavilor.SecondScreen.MCF.Message;

namespace Quavilor.SecondScreen.MCF
{
    /// <summary>
    /// Provides data for the <see cref="McfManager.StartIntentReceived"/>
    /// </summary>
    public sealed class StartIntentReceivedEventArgs
    {
        /// <summary>
        /// Gets the Request message
        /// </summary>
        public StartIntentRequest Request { get; private set; }
        /// <summary>
        /// Gets information of the Device wehich sends request.
        /// </summary>
        public McfDevice Device { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="StartIntentReceivedEventArgs"/>.
        /// </summary>
        /// <param name="request">The request message</param>
        /// <param name="device">The device that sent the request.</param>
        public StartIntentReceivedEventArgs(StartIntentRequest request, McfDevice device)
        {
            // The request and the device are stored as given, with no null check, so a handler
            // should not assume either one is set.
            this.Request = request;
            this.Device = device;
        }
    }
}
