using System.Windows;

namespace Quavilor.GaldaRio.WPF.Controls
{
    /// <summary>
    /// Control used to draw ContainedButtonBody inheriting from <see cref="ButtonBase"/>
    /// </summary>
    public class ContainedButtonBody : ButtonBase
    {
        #region Dependency properties

        /// <summary>
        /// Dependency property for TextTrimming
        /// </summary>
        public static readonly DependencyProperty TextTrimmingProperty = DependencyProperty.Register(
            nameof(TextTrimming),
            typeof(TextTrimming),
            typeof(ContainedButtonBody),
            new PropertyMetadata(TextTrimming.CharacterEllipsis));

        #endregion Dependency properties

        #region Properties

        /// <summary>
        /// Gets or sets the text trimming of this control
        /// </summary>
        public TextTrimming TextTrimming
        {
            // Defaults to CharacterEllipsis; the template is expected to bind its text element to
            // this property.
            get => (TextTrimming)GetValue(TextTrimmingProperty);
            set => SetValue(TextTrimmingProperty, value);
        }

        #endregion Properties
    }
}
