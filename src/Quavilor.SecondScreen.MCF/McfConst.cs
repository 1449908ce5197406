namespace Quavilor.SecondScreen.MCF
{
    /// <summary>
    /// Defines constants to use in Second Screen.
    /// </summary>
    public class McfConst
    {
        /// <summary>
        /// Defines Second Screen MCF App ID
        /// </summary>
        public const int SecondScreenMcfAppId = 34;
        /// <summary>
        /// The type of request to check Second Screen installed.
        /// </summary>
        public const int CheckPackageRequestType = 1;
        /// <summary>
        /// The type of response to answer check Second Screen installed.
        /// </summary>
        public const int CheckPackageResponseType = 101;
        /// <summary>
        /// The type of request to launch Second Screen.
        /// </summary>
        public const int StartIntentRequestType = 2;
        /// <summary>
        /// The minimum version support for MCF GaldaRio 5.0 Second Screen
        /// </summary>
        public const long GaldaRio5SecondScreenMinimumVersion = 821900000;
        /// <summary>
        /// The application name of Second Screen application
        /// </summary>
        public const string SecondScreenAppName = "Second Screen";
        /// <summary>
        /// Package name of Second Screen to check Second Screen application installed in Android.
        /// </summary>
        public const string SecondScreenAndroidPackageName = "com.quavilor.android.smartmirroring";
        /// <summary>
        /// New Package name of Second Screen to check Second Screen application installed in Android.
        /// </summary>
        public const string NewSecondScreenAndroidPackageName = "com.quavilor.android.secondscreen";
        /// <summary>
        /// Package name of Second Screen to check Second Screen application installed in Windows.
        /// </summary>
        public const string SecondScreenWindowsPackageName = "QUAVILORELECTRONICSCoLtd.SecondScreen_wyx1vj98g3asy";
        /// <summary>
        /// The action name to launch Second Screen in Android.
        /// </summary>
        public const string SecondScreenActionName = "com.quavilor.android.smartmirroring.mcf.message";
        /// <summary>
        /// The action name to launch Second Screen in Android for GaldaRio 5.0
        /// </summary>
        public const string NewSecondScreenActionName = "com.quavilor.android.secondscreen.mcf.message";
        /// <summary>
        /// Defines text of start message.
        /// </summary>
        public const string IntentStartMessage = "start";
        /// <summary>
        /// Defines text of stop message.
        /// </summary>
        public const string IntentStopMessage = "stop";
        /// <summary>
        /// The package name of Local Pc to check Local Pc application installed in Android.
        /// </summary>
        public const string LocalPcAndroidPackageName = "com.quavilor.android.mirroringplayer";
        /// <summary>
        /// The action name to launch Local Pc in Android.
        /// </summary>
        public const string LocalPcActionName = "com.quavilor.android.mirroringplayer.mcf.message";
    }
}
