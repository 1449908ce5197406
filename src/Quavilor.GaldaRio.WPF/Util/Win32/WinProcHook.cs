/*
 * Attaches a message hook to the HwndSource of the window that contains a given element, so the
 * supplied handler receives the Win32 messages that window's source processes.
 */
using System;
using System.Windows;
using System.Windows.Interop;

namespace Quavilor.GaldaRio.WPF.Util.Win32
{
    class WinProcHook
    {
        /// <summary>
        /// Win32 메시지 수신 이벤트 핸들러를 추가하는 함수
        /// </summary>
        /// <param name="dependencyObject"></param>
        /// <param name="winProcHandler"></param>
        public static void Initialize(DependencyObject dependencyObject, HwndSourceHook winProcHandler)
        {
            try
            {
                // When the element is not in a window yet, or the window has no handle, this call
                // or the next ones throw into the empty catch, so nothing is hooked and no error
                // surfaces.
                var hwnd = new WindowInteropHelper(Window.GetWindow(dependencyObject)).Handle;
                HwndSource source = HwndSource.FromHwnd(hwnd);
                // The hook is added through a new delegate wrapping winProcHandler.
                source.AddHook(winProcHandler.Invoke);
            }
            catch (Exception)
            { }
        }
    }
}
