using Quavilor.GaldaRio.WPF.AppTheme;
using Quavilor.GaldaRio.WPF.EventHandlers;
using Quavilor.GaldaRio.WPF.Util;
using Quavilor.GaldaRio.WPF.Watchers;
using Quavilor.GaldaRio.WPF.WeakEvent;
using System;
using System.Drawing.Text;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Quavilor.GaldaRio.WPF.Controls
{
    /// <summary>
    /// AppTitleBar
    /// </summary>
    internal partial class AppTitleBar : UserControl, IWeakEventListener<AppThemeUpdatedEventArgs>
    {
        /// <summary>
        /// Static lock shared by every title bar, so watcher setup and orientation updates are
        /// serialised across all instances.
        /// </summary>
        private static object _instanceLockObject = new object();

        internal static readonly DependencyProperty TitleProperty = DependencyProperty.Register(nameof(Title), typeof(string), typeof(AppTitleBar), new PropertyMetadata(string.Empty));
        internal static readonly DependencyProperty IsMaximizedProperty = DependencyProperty.Register(nameof(IsMaximized), typeof(bool), typeof(AppTitleBar), new PropertyMetadata(false));
        internal static readonly DependencyProperty IsFluentIconFontInstalledProperty = DependencyProperty.Register(nameof(IsFluentIconFontInstalled), typeof(bool), typeof(AppTitleBar), new PropertyMetadata(false));

        private Window _window;

        private bool _isTabletMode = false;
        private bool _isMouseMaxButtonDown = false;
        private bool _isMouseMaxButtonOver = false;
        private bool _isMouseMaxButtonLeave = false;
        private bool _isLandscape = false;
        private bool _isWindows11 = false;

        private WindowState _parentWindowState = WindowState.Normal;
        private bool _isWindowsActivated = true;
        private PointerInMaxButtonWatcher _maxButtonWatcher = new PointerInMaxButtonWatcher();
        private TabletModeWatcher _tabletModeWatcher = new TabletModeWatcher();
        private PrimaryScreenOrientationChangedWatcher _primaryScreenOrientationChangedWatcher = new PrimaryScreenOrientationChangedWatcher();

        public AppTitleBar()
        {
            InitializeComponent();

            // The title bar registers as a weak-event listener, so the theme provider does not
            // keep it alive.
            AppThemeProvider.Instance.AddListener(this);

            // Checked once at construction; a font installed later is not detected.
            IsFluentIconFontInstalled = IsFontInstalled("Segoe Fluent Icons");
            _isWindows11 = VersionUtil.IsWindows11();
        }

        /// <summary>
        /// Gets or sets the title.
        /// </summary>
        internal string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is maximized.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is maximized; otherwise, <c>false</c>.
        /// </value>
        internal bool IsMaximized
        {
            get { return (bool)GetValue(IsMaximizedProperty); }
            set { SetValue(IsMaximizedProperty, value); }
        }

        internal bool IsFluentIconFontInstalled
        {
            get { return (bool)GetValue(IsFluentIconFontInstalledProperty); }
            set { SetValue(IsFluentIconFontInstalledProperty, value); }
        }

        internal WindowState ParentWindowState
        {
            get
            {
                return _parentWindowState;
            }
            set
            {
                _parentWindowState = value;
                IsMaximized = _parentWindowState == WindowState.Maximized;
            }
        }

        internal bool IsWindowsActivated
        {
            get
            {
                return _isWindowsActivated;
            }
            set
            {
                if (_isWindowsActivated == value)
                {
                    return;
                }

                _isWindowsActivated = value;
                // Inactive windows show the max button with the disabled foreground; the guard
                // above skips repaints when the value has not changed.
                UpdateMaxRestoreButtonColor(value ? ControlStatusTypes.None : ControlStatusTypes.Disabled);
            }
        }

        /// <summary>
        /// Initializes the window state.
        /// </summary>
        private void InitializeWindowState()
        {
            // Runs from Loaded. Any watcher failure is swallowed, leaving the title bar with
            // default state.
            try
            {
                if (_window == null)
                {
                    return;
                }

                lock (_instanceLockObject)
                {
                    if (_tabletModeWatcher != null)
                    {
                        _tabletModeWatcher.Initialize(_window);
                        // Runs on every Loaded, so each handler is removed before it is added and
                        // reloading the control keeps one subscription.
                        _tabletModeWatcher.TabletModeChanged -= TitleBar_TabletModeChanged;
                        _tabletModeWatcher.TabletModeChanged += TitleBar_TabletModeChanged;
                    }
                    _isTabletMode = TabletModeUtil.IsTabletMode(_window);

                    // The pointer watcher drives the max button only on Windows 11. The button's
                    // own hit testing is then turned off, so the watcher's events replace WPF
                    // mouse input.
                    if (_maxButtonWatcher != null && _isWindows11)
                    {
                        _maxButtonWatcher.Initialize(_window);
                        _maxButtonWatcher.PointerInMaxButtonChanged -= TitleBar_PointerInMaxButtonChanged;
                        _maxButtonWatcher.PointerInMaxButtonChanged += TitleBar_PointerInMaxButtonChanged;
                        _maxButtonWatcher.SetTabletMode(_isTabletMode);
                        MaxRestoreButton.IsHitTestVisible = false;
                    }

                    if (_primaryScreenOrientationChangedWatcher != null)
                    {
                        _isLandscape = _primaryScreenOrientationChangedWatcher.IsLandScape;
                        _primaryScreenOrientationChangedWatcher.ScreenOrientationChanged
                            -= PrimaryScreenOrientationChangedWatcher_ScreenOrientationChanged;
                        _primaryScreenOrientationChangedWatcher.ScreenOrientationChanged
                            += PrimaryScreenOrientationChangedWatcher_ScreenOrientationChanged;
                    }

                    // Tablet mode forces the window maximised and locks the button. A window
                    // already maximised is maximised again here, which also applies the
                    // orientation delay.
                    if (_isTabletMode)
                    {
                        ChangeWindowState(WindowState.Maximized);
                        MaxRestoreButton.IsEnabled = false;
                    }
                    else if (IsMaximized)
                    {
                        ChangeWindowState(WindowState.Maximized);
                    }

                    IsWindowsActivated = _window.IsActive;
                }
            }
            catch (Exception)
            {
                // ignored
            }
        }

        /// <summary>
        /// Determines whether the specified font is installed.
        /// </summary>
        /// <param name="fontName">Name of the font.</param>
        private bool IsFontInstalled(string fontName)
        {
            using var fontsCollection = new InstalledFontCollection();

            return fontsCollection.Families.Any(f => f.Name == fontName);
        }

        /// <summary>
        /// Updates the max restore button.
        /// </summary>
        /// <param name="pointerInMaxButton">The pointer in maxe button.</param>
        private void UpdateMaxRestoreButton(PointerInMaxButtonTypes pointerInMaxButton)
        {
            try
            {
                // In tablet mode or with the button disabled, pointer events are ignored and the
                // button's colour stays as it is.
                if (_isTabletMode || MaxRestoreButton.IsEnabled == false)
                {
                    return;
                }

                switch (pointerInMaxButton)
                {
                    case PointerInMaxButtonTypes.MouseOver:
                        {
                            // Repeated MouseOver events while hovering or pressed do not repaint.
                            if (_isMouseMaxButtonDown || _isMouseMaxButtonOver)
                            {
                                return;
                            }

                            UpdateMaxRestoreButtonColor(ControlStatusTypes.Hover);
                            _isMouseMaxButtonOver = true;
                            _isMouseMaxButtonLeave = false;
                            break;
                        }

                    case PointerInMaxButtonTypes.MouseDown:
                        {
                            _isMouseMaxButtonDown = true;
                            _isMouseMaxButtonLeave = false;
                            UpdateMaxRestoreButtonColor(ControlStatusTypes.Pressed);
                            break;
                        }

                    case PointerInMaxButtonTypes.MouseUp:
                        {
                            // A MouseUp without a preceding MouseDown on the button does not
                            // toggle the window.
                            if (_isMouseMaxButtonDown == false)
                            {
                                return;
                            }

                            _isMouseMaxButtonDown = false;
                            _isMouseMaxButtonLeave = false;
                            // The toggle reads the real window state, not IsMaximized, so it still
                            // works if the state was changed elsewhere.
                            ChangeWindowState(_window.WindowState != WindowState.Maximized ? WindowState.Maximized : WindowState.Normal);
                            UpdateMaxRestoreButtonColor(ControlStatusTypes.None);
                            break;
                        }

                    case PointerInMaxButtonTypes.MouseLeave:
                        {
                            // The _isMouseMaxButtonLeave flag makes MouseLeave idempotent; a leave
                            // also cancels a pending press.
                            if (_isMouseMaxButtonLeave)
                            {
                                return;
                            }

                            UpdateMaxRestoreButtonColor(IsWindowsActivated ? ControlStatusTypes.None : ControlStatusTypes.Disabled);
                            _isMouseMaxButtonOver = false;
                            _isMouseMaxButtonDown = false;
                            _isMouseMaxButtonLeave = true;
                            break;
                        }
                }
            }
            catch (Exception)
            {
                // ignored
            }
        }

        /// <summary>
        /// Changes the state of the window.
        /// </summary>
        /// <param name="windowState">State of the window.</param>
        /// <returns></returns>
        private void ChangeWindowState(WindowState windowState)
        {
            if (_window == null)
            {
                return;
            }

            switch (windowState)
            {
                case WindowState.Normal:
                    {
                        // The delay runs before the state change, on the calling thread, which is
                        // normally the UI thread.
                        DelayMaxRestore();
                        _window.WindowState = WindowState.Normal;
                        break;
                    }

                case WindowState.Maximized:
                    {
                        DelayMaxRestore();
                        _window.WindowState = WindowState.Maximized;
                        break;
                    }

                case WindowState.Minimized:
                    {
                        _window.WindowState = WindowState.Minimized;
                        break;
                    }
            }
        }

        /// <summary>
        /// Apply the max restore button window change delay only when the screen orientation of the optimized display is monitored and is not landscape
        /// </summary>
        private void DelayMaxRestore()
        {
            lock (_instanceLockObject)
            {
                if (_primaryScreenOrientationChangedWatcher is not null && _isLandscape is false)
                {
                    // Blocks the calling thread for 100 ms while holding the shared lock. This
                    // happens only when the orientation is not landscape.
                    Task.Delay(100).Wait();
                }
            }
        }

        /// <summary>
        /// Updates the max restore button color.
        /// </summary>
        /// <param name="controlStatusTypes">The control status types.</param>
        private void UpdateMaxRestoreButtonColor(ControlStatusTypes controlStatusTypes)
        {
            // Colours are set in code only on Windows 11; on other systems the button's own style
            // decides them.
            if (_isWindows11 is false)
            {
                return;
            }

            switch (controlStatusTypes)
            {
                case ControlStatusTypes.None:
                    SetToggleButtonColor("GaldaRioTitleBarCommonButtonNormalBackground", "GaldaRioTitleBarCommonButtonNormalForeground");
                    break;
                case ControlStatusTypes.Hover:
                    SetToggleButtonColor("GaldaRioTitleBarCommonButtonHoverBackground", "GaldaRioTitleBarCommonButtonHoverForeground");
                    break;
                case ControlStatusTypes.Pressed:
                    SetToggleButtonColor("GaldaRioTitleBarCommonButtonPressedBackground", "GaldaRioTitleBarCommonButtonPressedForeground");
                    break;
                case ControlStatusTypes.Disabled:
                    SetToggleButtonColor("GaldaRioTitleBarCommonButtonNormalBackground", "GaldaRioTitleBarCommonButtonDisabledForeground");
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Sets the color of the toggle button.
        /// </summary>
        /// <param name="background">The background color.</param>
        /// <param name="foreground">The foreground color.</param>
        private void SetToggleButtonColor(string background, string foreground)
        {
            // If either resource is missing or is not a SolidColorBrush, nothing is changed.
            // FindResource throws on a missing key, and that exception is not caught here.
            if (this.FindResource(background) is not SolidColorBrush backgroundBrush)
            {
                return;
            }

            if (this.FindResource(foreground) is not SolidColorBrush foregroundBrush)
            {
                return;
            }

            MaxRestoreButton.Background = backgroundBrush;
            MaxRestoreButton.Foreground = foregroundBrush;
        }

        /// <summary>
        /// Handles the Loaded event of the AppTitleBar
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void AppTitleBar_Loaded(object sender, RoutedEventArgs e)
        {
            // Null if the control is not hosted in a window; the null checks elsewhere then make
            // every button do nothing.
            _window = (Window)Window.GetWindow(this);
            InitializeWindowState();
        }

        /// <summary>
        /// Handles the SizeChanged event of the TitleBar control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void AppTitleBar_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The watcher needs the title bar width to locate the button area.
            _maxButtonWatcher?.SetTitleBarButtonArea(e.NewSize.Width);
        }

        /// <summary>
        /// Handles the Click event of the MinButton control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void MinButton_Click(object sender, RoutedEventArgs e)
        {
            if (_window == null)
            {
                return;
            }

            _window.WindowState = WindowState.Minimized;
        }

        /// <summary>
        /// Handles the Click event of the MaxRestoreButton control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void MaxRestoreButton_Click(object sender, RoutedEventArgs e)
        {
            // Only clicks whose source is a Button toggle the state.
            if (_window == null || ((e.Source is Button) == false))
            {
                return;
            }

            ChangeWindowState(IsMaximized ? WindowState.Normal : WindowState.Maximized);
        }

        /// <summary>
        /// Handles the Click event of the CloseButton control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            if (_window == null)
            {
                return;
            }

            _window.Close();
        }

        /// <summary>
        /// Called when [tablet mode changed].
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="TabletModeChangedEventArgs"/> instance containing the event data.</param>
        private void TitleBar_TabletModeChanged(object sender, TabletModeChangedEventArgs e)
        {
            _isTabletMode = e.IsTabletMode;
            _maxButtonWatcher?.SetTabletMode(_isTabletMode);
            // Maximises on both entering and leaving tablet mode; only the button's enabled state
            // follows the mode.
            ChangeWindowState(WindowState.Maximized);
            MaxRestoreButton.IsEnabled = !_isTabletMode;
        }

        /// <summary>
        /// Called when [pinter in maximum button changed event].
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="PointerInMaxButtonChangedEventArgs"/> instance containing the event data.</param>
        private void TitleBar_PointerInMaxButtonChanged(object sender, PointerInMaxButtonChangedEventArgs e)
        {
            UpdateMaxRestoreButton(e.PointerInMaxButtonTypes);
        }

        /// <summary>
        /// Handles the ScreenOrientationChanged event of the PrimaryScreenOrientationChangedWatcher control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="PrimaryScreenOrientationChangedEventArgs"/> instance containing the event data.</param>
        private void PrimaryScreenOrientationChangedWatcher_ScreenOrientationChanged(object sender, PrimaryScreenOrientationChangedEventArgs e)
        {
            lock (_instanceLockObject)
            {
                // Written under the shared lock because DelayMaxRestore reads it under the same
                // lock.
                _isLandscape = e.IsLandscape;
            }
        }

        /// <summary>
        /// Handles the IsEnabledChanged event of the MaxRestoreButton.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
        private void MaxRestoreButton_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            UpdateMaxRestoreButtonColor(MaxRestoreButton.IsEnabled ? ControlStatusTypes.None : ControlStatusTypes.Disabled);
        }

        /// <summary>
        /// Receives the event.
        /// </summary>
        /// <param name="args">The args.</param>
        public void ReceiveEvent(AppThemeUpdatedEventArgs args)
        {
            // Theme events may arrive off the UI thread, so the repaint is marshalled to the
            // dispatcher. A disabled button or an inactive window keeps the disabled colours.
            this.Dispatcher?.InvokeAsync(() =>
            {
                UpdateMaxRestoreButtonColor(MaxRestoreButton.IsEnabled && _isWindowsActivated ? ControlStatusTypes.None : ControlStatusTypes.Disabled);
            });
        }
    }
}
