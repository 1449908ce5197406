/*
 * Enums for the applied theme, the Windows app theme and the user setting. Unknown is the default
 * AppThemes value.
 */
namespace Quavilor.GaldaRio.WPF.AppTheme
{
    public enum AppThemes
    {
        Unknown,
        Light,
        Dark,
        HighContrast
    }

    public enum WindowsAppThemes
    {
        Light,
        Dark
    }

    public enum AppThemeSettings
    {
        Light,
        Dark,
        UseSystemSetting
    }
}
