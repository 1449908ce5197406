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
            ValueSet valueSet = new IpcBase(IpcType.IPC_TYPE_DEVICE_STATE, "{\"DeviceId\":\"id\"}").ToValueSet();

            Assert.Equal((int)IpcAppId.APPID_SECOND_SCREEN, valueSet[IpcKey.APP_ID]);
            Assert.Equal(130, valueSet[IpcKey.IPC_TYPE]);
            Assert.Equal("{\"DeviceId\":\"id\"}", valueSet[IpcKey.IPC_DATA]);

            var received = new IpcBase(valueSet);
            Assert.Equal(IpcAppId.APPID_SECOND_SCREEN, received.AppId);
            Assert.Equal(IpcType.IPC_TYPE_DEVICE_STATE, received.Type);
            Assert.Equal("{\"DeviceId\":\"id\"}", received.Data);
        }
    }
}
