using Quavilor.SecondScreen.Data;
using System.Runtime.Serialization;
using System.Text;

namespace Quavilor.SecondScreen.MCF.Message
{
    /// <summary>
    /// Request message to check installed app
    /// </summary>
    [DataContract]
    sealed public class CheckPackageRequest : McfMessage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CheckPackageRequest"/> for deserialize.
        /// </summary>
        /// <param name="message">The bytes contain a message.</param>
        public CheckPackageRequest(byte[] message)
        {
            // If the deserializer returns null, Type stays at zero and Package stays null, so
            // callers should check Type before acting on the request.
            CheckPackageRequest request = JsonDataSerializer.Deserialize<CheckPackageRequest>(Encoding.UTF8.GetString(message));
            if (request == null) return;

            // The fields are copied one by one because a constructor cannot swap itself for the
            // instance that was deserialized.
            this.AppId = request.AppId;
            this.Package = request.Package;
            this.Type = request.Type;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CheckPackageRequest"/> for serialize.
        /// </summary>
        /// <param name="package">the package name</param>
        public CheckPackageRequest(string package)
        {
            // AppId keeps the default from the base class, so every outgoing check request carries
            // the shared app id.
            this.Type = McfConst.CheckPackageRequestType;
            this.Package = package;
        }

        /// <summary>
        /// Converts a message instance to a string which serialized as json.
        /// </summary>
        /// <returns>The message serialized as json string.</returns>
        public override string ToString()
        {
            return JsonDataSerializer.Serialize<CheckPackageRequest>(this);
        }
    }
}
