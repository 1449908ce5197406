/*
 * Wraps a WiFi connection state (stay, disconnect or connect) as an RTSP body for RtspPacket to
 * send.
 */
using System;

namespace Quavilor.SecondScreen.Connection.Protocol
{
	/// <summary>
	/// WiFiConnectionBody
	/// </summary>
	public sealed class WiFiConnectionBody : IRtspBody
	{
		public const string WiFiConnectionKey = "WiFi-Connection";

		public WiFiConnectionState State { get; private set; }

		public WiFiConnectionBody(WiFiConnectionState state)
		{
			State = state;
		}

		public override string ToString()
		{
			// The value is the enum member name as declared, such as connect.
			return RtspFormat.GetBody(WiFiConnectionKey, Enum.GetName(typeof(WiFiConnectionState), State));
		}
	}
}
