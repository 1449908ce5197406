using System.Windows;

namespace Quavilor.GaldaRio.WPF.Controls
{
    /// <summary>
    /// Control used to draw ContainedButtonBody Colored inheriting from <see cref="ButtonBase"/>
    /// </summary>
    public class ContainedButtonBodyColored : ButtonBase
    {
        #region Dependency properties

        /// <summary>
        /// Dependency property for TextTrimming
        /// </summary>
        public static readonly DependencyProperty TextTrimmingProperty = DependencyProperty.Register(
            nameof(TextTrimming),
            typeof(TextTrimming),
            typeof(ContainedButtonBodyColored),
            new PropertyMetadata(TextTrimming.CharacterEllipsis));

        #endregion Dependency properties

        #region Properties

        /// <summary>
        /// Gets or sets the text trimming of this control
        /// </summary>
        public TextTrimming TextTrimming
        {
            // Defaults to CharacterEllipsis, matching the other contained button variants.
            get => (TextTrimming)GetValue(TextTrimmingProperty);
            set => SetValue(TextTrimmingProperty, value);
        }

        #endregion Properties
    }
}
