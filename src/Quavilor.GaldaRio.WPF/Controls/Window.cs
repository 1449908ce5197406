/*
 * A custom WPF window that loads its own style, keeps an app title bar in step with the window,
 * and sets the maximized bottom border height by DPI. It also reports when the width moves into
 * another breakpoint range. The constructor applies the style and subscribes all handlers. Loaded
 * then finds the title bar in the template, copies the current title and maximized state to it,
 * sets the border height and records the starting range. The state, activation and title handlers
 * only forward values once that title bar reference is set.
 */
using Quavilor.GaldaRio.WPF.Controls.Enums;
using Quavilor.GaldaRio.WPF.EventHandlers;
using Quavilor.GaldaRio.WPF.Interfaces;
using Quavilor.GaldaRio.WPF.Util;
using System;
using System.Windows;
using System.Windows.Media;

namespace Quavilor.GaldaRio.WPF.Controls
{
    public class Window : System.Windows.Window, IWindowBreakpointRangeTypeProvider
    {
        /// <summary>
        /// Raised from SizeChanged with only the new range type.
        /// </summary>
        public event WindowBreakpointRangeTypeChangedEventHandler WindowBreakpointRangeTypeChanged;
        /// <summary>
        /// This hides the base Title; writes through the base type or bindings skip the title bar
        /// update.
        /// </summary>
        public string Title
        {
            get
            {
                return (string)GetValue(TitleProperty);
            }
            set
            {
                SetValue(TitleProperty, value);

                if (_appTitleBar != null)
                {
                    _appTitleBar.Title = value;
                }
            }
        }

        /// <summary>
        /// The 8.0 default holds until Loaded replaces it with a DPI-based value.
        /// </summary>
        internal static readonly DependencyProperty MaximizedBottomBorderHeightProperty =
            DependencyProperty.Register("MaximizedBottomBorderHeight", typeof(double), typeof(Window),
                new PropertyMetadata(8.0d));

        internal double MaximizedBottomBorderHeight
        {
            get { return (double)GetValue(MaximizedBottomBorderHeightProperty); }
            set { SetValue(MaximizedBottomBorderHeightProperty, value); }
        }

        /// <summary>
        /// Until Loaded sets it, this holds the enum's default value, and SizeChanged compares
        /// against that.
        /// </summary>
        private WindowBreakpointRangeType _curWindowBreakpointRangeType;

        /// <summary>
        /// Stays null if the template has no element of that name; every handler checks for null
        /// before using it.
        /// </summary>
        private AppTitleBar _appTitleBar;
        public Window() : base()
        {
            ApplyWindowStyle();
            Loaded += Window_Loaded;
            StateChanged += Window_StateChanged;
            Activated += Window_Activated;
            Deactivated += Window_Deactivated;
            SizeChanged += Window_SizeChanged;
        }

        /// <summary>
        /// If the dictionary has no "WindowStyle" entry, or it is not a Style, the window keeps its
        /// current style.
        /// </summary>
        private void ApplyWindowStyle()
        {
            var uri = new Uri("/Quavilor.GaldaRio.WPF;component/Controls/WindowResources.xaml",
                UriKind.RelativeOrAbsolute);

            var res = new ResourceDictionary { Source = uri };
            var style = res["WindowStyle"] as Style;

            if (style != null)
            {
                this.Style = style;
            }
        }

        /// <summary>
        /// Only the horizontal scale factor is used; for example, 144 DPI gives 1.5.
        /// </summary>
        private double GetCurrentDPI()
        {
            var dpi = VisualTreeHelper.GetDpi(this);
            return dpi.DpiScaleX;
        }

        /// <summary>
        /// For example, a scale of 1.25 takes the second branch and gives 7. This runs only on
        /// Loaded, so a later DPI change leaves the height as it was.
        /// </summary>
        private void SetMaximizedBottomBorderHeight()
        {
            double dpi = GetCurrentDPI();
            // At scale 1.0 the height is 6, up to 1.5 it is 7, and above that it is 8.
            if (dpi <= 1.0)
                MaximizedBottomBorderHeight = 6.0d;
            else if (dpi > 1.0 && dpi <= 1.5)
                MaximizedBottomBorderHeight = 7.0d;
            else
                MaximizedBottomBorderHeight = 8.0d;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            WindowUtil.SetRoundedCorner(this);

            // The title bar exists only after the template is applied, so it is looked up on
            // Loaded; handlers before this do nothing.
            _appTitleBar = (AppTitleBar)Template.FindName("AppTitleBar", this);

            if (_appTitleBar != null)
            {
                // Copies any title set before Loaded, which the setter could not forward then.
                _appTitleBar.Title = Title;
                _appTitleBar.IsMaximized = WindowState == WindowState.Maximized;
            }

            SetMaximizedBottomBorderHeight();

            // Records the starting range without raising the event; only later size changes
            // notify.
            _curWindowBreakpointRangeType = WindowUtil.GetWindowBreakpointRangeType(ActualWidth);
        }

        private void Window_StateChanged(object sender, EventArgs e)
        {
            if (_appTitleBar != null)
            {
                // IsMaximized is set only on Loaded; later maximize and restore changes reach the
                // title bar through this state.
                _appTitleBar.ParentWindowState = WindowState;
            }
        }

        private void Window_Activated(object sender, EventArgs e)
        {
            if (_appTitleBar != null)
            {
                // Activated and Deactivated both read IsActive, so the title bar gets the window's
                // current activation state.
                _appTitleBar.IsWindowsActivated = IsActive;
            }
        }

        private void Window_Deactivated(object sender, EventArgs e)
        {
            if (_appTitleBar != null)
            {
                _appTitleBar.IsWindowsActivated = IsActive;
            }
        }

        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Raises the event only when the width crosses into another range, not on every
            // resize.
            WindowBreakpointRangeType newWindowBreakpointRangeType = WindowUtil.GetWindowBreakpointRangeType(e.NewSize.Width);

            if (_curWindowBreakpointRangeType != newWindowBreakpointRangeType)
            {
                WindowBreakpointRangeTypeChanged?.Invoke(this,
                    new WindowBreackpointRangeTypeChangedEventArgs(newWindowBreakpointRangeType));

                // The range is stored after the handlers run, so if a handler throws, the old
                // range stays and the next resize raises the event again.
                _curWindowBreakpointRangeType = newWindowBreakpointRangeType;
            }
        }
    }
}
