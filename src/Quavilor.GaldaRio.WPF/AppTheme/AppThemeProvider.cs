/*
 * Decides the application's theme, applies it through an AppThemeLoader and notifies weak
 * listeners. InitializeAppTheme builds the three URI lists with the library's base ThemeResources
 * first. It then creates watchers for the Windows app theme and high-contrast mode and applies the
 * caller's setting. Each watcher change and each SetAppThemeSetting call runs UpdateAppTheme,
 * where high-contrast mode overrides the setting. The AppTheme setter then loads the result and
 * raises AppThemeUpdatedEventArgs.
 */
using Quavilor.GaldaRio.WPF.WeakEvent;
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Quavilor.GaldaRio.WPF.AppTheme
{
    public class AppThemeProvider : IWeakEventSource<AppThemeUpdatedEventArgs>
    {
        private AppThemeProvider()
        {
        }

        private static object _instanceLockObject = new object();
        private static AppThemeProvider _instance = null;

        /// <summary>
        /// Lazily created singleton. The second null check inside the lock stops two threads from
        /// both constructing an instance.
        /// </summary>
        public static AppThemeProvider Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock(_instanceLockObject)
                    {
                        if (_instance == null)
                        {
                            _instance = new AppThemeProvider();
                        }
                    }
                }
                return _instance;
            }
        }

        private WindowsAppThemeSetting _windowsAppThemeSetting;
        private HighContrastSetting _highContrastSetting;

        private AppThemeLoader _themeLoader;

        private List<string> _lightResourceUriStrings = new List<string>();
        private readonly string _lightResourceUriString = "pack://application:,,,/Quavilor.GaldaRio.WPF;Component/Themes/Light/ThemeResources.xaml";
        private List<string> _darkResourceUriStrings = new List<string>();
        private readonly string _darkResourceUriString = "pack://application:,,,/Quavilor.GaldaRio.WPF;Component/Themes/Dark/ThemeResources.xaml";
        private List<string> _highContrastResourceUriStrings = new List<string>();
        private readonly string _highContrastResourceUriString = "pack://application:,,,/Quavilor.GaldaRio.WPF;Component/Themes/HighContrast/ThemeResources.xaml";

        private WeakEventSource<AppThemeUpdatedEventArgs> _appThemeChangedEventSource = new WeakEventSource<AppThemeUpdatedEventArgs>();

        private AppThemeSettings _currentThemeSetting;

        /// <summary>
        /// Starts as Unknown, the enum default, so the first UpdateAppTheme always differs and
        /// triggers a load.
        /// </summary>
        private AppThemes _appTheme;
        public AppThemes AppTheme
        {
            get
            {
                return _appTheme;
            }
            // A repeated Light or Dark value is ignored. A repeated HighContrast still reloads the
            // dictionaries and raises the event again.
            private set
            {
                if (_appTheme != value)
                {
                    _appTheme = value;
                    LoadAppTheme(value);
                }
                else
                {
                    if (_appTheme == AppThemes.HighContrast)
                    {
                        LoadAppTheme(value);
                    }
                }
            }
        }

        /// <summary>
        /// Null listeners are ignored here and in RemoveListener.
        /// </summary>
        public void AddListener(IWeakEventListener<AppThemeUpdatedEventArgs> listener)
        {
            if (listener != null)
            {
                _appThemeChangedEventSource.AddListener(listener);
            }
        }

        public void RemoveListener(IWeakEventListener<AppThemeUpdatedEventArgs> listener)
        {
            if (listener != null)
            {
                _appThemeChangedEventSource.RemoveListener(listener);
            }
        }

        public void RaiseEvent(AppThemeUpdatedEventArgs args)
        {
            _appThemeChangedEventSource.RaiseEvent(args);
        }

        /// <summary>
        /// Until this runs, the loader is null, so LoadAppTheme only raises the event.
        /// UseSystemSetting also cannot be resolved, because the Windows theme watcher is null and
        /// the failure ends in SetAppThemeSetting's catch.
        /// </summary>
        public void InitializeAppTheme(AppThemeSettings themeSetting, List<string> lightResourceUriStrings, List<string> darkResourceUriStrings, List<string> highContrastResourceUriStrings)
        {
            InitializeThemeUriStrings(lightResourceUriStrings, darkResourceUriStrings, highContrastResourceUriStrings);

            _themeLoader = new AppThemeLoader(_lightResourceUriStrings, _darkResourceUriStrings, _highContrastResourceUriStrings);

            _windowsAppThemeSetting = new WindowsAppThemeSetting();
            _windowsAppThemeSetting.WindowsAppThemeChanged += _windowsAppThemeSetting_WindowsAppThemeChanged;

            _highContrastSetting = new HighContrastSetting();
            _highContrastSetting.HighContrastSettingChanged += _highContrastSetting_HighContrastSettingChanged;

            // The loader and both watchers must exist before this call, or the first theme is
            // announced without being loaded.
            SetAppThemeSetting(themeSetting);
        }

        /// <summary>
        /// Exceptions from resolving or loading the theme go to debug output, and
        /// _currentThemeSetting keeps the new value.
        /// </summary>
        public void SetAppThemeSetting(AppThemeSettings themeSetting)
        {
            try
            {
                _currentThemeSetting = themeSetting;
                UpdateAppTheme();
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex.StackTrace);
            }
        }

        /// <summary>
        /// Both watcher handlers ignore the value they receive and re-evaluate everything through
        /// UpdateAppTheme.
        /// </summary>
        private void _windowsAppThemeSetting_WindowsAppThemeChanged(object sender, WindowsAppThemes e)
        {
            UpdateAppTheme();
        }

        private void _highContrastSetting_HighContrastSettingChanged(object sender, bool e)
        {
            UpdateAppTheme();
        }

        /// <summary>
        /// Each list starts with the library's base theme dictionary. Caller dictionaries therefore
        /// merge after it and, by WPF's merged lookup order, override its keys. The arguments must
        /// not be null, because AddRange throws on null.
        /// </summary>
        private void InitializeThemeUriStrings(List<string> lightResourceUriStrings, List<string> darkResourceUriStrings, List<string> highContrastResourceUriStrings)
        {
            _lightResourceUriStrings = new List<string>() { _lightResourceUriString };
            _lightResourceUriStrings.AddRange(lightResourceUriStrings);
            _darkResourceUriStrings = new List<string>() { _darkResourceUriString };
            _darkResourceUriStrings.AddRange(darkResourceUriStrings);
            _highContrastResourceUriStrings = new List<string>() { _highContrastResourceUriString };
            _highContrastResourceUriStrings.AddRange(highContrastResourceUriStrings);
        }

        private void UpdateAppTheme()
        {
            // High-contrast mode wins over any setting. For example, with Dark chosen and high
            // contrast on, the result is HighContrast.
            if (HighContrastHelper.IsHighContrast())
            {
                AppTheme = AppThemes.HighContrast;
                return;
            }

            // Any setting other than UseSystemSetting or Dark, including undefined values,
            // resolves to Light.
            if (_currentThemeSetting == AppThemeSettings.UseSystemSetting)
            {
                WindowsAppThemes windowsTheme = _windowsAppThemeSetting.GetSetting();
                AppTheme = WindowsAppThemesToAppThemes(windowsTheme);
            }
            else if (_currentThemeSetting == AppThemeSettings.Dark)
            {
                AppTheme = AppThemes.Dark;
            }
            else
            {
                AppTheme = AppThemes.Light;
            }
        }

        private AppThemes WindowsAppThemesToAppThemes(WindowsAppThemes windowsAppTheme)
        {
            switch (windowsAppTheme)
            {
                case WindowsAppThemes.Light:
                    return AppThemes.Light;
                case WindowsAppThemes.Dark:
                    return AppThemes.Dark;
            }

            // Reached only for values outside the two defined members.
            throw new Exception($"Not supported WindowsAppThemes value ({windowsAppTheme})");
        }

        /// <summary>
        /// The event is raised after loading, and also when no loader exists yet.
        /// </summary>
        private void LoadAppTheme(AppThemes appTheme)
        {
            _themeLoader?.Load(appTheme);
            RaiseEvent(new AppThemeUpdatedEventArgs(this, appTheme));
        }
    }

    /// <summary>
    /// Carries the theme that was just applied to every listener.
    /// </summary>
    public class AppThemeUpdatedEventArgs : WeakEventArgs
    {
        public AppThemeUpdatedEventArgs(object sender, AppThemes appTheme) : base(sender)
        {
            AppTheme = appTheme;
        }

        public AppThemes AppTheme { get; }
    }
}
