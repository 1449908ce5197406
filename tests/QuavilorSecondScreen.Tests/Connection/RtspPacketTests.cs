/*
 * Checks RtspPacket in both directions: Send builds a packet from a method and a body and decodes
 * its bytes as UTF-8, and Receive parses UTF-8 text. The wire form is a request line of method and
 * version, then a Content-Length line counting the body's bytes, then one Name:value body line,
 * each ending in CRLF. Parsing also takes bare LF and a final line with no line ending, and it
 * falls back to defaults on unknown methods or values.
 */
using Quavilor.SecondScreen.Connection.Protocol;
using System.Text;
using Xunit;

namespace Quavilor.SecondScreen.Tests.Connection
{
    public class RtspPacketTests
    {
        private static string Send(MethodType method, IRtspBody body)
        {
            return Encoding.UTF8.GetString(new RtspPacket(method, body).ToPacket());
        }

        private static RtspPacket Receive(string text)
        {
            return new RtspPacket(Encoding.UTF8.GetBytes(text));
        }

        [Fact]
        public void SendGivesHeaderContentLengthAndBodyLines()
        {
            // "Café" is 5 UTF-8 bytes, so the body is 17 bytes but 16 characters.
            Assert.Equal("INFO SECOND-SCREEN/1.5\r\nContent-Length:17\r\nDevice-Name:Café\r\n",
                Send(MethodType.INFO, new DeviceNameBody("Café")));

            // A packet without a body has no Content-Length line either.
            Assert.Equal("TEARDOWN SECOND-SCREEN/1.5\r\n",
                Encoding.UTF8.GetString(new RtspPacket(MethodType.TEARDOWN).ToPacket()));
        }

        [Fact]
        public void SendWritesEachBodyInItsWireForm()
        {
            // Each body type writes its own header name followed by its value.
            Assert.EndsWith("\r\nCursor:arrow\r\n", Send(MethodType.SET, new CursorBody("arrow")));
            Assert.EndsWith("\r\nVersion:2.0.1\r\n", Send(MethodType.INFO, new VersionBody("2.0.1")));
            Assert.EndsWith("\r\nMCC:true\r\n", Send(MethodType.INFO, new MccBody(true)));
            Assert.EndsWith("\r\nRotation:90\r\n", Send(MethodType.INFO, new RotationBody(RotationDegree.Degree90)));
            Assert.EndsWith("\r\nScreen-Saver:disable\r\n", Send(MethodType.SET, new ScreenSaverBody(ScreenSaverState.disable)));
            Assert.EndsWith("\r\nAuto-Rotation:enable\r\n", Send(MethodType.SET, new AutoRotationBody(AutoRotationState.enable)));
            Assert.EndsWith("\r\nWiFi-Connection:disconnect\r\n", Send(MethodType.SET, new WiFiConnectionBody(WiFiConnectionState.disconnect)));
            Assert.EndsWith("\r\nHardware-Cursor:disable\r\n", Send(MethodType.SET, new HardwareCursorBody(HardwareCursorState.disable)));
        }

        [Fact]
        public void ReceiveReadsHeaderLengthAndEachBody()
        {
            // Content-Length counts "Screen-Saver:disable": 12 + 1 + 7 = 20 bytes.
            RtspPacket packet = Receive("SET SECOND-SCREEN/1.4\r\nContent-Length:20\r\nScreen-Saver:disable\r\n");
            Assert.Equal(MethodType.SET, packet.Method);
            Assert.Equal("SECOND-SCREEN/1.4", packet.Version);
            Assert.Equal(20, packet.ContentLength);
            Assert.Equal(ScreenSaverState.disable, Assert.IsType<ScreenSaverBody>(packet.Body).State);

            // LF-only line endings parse as well; "Rotation:180" is the 12 bytes stated.
            packet = Receive("INFO SECOND-SCREEN/1.5\nContent-Length:12\nRotation:180\n");
            Assert.Equal(MethodType.INFO, packet.Method);
            Assert.Equal(12, packet.ContentLength);
            Assert.Equal(RotationDegree.Degree180, Assert.IsType<RotationBody>(packet.Body).Degree);

            // A last line with no line ending still gives its body.
            Assert.True(Assert.IsType<MccBody>(Receive("INFO SECOND-SCREEN/1.5\nContent-Length:8\nMCC:true").Body).IsMcc);
            Assert.Equal(PlaybackStatus.pause,
                Assert.IsType<PlaybackStatusBody>(Receive("SET SECOND-SCREEN/1.5\nContent-Length:21\nPlayback-Status:pause").Body).Status);
        }

        [Fact]
        public void ReceiveFallsBackOnUnknownMethodAndValues()
        {
            // PAUSE is not a known method, so the parsed method becomes SETUP, and 45 is not a
            // known angle, so the rotation becomes Degree0.
            RtspPacket packet = Receive("PAUSE SECOND-SCREEN/1.5\r\nContent-Length:15\r\nRotation:45\r\n");
            Assert.Equal(MethodType.SETUP, packet.Method);
            Assert.Equal(RotationDegree.Degree0, Assert.IsType<RotationBody>(packet.Body).Degree);

            // Values are matched case-sensitively: "off" falls back to enable, "True" is not read
            // as true, and "Pause" falls back to play.
            Assert.Equal(ScreenSaverState.enable,
                Assert.IsType<ScreenSaverBody>(Receive("SET SECOND-SCREEN/1.5\r\nContent-Length:16\r\nScreen-Saver:off").Body).State);
            Assert.False(Assert.IsType<MccBody>(Receive("INFO SECOND-SCREEN/1.5\r\nContent-Length:8\r\nMCC:True").Body).IsMcc);
            Assert.Equal(PlaybackStatus.play,
                Assert.IsType<PlaybackStatusBody>(Receive("SET SECOND-SCREEN/1.5\r\nContent-Length:21\r\nPlayback-Status:Pause").Body).Status);
        }

        [Fact]
        public void ReceiveLeavesBodyNullForALineWithoutColon()
        {
            // A body line without a colon leaves Body null, while the method is still parsed.
            RtspPacket packet = Receive("GET SECOND-SCREEN/1.5\r\nContent-Length:8\r\nRotation\r\n");

            Assert.Equal(MethodType.GET, packet.Method);
            Assert.Null(packet.Body);
        }
    }
}
