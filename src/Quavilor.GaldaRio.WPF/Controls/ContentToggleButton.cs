/*
 * Implements a toggle button whose focus outline follows its own CornerRadius and whose
 * high-contrast flag follows the app theme. The focus visual style is rebuilt from a XAML string
 * on every Loaded and on every CornerRadius change, so both borders of the focus outline stay
 * rounded like the button. The high-contrast attached flag is set from the current theme in the
 * constructor, and ReceiveEvent updates it whenever a theme-change event arrives.
 */
using Quavilor.GaldaRio.WPF.AppTheme;
using Quavilor.GaldaRio.WPF.AttachedProperties;
using Quavilor.GaldaRio.WPF.WeakEvent;
using System.Windows;
using System.Windows.Markup;

namespace Quavilor.GaldaRio.WPF.Controls
{
    public class ContentToggleButton : ToggleButtonBase, IWeakEventListener<AppThemeUpdatedEventArgs>
    {
        /// <summary>
        /// Defaults to square corners (0), and each later change rebuilds the focus visual style
        /// through the callback.
        /// </summary>
        public static readonly DependencyProperty CornerRadiusProperty =
            DependencyProperty.Register(
                "CornerRadius",
                typeof(CornerRadius),
                typeof(ContentToggleButton),
                new PropertyMetadata(new CornerRadius(0), CornerRadiusPropertyChangedCallback)
            );

        public ContentToggleButton()
        {
            Loaded += ContentToggleButton_Loaded;
            var isHighContrast = AppThemeProvider.Instance.AppTheme == AppThemes.HighContrast;
            HighContrastProperties.SetIsHighContrast(this, isHighContrast);

            // Registers for theme-change events; the finalizer removes this registration when the
            // button is collected.
            AppThemeProvider.Instance.AddListener(this);
        }

        ~ContentToggleButton()
        {
            AppThemeProvider.Instance.RemoveListener(this);
        }

        public CornerRadius CornerRadius
        {
            get { return (CornerRadius)GetValue(CornerRadiusProperty); }
            set { SetValue(CornerRadiusProperty, value); }
        }

        public static void CornerRadiusPropertyChangedCallback(
            DependencyObject obj,
            DependencyPropertyChangedEventArgs args
        )
        {
            // A sender that is not a ContentToggleButton makes the cast yield null, and the
            // null-conditional call then does nothing.
            var toggleButton = obj as ContentToggleButton;
            toggleButton?.UpdateFocusVisualStyle();
        }

        public void UpdateFocusVisualStyle()
        {
            // CornerRadius.ToString() writes the four radii as a comma list, e.g. a uniform radius
            // of 4 becomes "4,4,4,4", which the XAML parser turns back into a CornerRadius for
            // both borders. The brushes are DynamicResource references, so they resolve from the
            // resources in effect rather than being fixed when the string is parsed.
            string style =
                "<Style xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation'>"
                + "<Setter Property = \"Control.Template\">"
                + "<Setter.Value>"
                + "<ControlTemplate>"
                + "<Border"
                + " BorderBrush = \"{DynamicResource GaldaRioContentToggleButtonOuterStrokeFocusBorderBrush}\""
                + " BorderThickness = \"1\""
                + $" CornerRadius = \"{CornerRadius.ToString()}\">"
                + "<Border Background = \"Transparent\""
                + " BorderBrush = \"{DynamicResource GaldaRioContentToggleButtonInnerStrokeFocusBorderBrush}\""
                + " BorderThickness = \"1\""
                + $" CornerRadius = \"{CornerRadius.ToString()}\"/>"
                + "</Border>"
                + "</ControlTemplate>"
                + " </Setter.Value>"
                + "</Setter>"
                + "</Style>";

            // The parse result is cast with as, so anything other than a Style leaves
            // FocusVisualStyle null.
            FocusVisualStyle = XamlReader.Parse(style) as Style;
        }

        private void ContentToggleButton_Loaded(object sender, RoutedEventArgs e)
        {
            // Needed even when CornerRadius is never set, because the default 0 raises no change
            // callback and the focus style would otherwise never be built.
            UpdateFocusVisualStyle();
        }

        public void ReceiveEvent(AppThemeUpdatedEventArgs args)
        {
            // Any theme other than HighContrast clears the flag.
            if (args.AppTheme == AppThemes.HighContrast)
            {
                HighContrastProperties.SetIsHighContrast(this, true);
            }
            else
            {
                HighContrastProperties.SetIsHighContrast(this, false);
            }
        }
    }
}
