using System.IO;
using System.Runtime.Serialization.Json;
using System.Text;

namespace Quavilor.SecondScreen.Data
{
    /// <summary>
    /// JSON text of DataContract types, over DataContractJsonSerializer and UTF-8.
    /// </summary>
    public static class JsonDataSerializer
    {
        public static string Serialize<T>(T value)
        {
            using (var stream = new MemoryStream())
            {
                new DataContractJsonSerializer(typeof(T)).WriteObject(stream, value);
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        /// <summary>
        /// Throws on text that is not JSON of the type.
        /// </summary>
        public static T Deserialize<T>(string json)
        {
            using (var stream = new MemoryStream(Encoding.UTF8.GetBytes(json)))
            {
                return (T)new DataContractJsonSerializer(typeof(T)).ReadObject(stream);
            }
        }
    }
}
