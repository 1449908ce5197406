using Quavilor.SecondScreen.Data;
using System.Runtime.Serialization;
using System.Text;

namespace Quavilor.SecondScreen.MCF.Message
{
    /// <summary>
    /// Provides basic information about message
    /// </summary>
    [DataContract]
    public class McfMessage : IMessage
    {
        /// <summary>
        /// The type of message.
        /// </summary>
        [DataMember(Name = "TYPE")]
        public int Type { get; protected set; }
        /// <summary>
        /// The package name of application to receive this message.
        /// </summary>
        [DataMember(Name = "PACKAGE")]
        public string Package { get; protected set; }
        /// <summary>
        /// The app id must be <see cref="McfConst.SecondScreenMcfAppId"/>.
        /// </summary>
        [DataMember(Name = "APP_ID")]
        public int AppId { get; protected set; } = McfConst.SecondScreenMcfAppId;

        /// <summary>
        /// Initializes a new instance of the <see cref="McfMessage"/> for serialize.
        /// </summary>
        public McfMessage()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="McfMessage"/> for deserialize.
        /// </summary>
        /// <param name="message">The bytes contain a message.</param>
        public McfMessage(byte[] message)
        {
            // If the deserializer returns null, this object keeps its defaults, with Type at zero,
            // Package null and AppId at the shared app id.
            McfMessage mcfMessage = JsonDataSerializer.Deserialize<McfMessage>(Encoding.UTF8.GetString(message));
            if (mcfMessage == null) return;

            // The fields are copied from a second instance because a constructor cannot adopt the
            // deserialized object as itself.
            this.AppId = mcfMessage.AppId;
            this.Package = mcfMessage.Package;
            this.Type = mcfMessage.Type;
        }
    }
}
