using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Quavilor.GaldaRio.WPF.Controls.Enums;

namespace Quavilor.GaldaRio.WPF.Util
{
    /// <summary>
    /// Measures a command bar button's width for each status, from the icon border style, label
    /// style and margins of its resource dictionary, without laying the button out.
    /// </summary>
    internal class CommandBarButtonActualWidthByStatusProvider
    {
        private readonly Style _iconBorderStyle;
        private readonly Style _labelStyle;
        private readonly Thickness _marginIncludingIconAndLabel;
        private readonly Thickness _marginIncludingIcon;

        private readonly Dictionary<CommandBarButtonStatusTypes, double> _actualWidths = new Dictionary<CommandBarButtonStatusTypes, double>();

        /// <summary>
        /// The dictionary is loaded here, so a missing file throws when the button is created.
        /// </summary>
        public CommandBarButtonActualWidthByStatusProvider(string resourceDictionaryPath, string iconBorderStyleKey, string labelStyleKey, string marginIncludingIconAndLabelKey, string marginIncludingIconKey)
        {
            var resourceDictionary = (ResourceDictionary)Application.LoadComponent(new Uri(resourceDictionaryPath, UriKind.Relative));

            _iconBorderStyle = resourceDictionary[iconBorderStyleKey] as Style;
            _labelStyle = resourceDictionary[labelStyleKey] as Style;
            _marginIncludingIconAndLabel = resourceDictionary[marginIncludingIconAndLabelKey] is Thickness iconAndLabelMargin ? iconAndLabelMargin : new Thickness();
            _marginIncludingIcon = resourceDictionary[marginIncludingIconKey] is Thickness iconMargin ? iconMargin : new Thickness();
        }

        /// <summary>
        /// The icon counts only when there is one, the label only when it has text; the label is
        /// measured with the system text scaling applied.
        /// </summary>
        public void UpdateActualWidthByStatus(ImageSource icon, string label)
        {
            double iconWidth = 0;
            if (icon != null)
            {
                var iconBorder = new Border { Style = _iconBorderStyle };
                iconBorder.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                iconWidth = iconBorder.DesiredSize.Width;
            }

            double labelWidth = 0;
            if (!string.IsNullOrEmpty(label))
            {
                var labelTextBlock = new Controls.TextBlock { Style = _labelStyle };
                labelWidth = labelTextBlock.MeasureWidth(label)
                    + labelTextBlock.Padding.Left + labelTextBlock.Padding.Right
                    + labelTextBlock.Margin.Left + labelTextBlock.Margin.Right;
            }

            _actualWidths[CommandBarButtonStatusTypes.Icon] = _marginIncludingIcon.Left + iconWidth + _marginIncludingIcon.Right;
            _actualWidths[CommandBarButtonStatusTypes.IconLabel] = string.IsNullOrEmpty(label)
                ? _actualWidths[CommandBarButtonStatusTypes.Icon]
                : _marginIncludingIconAndLabel.Left + iconWidth + labelWidth + _marginIncludingIconAndLabel.Right;
        }

        /// <summary>
        /// 0 until the widths were measured.
        /// </summary>
        public double GetActualWidth(CommandBarButtonStatusTypes commandBarButtonStatus)
        {
            return _actualWidths.TryGetValue(commandBarButtonStatus, out double width) ? width : 0;
        }
    }
}
