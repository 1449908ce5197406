/*
 * A Separator whose constructor loads MenuSeparatorResources.xaml from this assembly for every
 * instance and applies its "MenuSeparatorStyle" entry, keeping the default style if that entry is
 * missing or not a Style.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Quavilor.GaldaRio.WPF.Controls
{
    public class MenuSeparator : Separator
    {
        public MenuSeparator()
        {
            var uri = new Uri("/Quavilor.GaldaRio.WPF;component/Controls/MenuSeparatorResources.xaml", UriKind.RelativeOrAbsolute);
            var resourceDictionary = new ResourceDictionary { Source = uri };

            var style = resourceDictionary["MenuSeparatorStyle"] as Style;

            if (style != null)
                Style = style;
        }
    }
}
