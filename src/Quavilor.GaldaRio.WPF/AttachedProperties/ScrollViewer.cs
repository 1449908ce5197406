using System.Windows;

namespace Quavilor.GaldaRio.WPF.AttachedProperties
{
    /// <summary>
    /// Attached values for scroll viewers; the library ScrollViewer watches both for changes.
    /// </summary>
    public class ScrollViewer
    {
        /// <summary>
        /// True masks the scrolled content with round corners.
        /// </summary>
        public static readonly DependencyProperty IsMaskingRoundCornerProperty =
            DependencyProperty.RegisterAttached("IsMaskingRoundCorner",
                                                typeof(bool),
                                                typeof(ScrollViewer),
                                                new PropertyMetadata(false));

        public static bool GetIsMaskingRoundCorner(DependencyObject obj) =>
            (bool)obj.GetValue(IsMaskingRoundCornerProperty);

        public static void SetIsMaskingRoundCorner(DependencyObject obj, bool value) =>
            obj.SetValue(IsMaskingRoundCornerProperty, value);

        /// <summary>
        /// Top and bottom margin of the vertical scroll bar.
        /// </summary>
        public static readonly DependencyProperty VerticalScrollBarMarginProperty =
            DependencyProperty.RegisterAttached("VerticalScrollBarMargin",
                                                typeof(double),
                                                typeof(ScrollViewer),
                                                new PropertyMetadata((double)0));

        public static double GetVerticalScrollBarMargin(DependencyObject obj) =>
            (double)obj.GetValue(VerticalScrollBarMarginProperty);

        public static void SetVerticalScrollBarMargin(DependencyObject obj, double value) =>
            obj.SetValue(VerticalScrollBarMarginProperty, value);
    }
}
