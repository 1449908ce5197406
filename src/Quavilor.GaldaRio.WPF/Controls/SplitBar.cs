using Quavilor.GaldaRio.WPF.Controls.Enums;
using Quavilor.GaldaRio.WPF.Interfaces;
using Quavilor.GaldaRio.WPF.Util;
using System.Windows;
using System.Windows.Controls;

namespace Quavilor.GaldaRio.WPF.Controls {
    /// <summary>
    /// Grid splitter whose column width follows the window's breakpoint range.
    /// </summary>
    public class SplitBar : System.Windows.Controls.GridSplitter {
        /// <summary>
        /// The window whose breakpoint changes this splitter follows while it is loaded.
        /// </summary>
        private IWindowBreakpointRangeTypeProvider _windowBreakpointRangeTypeProvider;

        public SplitBar() {
            Loaded += SplitBar_Loaded;
            Unloaded += SplitBar_Unloaded;
        }

        private void UpdateWidth(WindowBreakpointRangeType windowBreakpointRange) {
            if (ResizeDirection == GridResizeDirection.Columns) {
                // Only column splitters resize: 12 in the Large range, 24 in every other range; row
                // splitters keep their width.
                Width = windowBreakpointRange == WindowBreakpointRangeType.Large ? 12 : 24;
            }
        }

        private void SplitBar_Loaded(object sender, RoutedEventArgs e) {
            // Runs on Loaded because the owning window is not known before the splitter is in the
            // tree.
            var window = Window.GetWindow(this);

            if (window == null) {
                return;
            }

            // Starts from the window's current width; only windows exposing the provider interface
            // update it later.
            UpdateWidth(WindowUtil.GetWindowBreakpointRangeType(window.ActualWidth));

            if (window is IWindowBreakpointRangeTypeProvider provider) {
                // Subscribed on each Loaded and removed on Unloaded, so a splitter loaded again
                // receives the event once and the window does not keep a removed splitter.
                provider.WindowBreakpointRangeTypeChanged += Window_WindowBreakpointRangeTypeChanged;
                _windowBreakpointRangeTypeProvider = provider;
            }
        }

        private void SplitBar_Unloaded(object sender, RoutedEventArgs e) {
            if (_windowBreakpointRangeTypeProvider != null) {
                _windowBreakpointRangeTypeProvider.WindowBreakpointRangeTypeChanged -= Window_WindowBreakpointRangeTypeChanged;
                _windowBreakpointRangeTypeProvider = null;
            }
        }

        private void Window_WindowBreakpointRangeTypeChanged(object sender, EventHandlers.WindowBreackpointRangeTypeChangedEventArgs e) {
            UpdateWidth(e.WindowBreakpointRangeType);
        }
    }
}
