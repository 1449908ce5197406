/*
 * Makes the toggle button act on Enter at key up rather than key down, when
 * KeyboardNavigation.AcceptsReturn is true on it, and lets Escape cancel a pending Enter press.
 */
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Quavilor.GaldaRio.WPF.Controls
{
    public abstract class ToggleButtonBase : ToggleButton
    {
        public ToggleButtonBase()
        {
            PreviewKeyDown += ToggleButtonBase_PreviewKeyDown;
            PreviewKeyUp += ToggleButtonBase_PreviewKeyUp;
        }

        /// <summary>
        /// Set between an accepted Enter key down and its key up; only a key up that finds it set
        /// toggles the button.
        /// </summary>
        internal static readonly DependencyProperty IsEnterKeyPressedProperty =
           DependencyProperty.Register("IsEnterKeyPressed", typeof(bool), typeof(ToggleButtonBase),
               new PropertyMetadata(default(bool)));

        internal bool IsEnterKeyPressed
        {
            get { return (bool)GetValue(IsEnterKeyPressedProperty); }
            set { SetValue(IsEnterKeyPressedProperty, value); }
        }

        private void ToggleButtonBase_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e == null)
            {
                return;
            }

            if (e.Key == Key.Return
                && KeyboardNavigation.GetAcceptsReturn(this))
            {
                IsEnterKeyPressed = true;
                // Marking the preview handled also marks the paired KeyDown handled, so the
                // button's own key-down Enter handling does not act as well.
                e.Handled = true;
            }
            else if (e.Key == Key.Escape && IsEnterKeyPressed)
            {
                IsEnterKeyPressed = false;
            }
        }

        private void ToggleButtonBase_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (e == null)
            {
                return;
            }

            if (e.Key == Key.Return
                && IsEnterKeyPressed
                && KeyboardNavigation.GetAcceptsReturn(this))
            {
                IsEnterKeyPressed = false;
                // On a null (three-state) value the negation leaves IsChecked null. Click is
                // raised and Command executed here by hand, because the key events were marked
                // handled.
                IsChecked = !IsChecked;
                e.Handled = true;

                RaiseEvent(new RoutedEventArgs(ClickEvent));
                Command?.Execute(CommandParameter);
            }
        }
    }
}
