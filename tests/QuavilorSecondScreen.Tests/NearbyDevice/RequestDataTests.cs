/*
 * Checks how each request type parses its payload text: JSON objects fill the named fields, bare
 * strings fall back to a single value for most types, and types without a payload accept any text.
 */
using Quavilor.SecondScreen.NearbyDevices.Ipc;
using Xunit;

namespace Quavilor.SecondScreen.Tests.NearbyDevice
{
    public class RequestDataTests
    {
        [Fact]
        public void JsonPayloadsAreParsed()
        {
            var connect = new ConnectRequestData("{\"DeviceId\":\"AA:BB\",\"DisplayType\":1}");
            Assert.Equal("AA:BB", connect.DeviceId);
            // DisplayType stays an int; 1 equals the Extend member.
            Assert.Equal((int)DisplayType.Extend, connect.DisplayType);

            var connectDisconnect = new ConnectDisconnectRequestData("{\"DeviceId\":\"CC:DD\",\"DisplayType\":1}");
            Assert.Equal("CC:DD", connectDisconnect.DeviceId);
            Assert.Equal(1, connectDisconnect.DisplayType);

            Assert.Equal("EE:FF", new DeviceStateRequestData("{\"DeviceId\":\"EE:FF\"}").DeviceId);
            Assert.Equal("11:22", new DisconnectRequestData("{\"DeviceId\":\"11:22\"}").DeviceId);

            var settings = new SettingsRequestData("{\"DeviceId\":\"33:44\",\"IsOn\":1}");
            Assert.Equal("33:44", settings.DeviceId);
            Assert.Equal(1, settings.IsOn);
            // IsOn 1 gives the ON action as well as keeping the number.
            Assert.Equal(SettingsAction.ON, settings.Action);
        }

        [Fact]
        public void BarePayloadsFallBackToTheValue()
        {
            // A bare string is taken as the device id, and DisplayType stays 0.
            var connect = new ConnectRequestData("AA:BB");
            Assert.Equal("AA:BB", connect.DeviceId);
            Assert.Equal(0, connect.DisplayType);
            Assert.Equal("EE:FF", new DeviceStateRequestData("EE:FF").DeviceId);
            Assert.Equal("11:22", new DisconnectRequestData("11:22").DeviceId);

            // A bare payload of "1" means Start; any other text, even "start", means Stop.
            Assert.Equal(RegisterListenerAction.Start, new RegisterListenerRequestData("1").Action);
            Assert.Equal(RegisterListenerAction.Stop, new RegisterListenerRequestData("start").Action);

            // Settings follow the same rule as the listener: "1" is ON, other text such as "on" is
            // OFF, and no device id is kept.
            var settings = new SettingsRequestData("1");
            Assert.Equal(SettingsAction.ON, settings.Action);
            Assert.Null(settings.DeviceId);
            Assert.Equal(SettingsAction.OFF, new SettingsRequestData("on").Action);

            // The connect-disconnect request has no bare form: it keeps nothing.
            var connectDisconnect = new ConnectDisconnectRequestData("CC:DD");
            Assert.Null(connectDisconnect.DeviceId);
            Assert.Equal(0, connectDisconnect.DisplayType);
        }

        [Fact]
        public void PayloadlessRequestsTakeAnyText()
        {
            // Null and malformed JSON are accepted; the test only needs construction not to throw.
            Assert.NotNull(new AllDeviceStateRequestData("anything"));
            Assert.NotNull(new CheckSettingsRequestData(null));
            Assert.NotNull(new GetAppVersionRequestData("{"));
        }
    }
}
