using Quavilor.SecondScreen.Data;
using System.Runtime.Serialization;
using System.Text;

namespace Quavilor.SecondScreen.MCF.Message
{
    /// <summary>
    /// Message to startup Second Screen.
    /// </summary>
    [DataContract]
    public sealed class StartIntentRequest : McfMessage
    {
        /// <summary>
        /// The ation to start Second Screen.
        /// </summary>
        /// <value>The string for ACTION field of request</value>
        [DataMember(Name = "ACTION")]
        public string ActionName { get; private set; }

        /// <summary>
        ///  Custom message to launch Second Screen.
        /// </summary>
        /// <value>The string for EXTRA field of request</value>
        [DataMember(Name = "EXTRA")]
        public string Message { get; private set; }

        /// <summary>
        /// Create request for NewSecondScreen
        /// </summary>
        /// <param name="message">The message required on action.</param>
        /// <returns>Request instance</returns>
        public static StartIntentRequest CreateNewSecondScreenRequest(string message)
        {
            // This is the factory for the newer package and action pair; the minimum version
            // constant for that app suggests choosing between this factory and the next one by the
            // version a check package response reports.
            return new StartIntentRequest(McfConst.NewSecondScreenAndroidPackageName, McfConst.NewSecondScreenActionName, message);
        }

        /// <summary>
        /// Create request for SecondScreen
        /// </summary>
        /// <param name="message">The message required on action.</param>
        /// <returns>Request instance</returns>
        public static StartIntentRequest CreateSecondScreenRequest(string message)
        {
            // This is the older package and action pair; a request built for one pair will not
            // reach an app installed under the other package name.
            return new StartIntentRequest(McfConst.SecondScreenAndroidPackageName, McfConst.SecondScreenActionName, message);
        }

        /// <summary>
        /// Create request for LocalPc
        /// </summary>
        /// <param name="message">The message required on action.</param>
        /// <returns>Request instance</returns>
        public static StartIntentRequest CreateLocalPcRequest(string message)
        {
            // The same start message format is used for a different target app, so only the
            // package and the action change.
            return new StartIntentRequest(McfConst.LocalPcAndroidPackageName, McfConst.LocalPcActionName, message);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="StartIntentRequest"/> for serialize.
        /// </summary>
        /// <param name="packageName">The package name of application.</param>
        /// <param name="actionName">The action of application required.</param>
        /// <param name="message">The custom extra data.</param>
        private StartIntentRequest(string packageName, string actionName, string message)
        {
            // The constructor is private so that a request can only be built through the
            // factories, which keep the package and action names paired.
            this.Type = McfConst.StartIntentRequestType;
            this.Package = packageName;
            this.ActionName = actionName;
            this.Message = message;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="StartIntentRequest"/> for deserialize.
        /// </summary>
        /// <param name="message">The bytes contain a message.</param>
        public StartIntentRequest(byte[] message)
        {
            // If the deserializer returns null, every field stays unset and Message is null, so
            // GetExtraData will have nothing to parse.
            StartIntentRequest request = JsonDataSerializer.Deserialize<StartIntentRequest>(Encoding.UTF8.GetString(message));
            if (request == null) return;

            // The fields are copied one by one from the deserialized instance, which includes the
            // nested EXTRA string.
            this.AppId = request.AppId;
            this.Package = request.Package;
            this.Type = request.Type;
            this.ActionName = request.ActionName;
            this.Message = request.Message;
        }

        /// <summary>
        /// Converts a message instance to a string which serialized as json.
        /// </summary>
        /// <returns>The message serialized as json string.</returns>
        public override string ToString()
        {
            return JsonDataSerializer.Serialize<StartIntentRequest>(this);
        }

        /// <summary>
        /// Returns extra data information without reason.
        /// </summary>
        /// <returns></returns>
        public ExtraData GetExtraData()
        {
            // EXTRA is parsed a second time from its own JSON text, and any REASON or USB field in
            // it is not kept by this type.
            return JsonDataSerializer.Deserialize<ExtraData>(this.Message);
        }

        /// <summary>
        /// Returns extra data info with reason.
        /// </summary>
        /// <returns></returns>
        public ExtraDataReason GetExtraDataReason()
        {
            // If the sender did not include REASON, Reason stays null while the base fields are
            // still filled in.
            return JsonDataSerializer.Deserialize<ExtraDataReason>(this.Message);
        }
    }
}
