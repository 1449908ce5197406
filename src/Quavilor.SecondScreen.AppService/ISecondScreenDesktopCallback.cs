/*
 * Declares notifications of connection, device, display and other state changes, passed as
 * strings, ints and bools. An implementing object can be registered with AddCallbackInstance so
 * that incoming requests naming these methods are invoked on it by reflection. Every member
 * returns void, so each one runs in the background after the reply has been sent.
 */
namespace Quavilor.SecondScreen.AppService
{
    public interface ISecondScreenDesktopCallback
    {
        void OnConnected(string id, string name, int deviceType, string displayMonitorInfos, bool isUsbConnected);

        void OnConnecting(string id, string name, int deviceType);

        void OnDisconnected();

        void OnTcpConnected();

        void OnTcpDisconnected();

        void OnProjectionFailed(string reason);

        void OnDeviceAdded(string id, string name, int deviceType);

        void OnDeviceRemoved(string id, string name, int deviceType);

        void OnDeviceUpdated(string id, string name, int deviceType);

        void OnDeviceEnumerationCompleted(int result);

        void OnDisplaySettingsChanged(string displayMonitorInfos);

        void OnUibcSettingsChanged(bool isUibcEnabled);

        void OnMultiControlStatusChanged(int status);

        void OnMccStatusUpdated(bool isMcc);

        void OnMobileHotspotStateChanged(bool isOn);

        void OnIpcResponseUpdated(int type, string response);

        void OnWallpaperSettingsChanged(int type, int rgb);

        void OnUsbDevicesChanged(string usbDevices);

        void OnLogsCollected();
	}
}
