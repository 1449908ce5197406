/*
 * Base for classes that handle one window's Win32 messages. Initialize records the window and its
 * handle once, then hooks the subclass's WindowProcHandler into that window's message stream.
 */
using System;
using Quavilor.GaldaRio.WPF.Controls;
using System.Windows.Interop;

namespace Quavilor.GaldaRio.WPF.Util.Win32
{
    internal abstract class WindowProcHandlerBase
    {
        protected IntPtr _hwnd = IntPtr.Zero;
        /// <summary>
        /// Set before the hook is attempted, so a failed first attempt is never retried on later
        /// calls.
        /// </summary>
        bool _isLoaded = false;

        public Window TargetWindow;

        public void Initialize(Window targetWindow)
        {
            if (_isLoaded) { return; }

            try
            {
                _isLoaded = true;

                // The handle is zero until the window's source is created, so Initialize should be
                // called after that point.
                _hwnd = new WindowInteropHelper(targetWindow).Handle;
                TargetWindow = targetWindow;
                WinProcHook.Initialize(targetWindow, WindowProcHandler);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Follows the HwndSourceHook shape: setting handled to true stops other hooks and default
        /// processing from seeing the message.
        /// </summary>
        protected abstract IntPtr WindowProcHandler(
                                       IntPtr hwnd,
                                       Int32 msg,
                                       IntPtr wParam,
                                       IntPtr lParam,
                                       ref Boolean handled);
    }
}
