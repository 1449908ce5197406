/*
 * Wraps a screen saver state as an RTSP body that RtspPacket can send and parse back.
 */
namespace Quavilor.SecondScreen.Connection.Protocol
{
	/// <summary>
	/// ScreenSaverBody
	/// </summary>
	public sealed class ScreenSaverBody : IRtspBody
	{
		public const string ScreenSaverKey = "Screen-Saver";

		public ScreenSaverState State { get; private set; }

		public ScreenSaverBody(ScreenSaverState state)
		{
			State = state;
		}

		public override string ToString()
		{
			// Sends the enum member name, such as disable, which RtspPacket reads back by name.
			return RtspFormat.GetBody(ScreenSaverKey, System.Enum.GetName(typeof(ScreenSaverState), State));
		}
	}
}
