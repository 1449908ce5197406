/*
 * Tab item with an IsPressed property that any mouse button down sets and that a button release or
 * the pointer leaving clears.
 */
using System.Windows;
using System.Windows.Input;

namespace Quavilor.GaldaRio.WPF.Controls
{
    public class TabItem : System.Windows.Controls.TabItem
    {
        public static readonly DependencyProperty IsPressedProperty
        = DependencyProperty.Register("IsPressed", typeof(bool), typeof(TabItem), new PropertyMetadata(false));

        public bool IsPressed
        {
            get => (bool)GetValue(IsPressedProperty);
            set => SetValue(IsPressedProperty, value);
        }

        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            base.OnMouseDown(e);
            // Set after the base handling; leaving the tab while pressed clears it even if the
            // button stays down.
            IsPressed = true;
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            IsPressed = false;
        }

        protected override void OnMouseUp(MouseButtonEventArgs e)
        {
            base.OnMouseUp(e);
            IsPressed = false;
        }
    }
}
