/*
 * Subclasses the WPF ScrollBar so that clicks on any of the four line buttons in its template are
 * reported through one ScrollBarRepeatButtonClicked event, with the scroll bar as the sender. The
 * handlers are attached in OnApplyTemplate, after the base template has been applied.
 */
using System;
using System.Windows;
using System.Windows.Controls.Primitives;


namespace Quavilor.GaldaRio.WPF.Controls.ScrollViewerPrimitives
{
    public class ScrollBar : System.Windows.Controls.Primitives.ScrollBar
    {
        public ScrollBar()
        {
        }

        public event EventHandler ScrollBarRepeatButtonClicked;

        // We need to override OnApplyTemplate(), because ScrollBar(GaldaRio.WPF) and ScrollBar(WPF) class object are not interchangeable. (e.g. ScrollBlock MouseEnter Event)
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            AttachRepeatButtonClickEventHandler("PART_LineUpButton");
            AttachRepeatButtonClickEventHandler("PART_LineDownButton");
            AttachRepeatButtonClickEventHandler("PART_LineLeftButton");
            AttachRepeatButtonClickEventHandler("PART_LineRightButton");
        }

        private void AttachRepeatButtonClickEventHandler(string buttonName)
        {
            // A part that is missing from the template is skipped. A part with that name that is
            // not a RepeatButton would throw on the cast.
            RepeatButton repeatButton = (RepeatButton)Template.FindName(buttonName, this);

            if (repeatButton == null)
            {
                return;
            }

            repeatButton.Click += ScrollBarButton_Click;
        }

        private void ScrollBarButton_Click(object sender, RoutedEventArgs e)
        {
            // Forwards the button's routed event args unchanged, so handlers see the original
            // click data.
            ScrollBarRepeatButtonClicked?.Invoke(this, e);
        }
    }
}
