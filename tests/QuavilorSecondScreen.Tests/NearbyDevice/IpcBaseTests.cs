/*
 * Checks that an IPC message built from a type and a text payload becomes a ValueSet holding app
 * id, type number and data, and that a message parsed back from that ValueSet gives the same three
 * values. A second test reads ValueSets with keys absent or of the wrong kind and expects the
 * defaults to stay.
 */
using Quavilor.SecondScreen.NearbyDevices.Ipc;
using Windows.Foundation.Collections;
using Xunit;

namespace Quavilor.SecondScreen.Tests.NearbyDevice
{
    public class IpcBaseTests
    {
        [Fact]
        public void MessageRoundTripsThroughValueSet()
        {
            // No app id is passed, so the ValueSet gets the default one, stored as 34.
            ValueSet valueSet = new IpcBase(IpcType.IPC_TYPE_DEVICE_STATE, "{\"DeviceId\":\"id\"}").ToValueSet();

            Assert.Equal(34, valueSet[IpcKey.APP_ID]);
            Assert.Equal(130, valueSet[IpcKey.IPC_TYPE]);
            Assert.Equal("{\"DeviceId\":\"id\"}", valueSet[IpcKey.IPC_DATA]);

            var received = new IpcBase(valueSet);
            Assert.Equal(IpcAppId.APPID_SECOND_SCREEN, received.AppId);
            Assert.Equal(IpcType.IPC_TYPE_DEVICE_STATE, received.Type);
            Assert.Equal("{\"DeviceId\":\"id\"}", received.Data);
        }

        [Fact]
        public void MissingKeysLeaveTheDefaults()
        {
            var empty = new IpcBase(new ValueSet());
            Assert.Equal(IpcAppId.APPID_SECOND_SCREEN, empty.AppId);
            Assert.Equal(IpcType.IPC_TYPE_UNKNOWN, empty.Type);
            Assert.Null(empty.Data);

            // Fields read before the missing key keep what they read.
            var noData = new IpcBase(new ValueSet { { "APP_ID", 1 }, { "IPC_TYPE", 140 } });
            // Numbers map back to enum members: 1 reads as APPID_MC and 140 as
            // IPC_TYPE_ALL_DEVICE_STATE.
            Assert.Equal(IpcAppId.APPID_MC, noData.AppId);
            Assert.Equal(IpcType.IPC_TYPE_ALL_DEVICE_STATE, noData.Type);
            Assert.Null(noData.Data);

            // A data value that is a number, not text, leaves Data null while the type, 170, is
            // still read.
            var dataNotText = new IpcBase(new ValueSet { { "APP_ID", 34 }, { "IPC_TYPE", 170 }, { "IPC_DATA", 5 } });
            Assert.Equal(IpcType.IPC_TYPE_GET_APP_VERSION, dataNotText.Type);
            Assert.Null(dataNotText.Data);
        }
    }
}
