/*
 * A button with two styling dependency properties, a FlatButtonType defaulting to Default and a
 * TextTrimming defaulting to CharacterEllipsis. It loads its FlatButtonResources dictionary from
 * this assembly when constructed.
 */
using System;
using System.Windows;

namespace Quavilor.GaldaRio.WPF.Controls
{
    public class FlatButton : ButtonBase
    {
        public static readonly DependencyProperty TypeProperty =
            DependencyProperty.Register(nameof(Type), typeof(FlatButtonType), typeof(FlatButton), new PropertyMetadata(FlatButtonType.Default));
        
        public static readonly DependencyProperty TextTrimmingProperty =
            DependencyProperty.Register(nameof(TextTrimming), typeof(TextTrimming), typeof(FlatButton), new PropertyMetadata(TextTrimming.CharacterEllipsis));

        private ResourceDictionary _resourceDictionary;

        public FlatButton()
        {
            // The path is built from the assembly name at run time; as yields null if the loaded
            // resource is not a ResourceDictionary.
            _resourceDictionary = Application.LoadComponent(new Uri($"/{typeof(FlatButton).Assembly.GetName().Name};component/Controls/FlatButtonResources.xaml", UriKind.Relative)) as ResourceDictionary;
        }

        public FlatButtonType Type
        {
            get => (FlatButtonType)GetValue(TypeProperty);
            set => SetValue(TypeProperty, value);
        }

        public TextTrimming TextTrimming
        {
            get => (TextTrimming)GetValue(TextTrimmingProperty);
            set => SetValue(TextTrimmingProperty, value);
        }
    }
}
