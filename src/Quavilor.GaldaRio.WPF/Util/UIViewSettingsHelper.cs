/*
 * Fetches the UIViewSettings for a window handle through interop, returning the default value for
 * a zero handle or when the lookup throws.
 */
using System;
using Windows.UI.ViewManagement;

namespace Quavilor.GaldaRio.WPF.Util;

internal class UIViewSettingsHelper
{
    public static UIViewSettings GetUIViewSettings(IntPtr windowHandle)
    {
        var uiViewSettings = default(UIViewSettings);

        // A zero handle names no window, so the interop call is skipped.
        if (windowHandle == IntPtr.Zero)
        {
            return uiViewSettings;
        }

        // Any failure ends in null.
        try
        {
            uiViewSettings = UIViewSettingsInterop.GetForWindow(windowHandle);
        }
        catch (Exception)
        {
        }

        return uiViewSettings;
    }
}
