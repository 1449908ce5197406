/*
 * Reads whether Windows apps use the light or dark theme from the current user's AppsUseLightTheme
 * registry value. It watches that value through a WMI registry event. The watcher starts in the
 * constructor and is stopped by the finalizer. Each event re-reads the registry and raises
 * WindowsAppThemeChanged.
 */
using Microsoft.Win32;
using System;
using System.Diagnostics;
using System.Globalization;
using System.Management;
using System.Security.Principal;

namespace Quavilor.GaldaRio.WPF.AppTheme
{
    public class WindowsAppThemeSetting
    {
        private const string _themePersonalizeRegistryKeyPath = @"Software\Microsoft\Windows\CurrentVersion\Themes\Personalize";
        private const string _appsUseLightThemeRegistryValueName = "AppsUseLightTheme";

        private ManagementEventWatcher _watcher = null;

        ~WindowsAppThemeSetting()
        {
            StopWatcher();
        }

        public WindowsAppThemeSetting()
        {
            StartWatcher();
        }

        public event EventHandler<WindowsAppThemes> WindowsAppThemeChanged;

        public WindowsAppThemes GetSetting()
        {
            // Refer to https://techcommunity.microsoft.com/t5/windows-dev-appconsult/windows-10-system-theme-dark-or-light/m-p/1058868

            WindowsAppThemes appTheme = WindowsAppThemes.Light;

            try
            {
                using (RegistryKey personalizeKey = Registry.CurrentUser.OpenSubKey(_themePersonalizeRegistryKeyPath))
                {
                    Object appsUseLightThemeValue = personalizeKey?.GetValue(_appsUseLightThemeRegistryValueName);
                    // A missing key or value yields Light.
                    if (appsUseLightThemeValue == null)
                    {
                        Debug.Assert(false, "Cannot get the value of AppsUseLightTheme.");
                        return WindowsAppThemes.Light;
                    }

                    // Any positive integer means Light, and zero or below means Dark. A value that
                    // is not an integer keeps the Light default.
                    if (int.TryParse(appsUseLightThemeValue.ToString(), out int appsUseLightTheme))
                    {
                        appTheme = ((appsUseLightTheme > 0) ? WindowsAppThemes.Light : WindowsAppThemes.Dark);
                    }
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex.StackTrace);
            }

            return appTheme;
        }

        private void StartWatcher()
        {
            try
            {
                // Stopping first disposes any earlier watcher, so at most one is held.
                StopWatcher();

                WindowsIdentity identity = WindowsIdentity.GetCurrent();
                // The WMI registry event is queried on HKEY_USERS under the user's SID, which
                // addresses the same key as HKEY_CURRENT_USER. Backslashes in the key path are
                // doubled for the WQL string literal.
                string query = string.Format(CultureInfo.InvariantCulture,
                    @"SELECT * FROM RegistryValueChangeEvent " +
                    @"WHERE Hive = 'HKEY_USERS' " +
                    @"AND KeyPath = '{0}\\{1}' " +
                    @"AND ValueName = '{2}'",
                    identity.User.Value,
                    _themePersonalizeRegistryKeyPath.Replace(@"\", @"\\"),
                    _appsUseLightThemeRegistryValueName);

                _watcher = new ManagementEventWatcher(query);
                // The handler raises a freshly read setting, not data from the event.
                _watcher.EventArrived += (sender, e) =>
                {
                    WindowsAppThemeChanged?.Invoke(this, GetSetting());
                };
                _watcher.Start();
            }
            catch (Exception ex)
            {
                // If WMI fails, no change events arrive, but GetSetting still works.
                Debug.WriteLine(ex.StackTrace);
            }
        }

        private void StopWatcher()
        {
            _watcher?.Stop();
            _watcher?.Dispose();
            _watcher = null;
        }
    }
}
