using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.UI.ViewManagement;

namespace Quavilor.GaldaRio.WPF.Util;

/// <summary>
/// Gets the UIViewSettings for a single Win32 window through the activation factory's interop
/// interface, yielding null instead of throwing.
/// </summary>
internal class UIViewSettingsHelper
{
    private static readonly Guid iid = new Guid(0xC63657F6, 0x8850, 0x470D, 0x88, 0xf8, 0x45, 0x5e, 0x16, 0xea, 0x2c, 0x26);

    [ComImport]
    [Guid("3694DBF9-8F68-44BE-8FF5-195C98EDE8A6")]
    [InterfaceType(ComInterfaceType.InterfaceIsIInspectable)]
    private interface IUIViewSettingsInterop
    {
        UIViewSettings GetForWindow([In] IntPtr appWindow, [In] ref Guid riid);
    }

    private static IUIViewSettingsInterop UIViewSettingsInterop => WindowsRuntimeMarshal.GetActivationFactory(typeof(UIViewSettings)) as IUIViewSettingsInterop;

    public static UIViewSettings GetUIViewSettings(IntPtr windowHandle)
    {
        var uiViewSettings = default(UIViewSettings);

        // A zero handle names no window, so null is returned without touching the runtime.
        if (windowHandle == IntPtr.Zero)
        {
            return uiViewSettings;
        }

        // Any failure, including a factory that lacks the interop interface, ends in null.
        try
        {
            var uiViewSettingsInterop = UIViewSettingsInterop;
            // GetForWindow takes the interface id by reference, so the static field is copied into
            // a local first.
            var riid = iid;
            uiViewSettings = uiViewSettingsInterop.GetForWindow(windowHandle, ref riid);
        }
        catch (Exception)
        {
        }

        return uiViewSettings;
    }
}
