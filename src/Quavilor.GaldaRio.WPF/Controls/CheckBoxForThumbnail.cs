/*
 * A thumbnail variant of the GaldaRio check box that adds corner radius, check alignment and image
 * source properties for its template. When loaded, if no focus visual style is set, it builds one
 * from a XAML string: a 2-unit border drawn 4 units outside the control, with each corner radius
 * grown by 4 so the ring follows the control's rounded corners. The style references a brush by
 * dynamic resource key, so the brush is found in the resources at run time.
 */
using System.Windows;
using System.Windows.Markup;
using System.Windows.Media;

namespace Quavilor.GaldaRio.WPF.Controls
{
    /// <summary>
    /// Represents a GaldaRio check box.
    /// </summary>
    public class CheckBoxForThumbnail : CheckBox
    {
        /// <summary>
        /// Identifies the <see cref="CornerRadius"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty CornerRadiusProperty =
            DependencyProperty.Register("CornerRadius", typeof(CornerRadius), typeof(CheckBoxForThumbnail),
                new PropertyMetadata(new CornerRadius(0.0)));

        /// <summary>
        /// Identifies the <see cref="CheckAlignment"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty CheckAlignmentProperty =
            DependencyProperty.Register("CheckAlignment", typeof(CheckAlignment), typeof(CheckBoxForThumbnail),
                new PropertyMetadata(CheckAlignment.Right));

        /// <summary>
        /// Identifies the <see cref="ImageSource"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ImageSourceProperty =
            DependencyProperty.Register("ImageSource", typeof(ImageSource), typeof(CheckBoxForThumbnail),
                new PropertyMetadata(null));

        /// <summary>
        /// Initializes an instance of this class.
        /// </summary>
        public CheckBoxForThumbnail()
        {
            // Hooked alongside the base class's own Loaded handler, which still sets up breakpoint
            // tracking and text height.
            Loaded += CheckBoxForThumbnail_Loaded;
        }

        /// <summary>
        /// Gets or sets the corner radius.
        /// </summary>
        public CornerRadius CornerRadius
        {
            get { return (CornerRadius)GetValue(CornerRadiusProperty); }
            set { SetValue(CornerRadiusProperty, value); }
        }

        /// <summary>
        /// Gets or sets the alignment.
        /// </summary>
        public CheckAlignment CheckAlignment
        {
            get { return (CheckAlignment)GetValue(CheckAlignmentProperty); }
            set { SetValue(CheckAlignmentProperty, value); }
        }

        /// <summary>
        /// Gets or sets the image source.
        /// </summary>
        public ImageSource ImageSource
        {
            get { return (ImageSource)GetValue(ImageSourceProperty); }
            set { SetValue(ImageSourceProperty, value); }
        }

        private void CheckBoxForThumbnail_Loaded(object sender, RoutedEventArgs e)
        {
            // A focus visual style that is already set is kept. After this handler sets one, later
            // Loaded events also return here, so the style is built at most once unless it is
            // cleared.
            if (FocusVisualStyle != null)
                return;

            // The ring sits 4 units outside the control because of the margin of -4, so each
            // radius grows by 4 to stay concentric; a CornerRadius of 8 on every corner gives 12.
            CornerRadius checkBoxFocusBorderRadius = new CornerRadius(
                this.CornerRadius.TopLeft + 4.0,
                this.CornerRadius.TopRight + 4.0,
                this.CornerRadius.BottomRight + 4.0,
                this.CornerRadius.BottomLeft + 4.0);

            // The computed radius is put into the markup through CornerRadius.ToString, and the
            // XAML parser converts that text back into a CornerRadius.
            string focusVisualStyle = "<Style " +
                "xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation'>" +
                "<Setter Property = \"Control.Template\">" +
                "<Setter.Value>" +
                "<ControlTemplate>" +
                "<Border Margin=\"-4\" BorderBrush = \"{DynamicResource GaldaRioCheckBoxForThumbnailFocusBorderBrush}\" " +
                "BorderThickness = \"2\" " +
                "CornerRadius = \"" + checkBoxFocusBorderRadius.ToString() + "\"" + "/>" +
                "</ControlTemplate> " +
                "</Setter.Value>" +
                "</Setter>" +
                "</Style>";

            // XamlReader.Parse builds the Style from the string, and the as cast gives null if the
            // root element is not a Style.
            FocusVisualStyle = XamlReader.Parse(focusVisualStyle) as Style;
        }
    }
}
