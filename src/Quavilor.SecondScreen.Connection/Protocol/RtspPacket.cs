using Quavilor.SecondScreen.Diagnostics;
using System;
using System.Text;

namespace Quavilor.SecondScreen.Connection.Protocol
{
	/// <summary>
	/// RTSP message
	/// </summary>
	public sealed class RtspPacket
	{
		/// <summary>
		/// Rtsp protocol message supported version
		/// </summary>
		public const string ProtocalVersion = "1.5";

		private const string CRLF = "\r\n"; //Carrage Return Line Feed,0D 0A
		private const string LF = "\n"; // Line Feed, 0A

		/// <summary>
		/// Gets or Sets protocal Method
		/// </summary>
		public MethodType Method { get; private set; }

		/// <summary>
		/// Gets or Sets content length which is bytes of body, but except line feed
		/// </summary>
		public int ContentLength { get; private set; }

		/// <summary>
		/// Gets or Sets Body
		/// </summary>
		public IRtspBody Body { get; private set; }

		/// <summary>
		/// Gets or Sets protocol version
		/// </summary>
		public string Version { get; private set; } = "SECOND-SCREEN/" + ProtocalVersion;

		/// <summary>
		/// Gets or Sets received body message. it will be null when send message.
		/// </summary>
		public string BodyData { get; private set; }

		/// <summary>
		/// Normally, it used when there is no need body.
		/// </summary>
		public RtspPacket(MethodType method)
		{
			Method = method;
		}

		/// <summary>
		/// Normally, it used when there is body.
		/// </summary>
		public RtspPacket(MethodType method, IRtspBody body)
		{
			Method = method;
			BodyData = body.ToString();
			// Content length counts the UTF-8 bytes that the body text is sent as.
			ContentLength = Encoding.UTF8.GetByteCount(BodyData);
			Body = body;
		}

		/// <summary>
		/// Normally, it used when received message.
		/// </summary>
		public RtspPacket(byte[] data)
		{
			Parse(data);
		}

		private string ToUtf8(byte[] data)
		{
			return Encoding.UTF8.GetString(data, 0, data.Length);
		}

		private void Parse(byte[] data)
		{
			string packet = ToUtf8(data);

			Log.Write($"packet = {packet.Replace(CRLF, @"\r\n")}");

			// Splitting on both CRLF and LF accepts either line ending; dropping empty entries
			// means a blank line never shifts header, length and body out of place.
			string[] strArr = packet.Split(new string[] { CRLF, LF }, StringSplitOptions.RemoveEmptyEntries);

			if (strArr != null && strArr.Length >= 1)
			{
				ParseHeader(strArr[0]);
			}

			if (strArr != null && strArr.Length >= 2)
			{
				ParseContentLength(strArr[1]);
			}

			if (strArr != null && strArr.Length >= 3)
			{
				ParseBody(strArr[2]);
			}
		}

		private void ParseHeader(string header)
		{
			Log.Write($"(+) header = {header}");

			string[] headerArr = RtspFormat.SplitHeader(header);

			if (headerArr != null && headerArr.Length >= 1)
			{
				// On failure method is left at default, so an unknown method name is read as
				// SETUP.
				if (!Enum.TryParse(headerArr?[0], out MethodType method))
				{
					Log.Write("Enum TryPase failed.");
				}

				Method = method;
			}

			if (headerArr != null && headerArr.Length >= 2)
			{
				Version = headerArr[1];
			}
		}

		private void ParseContentLength(string contentLength)
		{
			Log.Write($"(+) contentLength = {contentLength}");
			string[] contentArr = RtspFormat.SplitContentLength(contentLength);

			if (contentArr != null && contentArr.Length >= 2)
			{
				// Throws FormatException on a non-numeric length; the length is stored but never
				// checked against the body.
				ContentLength = int.Parse(contentArr[1]);
			}
		}

		private void ParseBody(string body)
		{
			Log.Write($"(+) body = {body}");

			string[] bodyArr = RtspFormat.SplitBody(body);

			if (bodyArr != null && bodyArr.Length < 2)
			{
				Log.Write("Length is not enough.");
				return;
			}

			// Unknown keys leave Body null, so received Version or WiFi-Connection settings are
			// dropped.
			switch (bodyArr[0])
			{
				case ScreenSaverBody.ScreenSaverKey:
					SetScreenSaverBody(bodyArr[1]);
					break;
				case RotationBody.RotationKey:
					SetRotationBody(bodyArr[1]);
					break;
				case MccBody.MccKey:
					SetMccBody(bodyArr[1]);
					break;
				case PlaybackStatusBody.PlaybackStatusKey:
					SetPlaybackStatus(bodyArr[1]);
					break;
				default:
					break;
			}
		}

		private void SetScreenSaverBody(string value)
		{
			// An unparsed value leaves state at default, so bad input means enable.
			if (!Enum.TryParse(value, out ScreenSaverState state))
			{
				Log.Write("Enum TryPase failed.");
			}

			Body = new ScreenSaverBody(state);
		}

		private void SetRotationBody(string value)
		{
			RotationDegree rotationDegree;

			switch (value)
			{
				case "90":
					rotationDegree = RotationDegree.Degree90;
					break;
				case "180":
					rotationDegree = RotationDegree.Degree180;
					break;
				case "270":
					rotationDegree = RotationDegree.Degree270;
					break;
				default:
					// Any value outside 90, 180 and 270, including an empty one, maps to Degree0.
					rotationDegree = RotationDegree.Degree0;
					break;
			}

			Body = new RotationBody(rotationDegree);
		}

		private void SetPlaybackStatus(string value)
		{
			PlaybackStatus playbackStatus;

			// Only the exact lowercase "pause" pauses; anything else means play.
			if (value == "pause")
			{
				playbackStatus = PlaybackStatus.pause;
			}
			else
			{
				playbackStatus = PlaybackStatus.play;
			}

			Body = new PlaybackStatusBody(playbackStatus);
		}

		private void SetMccBody(string value)
		{
			bool result;

			// Only the exact lowercase "true" is true.
			if (value == "true")
			{
				result = true;
			}
			else
			{
				result = false;
			}

			Body = new MccBody(result);
		}

		/// <summary>
		/// result
		/// </summary>
		public override string ToString()
		{
			string result = RtspFormat.GetHeader(Enum.GetName(typeof(MethodType), Method), Version) + CRLF;

			// Without a body only the header line is sent, with no content length line.
			if (Body != null)
			{
				result += RtspFormat.GetContentLength(ContentLength) + CRLF;
				result += $"{Body?.ToString()}" + CRLF;
			}

			string displayString = result.Replace(CRLF, @"\r\n");

			// Device name bodies are masked in the log only; the returned text is unchanged.
			displayString = $"{(Body is DeviceNameBody ? Log.MaskString(displayString) : displayString)}";
			
			Log.Write($"result = {displayString}");

			return result;
		}

		/// <summary>
		/// It converts this instance to packet
		/// </summary>
		public byte[] ToPacket()
		{
			return Encoding.UTF8.GetBytes($"{this}");
		}
	}
}
