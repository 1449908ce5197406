using System.Windows;

namespace Quavilor.GaldaRio.WPF.AttachedProperties
{
    /// <summary>
    /// Attached values for layouts that follow the window width.
    /// </summary>
    public class Responsiveness
    {
        /// <summary>
        /// True lets the element's spacing follow the window breakpoint range.
        /// </summary>
        public static readonly DependencyProperty IsFlexibleSpacingProperty =
            DependencyProperty.RegisterAttached("IsFlexibleSpacing",
                                                typeof(bool),
                                                typeof(Responsiveness),
                                                new PropertyMetadata(false));

        public static bool GetIsFlexibleSpacing(DependencyObject obj) =>
            (bool)obj.GetValue(IsFlexibleSpacingProperty);

        public static void SetIsFlexibleSpacing(DependencyObject obj, bool value) =>
            obj.SetValue(IsFlexibleSpacingProperty, value);
    }
}
