using System;
using System.Windows;
using Quavilor.GaldaRio.WPF.Util.Win32.EventArgs;

namespace Quavilor.GaldaRio.WPF.Util.Win32
{
    /// <summary>
    /// 수평 휠 메시지를 처리하는 클래스
    /// </summary>
    class MouseHWheelHook
    {
        /// <summary>
        /// Raises MouseHWheeled for horizontal wheel messages that land on the target. The hook is
        /// added once, in the constructor, so the target must already be in a window with a handle.
        /// </summary>
        FrameworkElement _target;

        /// <summary>
        /// 생성자
        /// </summary>
        /// <param name="target"></param>
        public MouseHWheelHook(FrameworkElement target)
        {
            _target = target;
            if (target != null)
            {
                // With a null target no hook is added and the event never fires.
                WinProcHook.Initialize(target, WinProcHandler);
            }
        }

        /// <summary>
        /// 휠 이벤트
        /// </summary>
        public event EventHandler<MouseWheelEventArgs> MouseHWheeled;

        /// <summary>
        /// Win32 메시지 처리
        /// </summary>
        /// <param name="hwnd"></param>
        /// <param name="msg"></param>
        /// <param name="wParam"></param>
        /// <param name="lParam"></param>
        /// <param name="handled"></param>
        /// <returns></returns>
        private IntPtr WinProcHandler(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            try
            {
                //수평 휠 메시지가 아닌 경우
                if (msg != Win32Messages.WM_MOUSEHWHEEL) { return IntPtr.Zero; }

                //타겟 요소가 Visible이 아닌 경우
                if (!_target.IsVisible) { return IntPtr.Zero; }

                long delta = GetWheelDelta(wParam);
                // Both the bounds test and the mouse-over test below must pass, so an element
                // covering the target inside its bounds keeps the message.
                Point position = GetPosition(lParam);

                //타겟 요소 밖에서 휠하는 경우
                if (!ContainsPoint(position) || !IsMouseOver()) { return IntPtr.Zero; }

                //휠이동 Delta과 휠한 좌표 전달
                MouseHWheeled?.Invoke(this, new MouseWheelEventArgs(delta, position.X, position.Y));
                // Marking handled stops WPF from processing the message further; messages outside
                // the target are left alone.
                handled = true;
            }
            catch (Exception)
            { }

            // Zero is returned in all cases; only handled tells whether the message was taken.
            return IntPtr.Zero;
        }

        /// <summary>
        /// Win32 메시지의 파라미터를 통해 마우스 좌표획득
        /// </summary>
        /// <param name="lParam"></param>
        /// <returns>스크린 좌표</returns>
        private Point GetPosition(IntPtr lParam)
        {
            Point position = new Point();
            try
            {
                // The low 16 bits hold X and the next 16 hold Y, both signed, so positions left of
                // or above the primary monitor stay negative. The byte order assumes a
                // little-endian machine.
                byte[] buffer = BitConverter.GetBytes(lParam.ToInt64());
                if (buffer.Length >= 4)
                {
                    short screenX = BitConverter.ToInt16(buffer, 0);
                    short screenY = BitConverter.ToInt16(buffer, 2);

                    position.X = screenX;
                    position.Y = screenY;
                }
            }
            catch (Exception)
            { }
            return position;

        }

        /// <summary>
        /// 휠한 정도 획득
        /// </summary>
        /// <param name="wParam"></param>
        /// <returns>휠 Delta 값</returns>
        private long GetWheelDelta(IntPtr wParam)
        {
            // Sign-extends the low 32 bits, then keeps the signed high word: 0xFF880000 gives
            // -120, 0x00780000 gives 120.
            return (wParam.ToInt64() << 32) >> 32 >> 16;
        }

        /// <summary>
        /// 지정한 대상요소 바깥에서 메시지를 수집하는를 확인하는 함수
        /// </summary>
        /// <param name="screenPoint"></param>
        /// <returns></returns>
        private bool ContainsPoint(Point screenPoint)
        {
            // 타겟 요소의 스크린 좌표 시작점
            var point1 = _target.PointToScreen(new Point(0, 0));
            // 타겟 요소의 스크린 좌표 끝지점
            var point2 = _target.PointToScreen(new Point(_target.ActualWidth, _target.ActualHeight));

            // 타겟 요소의 영역
            Rect rect = new Rect(point1, point2);

            // 좌표가 타겟 요소 영역에 포함되는지 확인
            return rect.Contains(screenPoint);
        }

        /// <summary>
        /// 타겟 요소에 마우스가 있는지 확인
        /// </summary>
        /// <returns></returns>
        private bool IsMouseOver()
        {
            return VisualTreeUtil.HasAncestor(System.Windows.Input.Mouse.DirectlyOver as DependencyObject, _target);
        }

    }
}
