using System;
using Quavilor.GaldaRio.WPF.EventHandlers;
using Quavilor.GaldaRio.WPF.Util;
using Quavilor.GaldaRio.WPF.Util.Win32;

namespace Quavilor.GaldaRio.WPF.Watchers
{
    /// <summary>
    /// Raises TabletModeChanged when a WM_SETTINGCHANGE of the watched window finds the tablet mode
    /// changed.
    /// </summary>
    internal class TabletModeWatcher : WindowProcHandlerBase
    {
        public event TabletModeChangedEventHandler TabletModeChanged;

        /// <summary>
        /// The mode as last read; TabletModeUtil reads the user's setting, not the window.
        /// </summary>
        private bool _isTabletMode = TabletModeUtil.IsTabletMode(null);

        protected override IntPtr WindowProcHandler(IntPtr hwnd, Int32 msg, IntPtr wParam, IntPtr lParam, ref Boolean handled)
        {
            if (msg == Win32Messages.WM_SETTINGCHANGE)
            {
                bool isTabletMode = TabletModeUtil.IsTabletMode(TargetWindow);
                if (isTabletMode != _isTabletMode)
                {
                    _isTabletMode = isTabletMode;
                    TabletModeChanged?.Invoke(this, new TabletModeChangedEventArgs(isTabletMode));
                }
            }

            return IntPtr.Zero;
        }
    }
}
