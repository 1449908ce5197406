/*
 * Text block that hands itself to a TextScaler on each Loaded and calls Cleanup on each Unloaded,
 * so the scaler is set up again whenever the element is reloaded.
 */
using System.Windows;

using Quavilor.GaldaRio.WPF.Util;

namespace Quavilor.GaldaRio.WPF.Controls
{
    public class TextBlock : System.Windows.Controls.TextBlock
    {
        /// <summary>
        /// One scaler per text block, kept across unload and reload.
        /// </summary>
        private TextScaler<TextBlock> _textScaler = new TextScaler<TextBlock>();

        public TextBlock()
        {
            Loaded += TextBlock_Loaded;
            Unloaded += TextBlock_Unloaded;
        }

        private TextBlock GetTargetElement()
        {
            return this;
        }

        private void TextBlock_Loaded(object sender, RoutedEventArgs e)
        {
            _textScaler.Initialize(GetTargetElement());
        }

        private void TextBlock_Unloaded(object sender, RoutedEventArgs e)
        {
            _textScaler.Cleanup();
        }
    }
}
