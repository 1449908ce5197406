using System.Windows;

namespace Quavilor.GaldaRio.WPF.Controls
{
    /// <summary>
    /// Control used to draw ContainedButton inheriting from <see cref="ButtonBase"/>
    /// </summary>
    public class ContainedButton : ButtonBase
    {
        #region Dependency properties

        /// <summary>
        /// Dependency property for TextTrimming
        /// </summary>
        public static readonly DependencyProperty TextTrimmingProperty = DependencyProperty.Register(
            nameof(TextTrimming),
            typeof(TextTrimming),
            typeof(ContainedButton),
            new PropertyMetadata(TextTrimming.CharacterEllipsis));

        #endregion Dependency properties

        #region Properties

        /// <summary>
        /// Gets or sets the text trimming of this control
        /// </summary>
        public TextTrimming TextTrimming
        {
            // Defaults to CharacterEllipsis, so long text is cut at a character boundary with an
            // ellipsis unless the template or caller overrides it.
            get => (TextTrimming)GetValue(TextTrimmingProperty);
            set => SetValue(TextTrimmingProperty, value);
        }

        #endregion Properties
    }
}
