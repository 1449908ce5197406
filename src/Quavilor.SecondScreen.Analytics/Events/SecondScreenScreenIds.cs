namespace Quavilor.SecondScreen.Analytics.Events
{
    /// <summary>
    /// Screen names sent with each event. The numbering has no 007, so keep the existing strings
    /// unchanged when adding a screen.
    /// </summary>
    public class SecondScreenScreenIds
    {
        /// <summary>
        ///  LaunchScreen
        /// </summary>
        public const string LaunchScreen = "SecondScreen_001";

        /// <summary>
        ///  ConnectingScreen
        /// </summary>
        public const string ConnectingScreen = "SecondScreen_002";

        /// <summary>
        ///  ConnectedScreen
        /// </summary>
        public const string ConnectedScreen = "SecondScreen_003";

        /// <summary>
        ///  RefreshScreen
        /// </summary>
        public const string RefreshScreen = "SecondScreen_004";

        /// <summary>
        ///  OnboardingScreen
        /// </summary>
        public const string OnboardingScreen = "SecondScreen_005";

        /// <summary>
        ///  SettingsScreen
        /// </summary>
        public const string SettingsScreen = "SecondScreen_006";

        /// <summary>
        ///  DialogScreen
        /// </summary>
        public const string DialogScreen = "SecondScreen_008";
    }
}
