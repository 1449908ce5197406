/*
 * A combo box item container that records whether its text is cut off and lets a tooltip open only
 * in that case. The trim check runs on load and on every size change, reading the first TextBlock
 * under the template's named content presenter.
 */
using Quavilor.GaldaRio.WPF.Util;
using System.Windows;
using System.Windows.Controls;

namespace Quavilor.GaldaRio.WPF.Controls
{
    public class DropdownItem : ComboBoxItem
    {
        private bool _isTrimmed;
        private ContentPresenter _contentPresenter;

        public DropdownItem()
        {
            Loaded += DropdownItem_Loaded;
            SizeChanged += DropdownItem_SizeChanged;
            ToolTipOpening += DropdownItem_ToolTipOpening;
        }

        private void UpdateIsTrimmed()
        {
            // Skips the check until layout has given the item a size, since a reading before then
            // is meaningless.
            if (ActualWidth <= 0 || ActualHeight <= 0)
            {
                return;
            }

            if (_contentPresenter == null)
            {
                // Found once and reused by every later check.
                _contentPresenter = Template.FindName("MenuItemContentPresenter", this) as ContentPresenter;
            }

            var textBlock = _contentPresenter.GetChildByType<TextBlock>();

            // A missing text block, or one that never trims, keeps the last reading.
            if (textBlock == null || textBlock.TextTrimming == TextTrimming.None)
            {
                return;
            }

            _isTrimmed = textBlock.IsTrimmed();
        }

        private void DropdownItem_Loaded(object sender, RoutedEventArgs e)
        {
            UpdateIsTrimmed();
        }

        private void DropdownItem_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            UpdateIsTrimmed();
        }

        private void DropdownItem_ToolTipOpening(object sender, ToolTipEventArgs e)
        {
            // Cancels the opening when the text fits, so that no tooltip appears and the tooltip
            // is kept for when the text is cut off.
            if (!_isTrimmed)
            {
                e.Handled = true;
            }
        }
    }
}
