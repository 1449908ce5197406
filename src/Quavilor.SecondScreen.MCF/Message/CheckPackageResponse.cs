using Quavilor.SecondScreen.Data;
using System.Runtime.Serialization;
using System.Text;

namespace Quavilor.SecondScreen.MCF.Message
{
    /// <summary>
    /// The response which contains result of installed app.
    /// </summary>
    [DataContract]
    sealed public class CheckPackageResponse : McfMessage
    {
        /// <summary>
        /// The version of installed app.
        /// </summary>
        /// <value>The version of installed app.</value>
        [DataMember(Name = "VERSION")]
        public long Version { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="CheckPackageResponse"/> for deserialize.
        /// </summary>
        /// <param name="message">The bytes contain a message.</param>
        public CheckPackageResponse(byte[] message)
        {
            // The bytes are read as UTF-8 JSON; if this deserializer yields null, the object keeps
            // its defaults, with AppId at the shared app id and Version at zero.
            CheckPackageResponse response = JsonDataSerializer.Deserialize<CheckPackageResponse>(Encoding.UTF8.GetString(message));
            if (response == null) return;

            // Each field is copied from a second, deserialized instance because a constructor
            // cannot replace its own instance with the one the deserializer built.
            this.AppId = response.AppId;
            this.Package = response.Package;
            this.Type = response.Type;
            this.Version = response.Version;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CheckPackageResponse"/> for windows.
        /// </summary>
        /// <param name="version">The version of installed app</param>
        public CheckPackageResponse(long version)
        {
            // Only the version comes from the caller; the type and package are fixed to the
            // response type and the Windows package name.
            this.Type = McfConst.CheckPackageResponseType;
            this.Package = McfConst.SecondScreenWindowsPackageName;
            this.Version = version;
        }

        /// <summary>
        /// Converts a message instance to a string which serialized as json.
        /// </summary>
        /// <returns>The message serialized as json string.</returns>
        public override string ToString()
        {
            // Serialization uses the members marked in the contract, so the JSON carries TYPE,
            // PACKAGE, APP_ID and VERSION.
            return JsonDataSerializer.Serialize<CheckPackageResponse>(this);
        }
    }
}
