using System;
using Microsoft.Win32;
using Quavilor.GaldaRio.WPF.EventHandlers;

namespace Quavilor.GaldaRio.WPF.Watchers
{
    /// <summary>
    /// Raises ScreenOrientationChanged when a display-settings change turns the primary screen
    /// between landscape and portrait.
    /// </summary>
    internal class PrimaryScreenOrientationChangedWatcher
    {
        public event PrimaryScreenOrientationChangedEventHandler ScreenOrientationChanged;

        public PrimaryScreenOrientationChangedWatcher()
        {
            IsLandScape = IsPrimaryScreenLandscape();
            SystemEvents.DisplaySettingsChanged += SystemEvents_DisplaySettingsChanged;
        }

        /// <summary>
        /// True while the primary screen is at least as wide as it is high.
        /// </summary>
        public bool IsLandScape { get; private set; }

        private static bool IsPrimaryScreenLandscape()
        {
            // Read from the system on each call, so it holds the size after the change.
            var size = System.Windows.Forms.SystemInformation.PrimaryMonitorSize;
            return size.Width >= size.Height;
        }

        private void SystemEvents_DisplaySettingsChanged(object sender, EventArgs e)
        {
            bool isLandscape = IsPrimaryScreenLandscape();
            if (isLandscape == IsLandScape)
            {
                return;
            }

            IsLandScape = isLandscape;
            ScreenOrientationChanged?.Invoke(this, new PrimaryScreenOrientationChangedEventArgs(isLandscape));
        }
    }
}
