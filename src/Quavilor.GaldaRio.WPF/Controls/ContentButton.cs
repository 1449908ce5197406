using Quavilor.GaldaRio.WPF.AppTheme;
using Quavilor.GaldaRio.WPF.AttachedProperties;
using Quavilor.GaldaRio.WPF.WeakEvent;
using System.Windows;
using System.Windows.Markup;
using Style = System.Windows.Style;

namespace Quavilor.GaldaRio.WPF.Controls
{

    /// <summary>
    /// Custom Content button for Focus Visual
    /// </summary>
    public class ContentButton : ButtonBase, IWeakEventListener<AppThemeUpdatedEventArgs>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ContentButton"/>  class.
        /// </summary>
        public ContentButton()
        {
            Loaded += ContentButton_Loaded;

            // The theme is read once at construction; later switches come through ReceiveEvent.
            var isHighContrast = AppThemeProvider.Instance.AppTheme == AppThemes.HighContrast;

            HighContrastProperties.SetIsHighContrast(this, isHighContrast);

            AppThemeProvider.Instance.AddListener(this);
        }

        /// <summary>
        /// Destructor
        /// </summary>
        ~ContentButton()
        {
            // Unregistration happens only on finalization, which requires the listener
            // registration not to hold this control strongly.
            AppThemeProvider.Instance.RemoveListener(this);
        }

        #region Dependency properties
        /// <summary>
        /// Represents the dependency property for the CornerRadius.
        /// </summary>
        public static readonly DependencyProperty CornerRadiusProperty = DependencyProperty.Register(
            nameof(CornerRadius),
            typeof(CornerRadius),
            typeof(ContentButton),
            new PropertyMetadata(new CornerRadius(0), CornerRadiusPropertyChangedCallback));

        /// <summary>
        /// Property changed callback method for CornerRadius property
        /// </summary>
        /// <param name="obj">The component on which the property has changed</param>
        /// <param name="args">Stores new and old value of the changed property</param>
        public static void CornerRadiusPropertyChangedCallback(DependencyObject obj,
            DependencyPropertyChangedEventArgs args)
        {
            ContentButton cb = obj as ContentButton;

            if (cb != null)
            {
                // The focus outline bakes in the radius as text, so it must be rebuilt whenever
                // CornerRadius changes.
                cb.UpdateFocusVisualStyle();
            }
        }


        /// <summary>
        /// Represents the OpacityMask bool value.
        /// </summary>
        public static readonly DependencyProperty IsOpacityMaskEnabledProperty = DependencyProperty.Register(
            nameof(IsOpacityMaskEnabled),
            typeof(bool),
            typeof(ContentButton),
            new PropertyMetadata(true));
        #endregion

        /// <summary>
        /// Represents the corner radius of the  control.
        /// </summary>
        public CornerRadius CornerRadius
        {
            get => (CornerRadius)GetValue(CornerRadiusProperty);
            set => SetValue(CornerRadiusProperty, value);
        }

        /// <summary>
        /// Represents the OpacityMask bool value.
        /// </summary>
        public bool IsOpacityMaskEnabled
        {
            get => (bool)GetValue(IsOpacityMaskEnabledProperty);
            set => SetValue(IsOpacityMaskEnabledProperty, value);
        }


        /// <summary>
        /// Updates the <see cref="ContentButton"/>'s focus visual elements based on its attached property values.
        /// </summary>
        public void UpdateFocusVisualStyle()
        {
            // Two nested one-pixel borders give a double-stroke focus ring; both use the current
            // CornerRadius, e.g. CornerRadius 4 becomes "4,4,4,4" in the markup, and the brushes
            // stay dynamic so they follow theme changes.
            string style = @"<Style xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation'>" +
                          "<Setter Property = \"Control.Template\">" + "<Setter.Value>" + "<ControlTemplate>" +
                          "<Border BorderBrush = \"{DynamicResource GaldaRioContentButtonOuterStrokeFocusBorderBrush}\" BorderThickness = \"1\" CornerRadius = \"" + CornerRadius.ToString() + "\">" +
                          "<Border Background = \"Transparent\" BorderBrush = \"{DynamicResource GaldaRioContentButtonInnerStrokeFocusBorderBrush}\" BorderThickness = \"1\" CornerRadius = \"" + CornerRadius.ToString() + "\"/>" +
                          "</Border>" + "</ControlTemplate>" + " </Setter.Value>" + "</Setter>" + "</Style>";

            // A new Style is parsed on every call; if parsing yields no Style, FocusVisualStyle
            // becomes null and no focus outline is drawn.
            FocusVisualStyle = XamlReader.Parse(style) as Style;
        }

        /// <summary>
        /// Function handles for content button loaded event
        /// </summary>
        /// <param name="sender">Represents contentbutton loaded</param>
        /// <param name="e">Represents the event status</param>
        private void ContentButton_Loaded(object sender, RoutedEventArgs e)
        {
            // Rebuilt on load so a radius set before loading, or the default of 0, still gets an
            // outline.
            UpdateFocusVisualStyle();
        }

        /// <summary>
        /// Invoke when theme is changed
        /// </summary>
        /// <param name="args"><see cref="AppThemeUpdatedEventArgs"/> containing <see cref="AppThemes"/> info</param>
        public void ReceiveEvent(AppThemeUpdatedEventArgs args)
        {
            if (args.AppTheme == AppThemes.HighContrast)
            {
                HighContrastProperties.SetIsHighContrast(this, true);
                return;
            }
            HighContrastProperties.SetIsHighContrast(this, false);
        }
    }
}
