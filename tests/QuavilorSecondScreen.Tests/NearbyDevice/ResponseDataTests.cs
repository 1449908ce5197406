/*
 * Checks the exact JSON text each response type writes. Every response starts with Reason and then
 * StatusCode as numbers, followed by its own payload if it has one: a device list, one device
 * state, an on flag or the app version.
 */
using System.Collections.Generic;
using System.Reflection;
using Quavilor.SecondScreen.NearbyDevices;
using Quavilor.SecondScreen.NearbyDevices.Ipc;
using Xunit;

namespace Quavilor.SecondScreen.Tests.NearbyDevice
{
    public class ResponseDataTests
    {
        [Fact]
        public void DeviceResponsesCarryTheirDevicesWithoutNames()
        {
            // The first device has a name and the second does not; the name is left out of the
            // JSON either way.
            var devices = new List<DeviceInfo>
            {
                new DeviceInfo("AA:BB", DeviceType.Tablet, ConnectionState.Connected, "My Tab"),
                new DeviceInfo("CC:DD", DeviceType.Phone, ConnectionState.Disconnected)
            };
            string all = new AllDeviceStateResponseData(devices, StatusCode.RESULT_CODE_SUCCESS, Reason.REASON_NONE).ToJson();
            // Enums are written as numbers: Tablet 1, Phone 0, Connected 2, Disconnected 0,
            // success 1.
            Assert.Equal("{\"Reason\":0,\"StatusCode\":1,\"DeviceList\":[{\"DeviceId\":\"AA:BB\",\"DeviceType\":1,\"State\":2},{\"DeviceId\":\"CC:DD\",\"DeviceType\":0,\"State\":0}]}", all);

            // A failure code and reason still carry the device, under DeviceState rather than in a
            // list.
            string one = new DeviceStateResponseData(devices[0], StatusCode.RESULT_CODE_FAILURE, Reason.REASON_DEVICE_NOT_FOUND).ToJson();
            Assert.Equal("{\"Reason\":8,\"StatusCode\":2,\"DeviceState\":{\"DeviceId\":\"AA:BB\",\"DeviceType\":1,\"State\":2}}", one);
        }

        [Fact]
        public void SettingsAndStatusResponses()
        {
            // IsOn starts true, and the setter changes what ToJson writes.
            var checkSettings = new CheckSettingsResponseData(StatusCode.RESULT_CODE_SUCCESS, Reason.REASON_NONE);
            Assert.Equal("{\"Reason\":0,\"StatusCode\":1,\"IsOn\":true}", checkSettings.ToJson());
            checkSettings.IsOn = false;
            Assert.Equal("{\"Reason\":0,\"StatusCode\":1,\"IsOn\":false}", checkSettings.ToJson());

            // Responses without a payload write only Reason and StatusCode.
            Assert.Equal("{\"Reason\":3,\"StatusCode\":2}", new ConnectResponseData(StatusCode.RESULT_CODE_FAILURE, Reason.REASON_UNKNOWN_ERROR).ToJson());
            Assert.Equal("{\"Reason\":1,\"StatusCode\":2}", new SettingsResponseData(StatusCode.RESULT_CODE_FAILURE, Reason.REASON_SETTING_OFF).ToJson());
            Assert.Equal("{\"Reason\":9,\"StatusCode\":2}", new DisconnectResponseData(StatusCode.RESULT_CODE_FAILURE, Reason.REASON_ALREADY_CONNECTED).ToJson());
            Assert.Equal("{\"Reason\":0,\"StatusCode\":1}", new RegisterListenerResponseData(StatusCode.RESULT_CODE_SUCCESS, Reason.REASON_NONE).ToJson());
            Assert.Equal("{\"Reason\":5,\"StatusCode\":2}", new ConnectDisconnectResponseData(StatusCode.RESULT_CODE_FAILURE, Reason.REASON_TIMEOUT).ToJson());
        }

        [Fact]
        public void AppVersionGoesUnderVersion()
        {
            // The package version is the entry assembly's; without one the fallback stands.
            string expected = Assembly.GetEntryAssembly()?.GetName().Version.ToString() ?? "1.0.0.0";

            string json = new GetAppVersionResponseData(StatusCode.RESULT_CODE_SUCCESS, Reason.REASON_NONE).ToJson();

            // Unlike the other fields, the version key is lowercase.
            Assert.Equal("{\"Reason\":0,\"StatusCode\":1,\"version\":\"" + expected + "\"}", json);
        }
    }
}
