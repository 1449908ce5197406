/*
 * Tab control whose item containers are this library's TabItem, and whose template scroll viewer,
 * PART_ScrollViewer, scrolls sideways on the mouse wheel. The horizontal scroll bar fades in while
 * the pointer is over that scroll viewer and out when it leaves, over 100 ms or at once with
 * animations off. The scroll viewer's width is copied into ContentActualWidth on each size change.
 */
using System;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Input;

using Quavilor.GaldaRio.WPF.Controls.ScrollViewerPrimitives;
using Quavilor.GaldaRio.WPF.Util;

namespace Quavilor.GaldaRio.WPF.Controls
{
    public class TabView : System.Windows.Controls.TabControl
    {
        /// <summary>
        /// Registered as attached but read and written through the instance property below; stays
        /// 0.0 until the first SizeChanged.
        /// </summary>
        internal static readonly DependencyProperty ContentActualWidthProperty
            = DependencyProperty.RegisterAttached("ContentActualWidth", typeof(double), typeof(TabView), new PropertyMetadata(0.0));

        internal double ContentActualWidth
        {
            get => (double)GetValue(ContentActualWidthProperty);
            set => SetValue(ContentActualWidthProperty, value);
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            // Containers get the IsPressed tracking of TabItem.
            return new TabItem();
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            var scrollViewer = Template.FindName("PART_ScrollViewer", this) as ScrollViewer;
            if (scrollViewer == null)
            {
                return;
            }

            // Handlers are attached each time the template is applied; a template without
            // PART_ScrollViewer gets none.
            scrollViewer.PreviewMouseWheel += ScrollViewer_PreviewMouseWheel;
            scrollViewer.MouseEnter += ScrollViewer_MouseEnter;
            scrollViewer.MouseLeave += ScrollViewer_MouseLeave;
            scrollViewer.SizeChanged += ScrollViewer_SizeChanged;
        }

        private void ScrollViewer_PreviewMouseWheel(object? sender, MouseWheelEventArgs e)
        {
            var scrollViewer = sender as ScrollViewer;
            if (scrollViewer != null)
            {
                // Wheel up (positive Delta) scrolls one line left; any other delta, zero included,
                // scrolls one line right. Marking the event handled keeps the wheel from being
                // handled again further along its route.
                if (e.Delta > 0)
                {
                    scrollViewer.LineLeft();
                }
                else
                {
                    scrollViewer.LineRight();
                }
                e.Handled = true;
            }
        }

        private void ScrollViewer_MouseEnter(object? sender, MouseEventArgs e)
        {
            var scrollViewer = sender as ScrollViewer;
            if (scrollViewer != null)
            {
                // The scroll bar is looked up in the scroll viewer's own template on every enter.
                var horizontalScrollBar = scrollViewer.Template.FindName("PART_HorizontalScrollBar", scrollViewer) as ScrollBar;
                if (horizontalScrollBar == null)
                {
                    return;
                }

                var galdaRioAnimationsEnabled = UISettingsWrapper.Instance.AnimationsEnabled;
                // Animates opacity to 1; with animations off the 0 ms duration jumps straight
                // there, still through BeginAnimation.
                var animation = new DoubleAnimation(1, TimeSpan.FromMilliseconds(galdaRioAnimationsEnabled ? 100: 0));
                horizontalScrollBar.BeginAnimation(OpacityProperty, animation);
            }
        }

        private void ScrollViewer_MouseLeave(object? sender, MouseEventArgs e)
        {
            var scrollViewer = sender as ScrollViewer;
            if (scrollViewer != null)
            {
                var horizontalScrollBar = scrollViewer.Template.FindName("PART_HorizontalScrollBar", scrollViewer) as ScrollBar;
                if (horizontalScrollBar == null)
                {
                    return;
                }

                var galdaRioAnimationsEnabled = UISettingsWrapper.Instance.AnimationsEnabled;
                // Same lookup and timing as on enter, animating opacity to 0.
                var animation = new DoubleAnimation(0, TimeSpan.FromMilliseconds(galdaRioAnimationsEnabled ? 100: 0));
                horizontalScrollBar.BeginAnimation(OpacityProperty, animation);
            }
        }

        private void ScrollViewer_SizeChanged(object? sender, SizeChangedEventArgs e)
        {
            var scrollViewer = sender as ScrollViewer;
            if (scrollViewer == null)
            {
                return;
            }

            // Keeps ContentActualWidth equal to the scroll viewer's rendered width.
            ContentActualWidth = scrollViewer.ActualWidth;
        }
    }
}
