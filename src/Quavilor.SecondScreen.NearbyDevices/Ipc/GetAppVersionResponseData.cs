/*
 * Reports the app's package version in an IPC response. The constructor reads the version from the
 * package identity once, and ToJson serializes the instance with that value, or with the fallback
 * if the read throws.
 */
using Quavilor.SecondScreen.Data;
using Quavilor.SecondScreen.Diagnostics;
using Windows.ApplicationModel;
using System.Runtime.Serialization;

namespace Quavilor.SecondScreen.NearbyDevices.Ipc
{
    /// <summary>
    /// The version is emitted under the lowercase key "version".
    /// </summary>
    [DataContract]
    public class GetAppVersionResponseData : IpcResponseData
    {
        [DataMember(Name="version")]
        public string Version
        {
            get;
            // Fallback reported when package identity cannot be read.
            set;
        } = "1.0.0.0";

        /// <summary>
        /// The status code and reason go to the base response before the version is read.
        /// </summary>
        public GetAppVersionResponseData(StatusCode statusCode, Reason reason): base(statusCode, reason)
        {
            try
            {
                // Builds Major.Minor.Build.Revision, for example 2.1.30.0.
                this.Version = Package.Current.Id.Version.Major + "." + Package.Current.Id.Version.Minor + "." + Package.Current.Id.Version.Build + "." + Package.Current.Id.Version.Revision;
            }
            catch (System.Exception exception)
            {
                // The failure is only logged, so construction still succeeds with the fallback
                // version.
                Log.Write("Exception : " + exception.Message);
            }
        }

        public override string ToJson()
        {
            return JsonDataSerializer.Serialize(this);
        }
    }
}
