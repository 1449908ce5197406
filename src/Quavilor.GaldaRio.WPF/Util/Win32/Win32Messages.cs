/*
 * Groups Win32 constants used by the window hooks: hit-test codes for WM_NCHITTEST results, and
 * message identifiers compared against the msg argument of HwndSource hooks.
 */
namespace Quavilor.GaldaRio.WPF.Util.Win32
{
    /// <summary>
    /// Win32 메시지 모음 클래스
    /// </summary>
    internal class Win32Messages
    {
        /// <summary>
        /// HTSIZE, HTREDUCE and HTZOOM share values with HTGROWBOX, HTMINBUTTON and HTMAXBUTTON, so
        /// a switch on this enum cannot list both names of a pair as separate cases.
        /// </summary>
        public enum HitTest
        {
            HTERROR = -2,
            HTTRANSPARENT = -1,
            HTNOWHERE = 0,
            HTCLIENT = 1,
            HTCAPTION = 2,
            HTSYSMENU = 3,
            HTGROWBOX = 4,
            HTSIZE = HTGROWBOX,
            HTMENU = 5,
            HTHSCROLL = 6,
            HTVSCROLL = 7,
            HTMINBUTTON = 8,
            HTREDUCE = HTMINBUTTON,
            HTMAXBUTTON = 9,
            HTZOOM = HTMAXBUTTON,
            HTLEFT = 10,
            HTRIGHT = 11,
            HTTOP = 12,
            HTTOPLEFT = 13,
            HTTOPRIGHT = 14,
            HTBOTTOM = 15,
            HTBOTTOMLEFT = 16,
            HTBOTTOMRIGHT = 17,
            HTBORDER = 18,
            HTCLOSE = 20,
            HTHELP = 21
        }

        /// <summary>
        /// These are static readonly rather than const, so they can be compared with == but cannot
        /// serve as case labels in a switch statement.
        /// </summary>
        public static readonly int WM_MOUSEHWHEEL = 0x20E;
        public static readonly int WM_GETMINMAXINFO = 0x0024;
        public static readonly int WM_SETTINGCHANGE = 0x001A;
        public static readonly int WM_NCHITTEST = 0x0084;
        public static readonly int WM_NCMOUSEMOVE = 0x00A0;
        public static readonly int WM_NCLBUTTONDOWN = 0x00A1;
        public static readonly int WM_NCLBUTTONUP = 0x00A2;
        public static readonly int WM_NCMOUSELEAVE = 0x2A2;

    }
}
