namespace Quavilor.SecondScreen.MCF.Message
{
    /// <summary>
    /// The TYPE of a received message.
    /// </summary>
    public enum MessageType
    {
        /// <summary>
        /// A request to check that an app is installed.
        /// </summary>
        CHECK_PACKAGE = McfConst.CheckPackageRequestType,
        /// <summary>
        /// A request to launch an app.
        /// </summary>
        START_INTENT = McfConst.StartIntentRequestType,
        /// <summary>
        /// The answer to a request to check that an app is installed.
        /// </summary>
        CHECK_PACKAGE_RESPONSE = McfConst.CheckPackageResponseType,
    }
}
