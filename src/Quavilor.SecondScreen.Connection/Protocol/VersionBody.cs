namespace Quavilor.SecondScreen.Connection.Protocol
{
	/// <summary>
	/// Version body
	/// </summary>
	public sealed class VersionBody : IRtspBody
	{
		/// <summary>
		/// key
		/// </summary>
		public const string VersionKey = "Version";

		/// <summary>
		/// version
		/// </summary>
		public string Version { get; private set; }

		/// <summary>
		/// Version is sent as given; a null value reaches GetBody unchanged.
		/// </summary>
		public VersionBody(string version)
		{
			Version = version;
		}

		/// <summary>
		/// Represents it as string message
		/// </summary>
		/// <returns>String message</returns>
		public override string ToString()
		{
			return RtspFormat.GetBody(VersionKey, Version);
		}
	}
}
