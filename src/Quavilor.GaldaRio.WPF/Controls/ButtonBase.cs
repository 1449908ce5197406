/*
 * Makes Enter activate the button on key release rather than key press, and only when
 * KeyboardNavigation.AcceptsReturn is set on it. Key down records the press and swallows the
 * event, and a matching key up raises Click and runs Command.
 */
using System.Windows;
using System.Windows.Input;

namespace Quavilor.GaldaRio.WPF.Controls
{
    public abstract class ButtonBase : System.Windows.Controls.Button
    {
        public ButtonBase()
        {
            PreviewKeyDown += Button_PreviewKeyDown;
            PreviewKeyUp += Button_PreviewKeyUp;
        }

        internal static readonly DependencyProperty IsEnterKeyPressedProperty = DependencyProperty.Register(
            "IsEnterKeyPressed", typeof(bool), typeof(ButtonBase), new PropertyMetadata(false));

        internal bool IsEnterKeyPressed
        {
            get => (bool)GetValue(IsEnterKeyPressedProperty);
            set => SetValue(IsEnterKeyPressedProperty, value);
        }

        private void Button_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e == null)
            {
                return;
            }

            // Marking the event handled stops the base Button from clicking on key down, which
            // defers the click to key up.
            if (e.Key == Key.Return && KeyboardNavigation.GetAcceptsReturn(this))
            {
                IsEnterKeyPressed = true;
                e.Handled = true;
                return;
            }

            // Any other key cancels a pending Enter, so Enter down, then another key, then Enter
            // up produces no click.
            if (IsEnterKeyPressed)
            {
                IsEnterKeyPressed = false;
            }
        }

        private void Button_PreviewKeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e == null || e.Key != Key.Return || !IsEnterKeyPressed || !KeyboardNavigation.GetAcceptsReturn(this))
            {
                return;
            }

            IsEnterKeyPressed = false;
            e.Handled = true;
            // Raising ClickEvent directly does not go through OnClick, so Command is executed
            // separately on the next line.
            RaiseEvent(new RoutedEventArgs(System.Windows.Controls.Primitives.ButtonBase.ClickEvent));
            Command?.Execute(CommandParameter);
        }
    }
}
