/*
 * Exposes eight Windows system colors as separate alpha, red, green and blue bytes through static
 * read-only properties. Properties with the same number always read the same SystemColors member,
 * so Color1A to Color1B together form one color. Nothing is stored in this class: every getter
 * reads SystemColors when it is called, so a change to the system palette shows on the next read.
 */
using System.Windows;

namespace Quavilor.GaldaRio.WPF.Themes.HighContrast
{
    internal class HighContrastColors
    {
        #region WindowAreaColor
        /// <summary>
        /// Set 1 is SystemColors.WindowColor, the background of window client areas. Because each
        /// channel is read separately, reads made around a palette change can mix channels from the
        /// old and new colors.
        /// </summary>
        public static byte Color1A
        {
            get
            {
                return SystemColors.WindowColor.A;
            }
        }

        public static byte Color1R
        {
            get
            {
                return SystemColors.WindowColor.R;
            }
        }

        public static byte Color1G
        {
            get
            {
                return SystemColors.WindowColor.G;
            }
        }

        public static byte Color1B
        {
            get
            {
                return SystemColors.WindowColor.B;
            }
        }
        #endregion
        #region WindowTextColor
        /// <summary>
        /// Set 2 is WindowTextColor, the text color meant for WindowColor backgrounds. Sets 1 and 2
        /// therefore work as a foreground and background pair.
        /// </summary>
        public static byte Color2A
        {
            get 
            { 
                return SystemColors.WindowTextColor.A;
            }
        }

        public static byte Color2R
        {
            get
            {
                return SystemColors.WindowTextColor.R;
            }
        }

        public static byte Color2G
        {
            get
            {
                return SystemColors.WindowTextColor.G;
            }
        }

        public static byte Color2B
        {
            get
            {
                return SystemColors.WindowTextColor.B;
            }
        }
        #endregion
        #region HotTrackColor
        /// <summary>
        /// Set 3 is HotTrackColor, the system color for hot-tracked items such as hyperlinks.
        /// </summary>
        public static byte Color3A
        {
            get
            {
                return SystemColors.HotTrackColor.A;
            }
        }

        public static byte Color3R
        {
            get
            {
                return SystemColors.HotTrackColor.R;
            }
        }

        public static byte Color3G
        {
            get
            {
                return SystemColors.HotTrackColor.G;
            }
        }

        public static byte Color3B
        {
            get
            {
                return SystemColors.HotTrackColor.B;
            }
        }
        #endregion
        #region GrayTextColor
        /// <summary>
        /// Set 4 is GrayTextColor, the system color for disabled or grayed text.
        /// </summary>
        public static byte Color4A
        {
            get
            {
                return SystemColors.GrayTextColor.A;
            }
        }

        public static byte Color4R
        {
            get
            {
                return SystemColors.GrayTextColor.R;
            }
        }

        public static byte Color4G
        {
            get
            {
                return SystemColors.GrayTextColor.G;
            }
        }

        public static byte Color4B
        {
            get
            {
                return SystemColors.GrayTextColor.B;
            }
        }
        #endregion
        #region HighlightTextColor
        /// <summary>
        /// Set 5 is HighlightTextColor, the text color for selected items. It pairs with set 6 as
        /// the selection's foreground.
        /// </summary>
        public static byte Color5A
        {
            get
            {
                return SystemColors.HighlightTextColor.A;
            }
        }

        public static byte Color5R
        {
            get
            {
                return SystemColors.HighlightTextColor.R;
            }
        }

        public static byte Color5G
        {
            get
            {
                return SystemColors.HighlightTextColor.G;
            }
        }

        public static byte Color5B
        {
            get
            {
                return SystemColors.HighlightTextColor.B;
            }
        }
        #endregion
        #region  HighlightColor
        /// <summary>
        /// Set 6 is HighlightColor, the background of selected items. Under a high contrast theme
        /// it can be any color the user picks, so it is read live like the others.
        /// </summary>
        public static byte Color6A
        {
            get
            {
                return SystemColors.HighlightColor.A;
            }
        }

        public static byte Color6R
        {
            get
            {
                return SystemColors.HighlightColor.R;
            }
        }

        public static byte Color6G
        {
            get
            {
                return SystemColors.HighlightColor.G;
            }
        }

        public static byte Color6B
        {
            get
            {
                return SystemColors.HighlightColor.B;
            }
        }
        #endregion
        #region ControlTextColor
        /// <summary>
        /// Set 7 is ControlTextColor, the text color on control faces. It pairs with set 8.
        /// </summary>
        public static byte Color7A
        {
            get
            {
                return SystemColors.ControlTextColor.A;
            }
        }

        public static byte Color7R
        {
            get
            {
                return SystemColors.ControlTextColor.R;
            }
        }

        public static byte Color7G
        {
            get
            {
                return SystemColors.ControlTextColor.G;
            }
        }

        public static byte Color7B
        {
            get
            {
                return SystemColors.ControlTextColor.B;
            }
        }
        #endregion
        #region ControlColor
        /// <summary>
        /// Set 8 is ControlColor, the face color of three-dimensional controls such as buttons. It
        /// is the background that set 7's text is drawn on.
        /// </summary>
        public static byte Color8A
        {
            get
            {
                return SystemColors.ControlColor.A;
            }
        }

        public static byte Color8R
        {
            get
            {
                return SystemColors.ControlColor.R;
            }
        }

        public static byte Color8G
        {
            get
            {
                return SystemColors.ControlColor.G;
            }
        }

        public static byte Color8B
        {
            get
            {
                return SystemColors.ControlColor.B;
            }
        }
        #endregion
    }
}
