/*
 * Carries one horizontal wheel notification: the wheel delta and the screen position where it
 * happened, all fixed in the constructor.
 */
namespace Quavilor.GaldaRio.WPF.Util.Win32.EventArgs
{
    internal class MouseWheelEventArgs
    {
        public MouseWheelEventArgs(double wheelData, double x, double y)
        {
            WheelData = wheelData;
            OriginX = x;
            OriginY = y;
        }

        /// <summary>
        /// MouseHWheelHook fills this with the signed delta taken from the message's wParam.
        /// </summary>
        public double WheelData
        {
            get; private set;
        }

        /// <summary>
        /// 휠시 마우스 좌표 X
        /// </summary>
        public double OriginX
        {
            get; private set;
        }

        /// <summary>
        /// 휠시 마우스 좌표 Y
        /// </summary>
        public double OriginY
        {
            get; private set;
        }
    }
}
