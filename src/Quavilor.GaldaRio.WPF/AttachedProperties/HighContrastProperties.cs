using System.Windows;

namespace Quavilor.GaldaRio.WPF.AttachedProperties
{
    /// <summary>
    /// Set by the controls from the current app theme, so their styles can trigger on high contrast.
    /// </summary>
    public class HighContrastProperties
    {
        public static readonly DependencyProperty IsHighContrastProperty =
            DependencyProperty.RegisterAttached("IsHighContrast",
                                                typeof(bool),
                                                typeof(HighContrastProperties),
                                                new PropertyMetadata(false));

        public static bool GetIsHighContrast(DependencyObject obj) =>
            (bool)obj.GetValue(IsHighContrastProperty);

        public static void SetIsHighContrast(DependencyObject obj, bool value) =>
            obj.SetValue(IsHighContrastProperty, value);
    }
}
