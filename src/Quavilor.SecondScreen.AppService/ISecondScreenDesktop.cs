/*
 * Declares the desktop-side operations, all taking and returning only strings, ints and bools. An
 * object implementing it can be registered with AppCommunication.AddCallbackInstance, and
 * MessageContainer then finds these methods by name, including explicit implementations, when a
 * request arrives.
 */
namespace Quavilor.SecondScreen.AppService
{
    public interface ISecondScreenDesktop
    {
        void Disconnect();

        void ShowProjectPanel();

        void StartDeviceWatcher();

        void StopDeviceWatcher();

        void StartSecondScreen(string id, string name, int deviceType, bool isExclusiveRun);
        
        void UpdateCurrentStatus();

        void StartMcfDiscovery();

        void StopMcfDiscovery();

        void UpdateUibcSettings();

        void UpdateLocalBluetoothLmpVersion();

        void ChangeDisplayMode(int displayMode);

        void ChangeScale(int scale);

        void ChangeResolution(int width, int height);

        void RegisterUibcWatcher(int intervalSecond);

        void DeregisterUibcWatcher();
        
        void LaunchSecondScreen();

        void TurnOffMobileHotspot();

        /// <summary>
        /// A bool result travels back under the "return" key, while void members reply before they
        /// finish running.
        /// </summary>
        bool IsUsbDriverInstalled();

        void InstallUsbDriver();

        void ChangePosition(int monitorNumber, int x, int y);

		void ConfirmPosition();

		bool IsDesktopAppInstalled(string displayName);

		// IPC Service
		void LaunchUri(string uriString);

		void RequestIpc(int type, string data);

		void CollectLogs();

		void StartLogging();

		bool IsLogging();

		void StartMcfAdvertisement();
	}
}
