using System;
using System.Windows;
using Quavilor.GaldaRio.WPF.Controls;
using Quavilor.GaldaRio.WPF.EventHandlers;
using Quavilor.GaldaRio.WPF.Util;
using Quavilor.GaldaRio.WPF.Util.Win32;

namespace Quavilor.GaldaRio.WPF.Watchers
{
    /// <summary>
    /// Makes the title bar's maximise button answer the window's hit test as the system maximise
    /// button, so Windows 11 shows its snap layouts over it, and reports the pointer from the
    /// non-client messages that then arrive instead of mouse input.
    /// </summary>
    internal class PointerInMaxButtonWatcher : WindowProcHandlerBase
    {
        public event PointerInMaxButtonChangedEventHandler PointerInMaxButtonChanged;

        private bool _isTabletMode;
        private bool _isPointerInMaxButton;

        /// <summary>
        /// The maximise button's bounds in window coordinates; empty until measured.
        /// </summary>
        private Rect _maxButtonArea = Rect.Empty;

        /// <summary>
        /// In tablet mode the button is not offered to the system.
        /// </summary>
        public void SetTabletMode(bool isTabletMode)
        {
            _isTabletMode = isTabletMode;
        }

        /// <summary>
        /// A resized title bar moves its buttons, so the area is measured again; a title bar of no
        /// width has none.
        /// </summary>
        public void SetTitleBarButtonArea(double titleBarWidth)
        {
            _maxButtonArea = titleBarWidth > 0 ? GetMaxButtonArea() : Rect.Empty;
        }

        private Rect GetMaxButtonArea()
        {
            try
            {
                var maxButton = TargetWindow?.GetChildByType<AppTitleBar>()?.MaxRestoreButton;
                if (maxButton == null || !maxButton.IsVisible)
                {
                    return Rect.Empty;
                }

                return maxButton.TransformToAncestor(TargetWindow).TransformBounds(new Rect(maxButton.RenderSize));
            }
            catch (Exception)
            {
                return Rect.Empty;
            }
        }

        private bool IsInMaxButton(IntPtr lParam)
        {
            if (_maxButtonArea.IsEmpty)
            {
                _maxButtonArea = GetMaxButtonArea();
            }

            // The low and high words hold the signed screen X and Y in pixels.
            long value = lParam.ToInt64();
            var screenPoint = new Point((short)(value & 0xFFFF), (short)((value >> 16) & 0xFFFF));
            return _maxButtonArea.Contains(TargetWindow.PointFromScreen(screenPoint));
        }

        private void Raise(PointerInMaxButtonTypes pointerInMaxButtonType)
        {
            PointerInMaxButtonChanged?.Invoke(this, new PointerInMaxButtonChangedEventArgs(pointerInMaxButtonType));
        }

        protected override IntPtr WindowProcHandler(IntPtr hwnd, Int32 msg, IntPtr wParam, IntPtr lParam, ref Boolean handled)
        {
            try
            {
                if (_isTabletMode || TargetWindow == null)
                {
                    return IntPtr.Zero;
                }

                bool isMaxButtonHit = wParam.ToInt64() == (long)Win32Messages.HitTest.HTMAXBUTTON;

                if (msg == Win32Messages.WM_NCHITTEST)
                {
                    if (IsInMaxButton(lParam))
                    {
                        if (!_isPointerInMaxButton)
                        {
                            _isPointerInMaxButton = true;
                            Raise(PointerInMaxButtonTypes.MouseOver);
                        }
                        handled = true;
                        return new IntPtr((int)Win32Messages.HitTest.HTMAXBUTTON);
                    }

                    if (_isPointerInMaxButton)
                    {
                        _isPointerInMaxButton = false;
                        Raise(PointerInMaxButtonTypes.MouseLeave);
                    }
                }
                else if (msg == Win32Messages.WM_NCLBUTTONDOWN && isMaxButtonHit)
                {
                    // Handled, so the system does not run its own maximise button.
                    Raise(PointerInMaxButtonTypes.MouseDown);
                    handled = true;
                }
                else if (msg == Win32Messages.WM_NCLBUTTONUP && isMaxButtonHit)
                {
                    Raise(PointerInMaxButtonTypes.MouseUp);
                    handled = true;
                }
                else if (msg == Win32Messages.WM_NCMOUSELEAVE && _isPointerInMaxButton)
                {
                    _isPointerInMaxButton = false;
                    Raise(PointerInMaxButtonTypes.MouseLeave);
                }
            }
            catch (Exception)
            {
            }

            return IntPtr.Zero;
        }
    }
}
