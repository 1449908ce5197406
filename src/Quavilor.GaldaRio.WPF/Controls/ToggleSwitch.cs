/*
 * Wraps a templated toggle button and an inner switch visual, keeping the inner part's on state,
 * hover, pressed and accessibility text in step with this control. IsOn is the two-way state; each
 * change is pushed to the inner part and raises the tunnelling Toggled event. Template parts are
 * looked up in OnApplyTemplate, where mouse and click handlers are attached. Clicks on a Main-type
 * switch start the inner animation, whose completion is re-raised as AnimationCompleted. While
 * loaded in a window that reports breakpoint ranges, the control follows range changes to pick
 * wider or narrower paddings.
 */
using System;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Quavilor.GaldaRio.WPF.Controls.Enums;
using Quavilor.GaldaRio.WPF.EventHandlers;
using Quavilor.GaldaRio.WPF.Interfaces;
using Quavilor.GaldaRio.WPF.Util;

namespace Quavilor.GaldaRio.WPF.Controls
{
    public class ToggleSwitch : Control
    {
        // Fields
        private ToggleSwitchInner _toggleSwitchInner;
        /// <summary>
        /// Template part that receives clicks and mouse events; null until OnApplyTemplate finds
        /// it.
        /// </summary>
        private ToggleButton _mainToggleButton;
        /// <summary>
        /// Last IsOn value for which Toggled was raised or the template was applied; Toggled fires
        /// only when IsOn differs from it.
        /// </summary>
        private bool _isPrevOn;
        /// <summary>
        /// Window whose range-change event this control is subscribed to, kept so Unloaded can
        /// unsubscribe from the same object.
        /// </summary>
        private IWindowBreakpointRangeTypeProvider _windowBreakpointRangeTypeProvider;

        public ToggleSwitch()
        {
            Loaded += ToggleSwitch_Loaded;
            Unloaded += ToggleSwitch_Unloaded;
        }

        // RoutedEvents
        private static readonly RoutedEvent ToggledEvent = EventManager.RegisterRoutedEvent("Toggled",
                RoutingStrategy.Tunnel, typeof(RoutedEventHandler), typeof(ToggleSwitch));

        /// <summary>
        /// Toggled tunnels, so handlers on ancestors see it before handlers on this control.
        /// </summary>
        public event RoutedEventHandler Toggled
        {
            add { AddHandler(ToggledEvent, value); }
            remove { RemoveHandler(ToggledEvent, value); }
        }

        // DependencyProperties
        public static readonly DependencyProperty TypeProperty =
            DependencyProperty.Register("Type", typeof(ToggleSwitchType), typeof(ToggleSwitch),
                new PropertyMetadata(ToggleSwitchType.Default));

        /// <summary>
        /// Two-way by default, so a binding on IsOn is updated when the switch changes it.
        /// </summary>
        public static readonly DependencyProperty IsOnProperty =
            DependencyProperty.Register("IsOn", typeof(bool), typeof(ToggleSwitch), new FrameworkPropertyMetadata(
                default(bool), FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                new PropertyChangedCallback(IsOnPropertyChangedCallback)));

        public static readonly DependencyProperty IsContainerSelectedProperty =
                    DependencyProperty.Register("IsContainerSelected", typeof(bool), typeof(ToggleSwitch),
                         new PropertyMetadata(default(bool)));

        public static readonly DependencyProperty MainToggleSwitchLeftPaddingProperty =
            DependencyProperty.Register("MainToggleSwitchLeftPadding", typeof(Thickness), typeof(ToggleSwitch),
                new PropertyMetadata(new Thickness(24, 0, 0, 0)));

        public static readonly DependencyProperty MainToggleSwitchRightPaddingProperty =
            DependencyProperty.Register("MainToggleSwitchRightPadding", typeof(Thickness), typeof(ToggleSwitch),
                new PropertyMetadata(new Thickness(0, 0, 20, 0)));

        // Properties
        public ToggleSwitchType Type
        {
            get { return (ToggleSwitchType)GetValue(TypeProperty); }
            set { SetValue(TypeProperty, value); }
        }

        public bool IsOn
        {
            get { return (bool)GetValue(IsOnProperty); }
            set { SetValue(IsOnProperty, value); }
        }

        private static void IsOnPropertyChangedCallback(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            // Any exception from updating the inner part or from a Toggled handler is swallowed
            // here, so it does not propagate out of the property set.
            try
            {
                if (obj is ToggleSwitch toggleSwitch)
                {
                    toggleSwitch.OnIsOnChanged();
                }
            }
            catch (Exception)
            {
            }
        }

        private void OnIsOnChanged()
        {
            // Before the template is applied there is no inner part; OnApplyTemplate copies IsOn
            // to it later.
            if (_toggleSwitchInner != null)
            {
                _toggleSwitchInner.IsOn = IsOn;
            }

            if (_isPrevOn != IsOn)
            {
                RaiseEvent(new RoutedEventArgs(ToggledEvent, this));
                _isPrevOn = IsOn;
            }
        }

        public bool IsContainerSelected
        {
            get { return (bool)GetValue(IsContainerSelectedProperty); }
            set { SetValue(IsContainerSelectedProperty, value); }
        }

        internal Thickness MainToggleSwitchLeftPadding
        {
            get { return (Thickness)GetValue(MainToggleSwitchLeftPaddingProperty); }
            set { SetValue(MainToggleSwitchLeftPaddingProperty, value); }
        }

        internal Thickness MainToggleSwitchRightPadding
        {
            get { return (Thickness)GetValue(MainToggleSwitchRightPaddingProperty); }
            set { SetValue(MainToggleSwitchRightPaddingProperty, value); }
        }


        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Takes the current IsOn as the baseline that the next change is compared against.
            _isPrevOn = IsOn;
            _mainToggleButton = Template.FindName("mainToggleButton", this) as ToggleButton;
            // The inner part's name depends on Type: the enum's default value selects
            // defaultToggleSwitch, and any other value selects mainToggleSwitchInner.
            _toggleSwitchInner = Template.FindName(Type == default(ToggleSwitchType) ? "defaultToggleSwitch" : "mainToggleSwitchInner", this)
                as ToggleSwitchInner;

            // Mouse and click handlers are attached only when both parts exist, so a template
            // missing either gets no hover, pressed or click-animation updates.
            if (_mainToggleButton != null && _toggleSwitchInner != null)
            {
                _mainToggleButton.Click += mainToggleButton_Click;
                _mainToggleButton.PreviewMouseLeftButtonDown += MainToggleButton_PreviewMouseLeftButtonDown;
                _mainToggleButton.PreviewMouseLeftButtonUp += MainToggleButton_PreviewMouseLeftButtonUp;
                _mainToggleButton.MouseEnter += MainToggleButton_MouseEnter;
                _mainToggleButton.MouseLeave += MainToggleButton_MouseLeave;
                _toggleSwitchInner.IsOn = IsOn;
            }

            SetNarrator();

            if (_toggleSwitchInner != null)
            {
                _toggleSwitchInner.AnimationCompleted += ToggleSwitchInner_AnimationCompleted;
            }
        }

        /// <summary>
        /// Use for Narrator
        /// </summary>
        private void SetNarrator()
        {
            // Name and help text are copied once per template application, so values set on this
            // control later are not passed on.
            if (_toggleSwitchInner != null)
            {
                _toggleSwitchInner.AutomationPropertiesName = AutomationProperties.GetName(this);
                _toggleSwitchInner.AutomationPropertiesHelpText = AutomationProperties.GetHelpText(this);
            }
        }

        /// <summary>
        /// Any range above the enum's default value uses 24 left and 20 right; the default value
        /// uses 16 and 14. The wider values are also the properties' defaults, so without a
        /// providing window the wider padding stays.
        /// </summary>
        private void UpdateMainToggleSwitchPadding(WindowBreakpointRangeType windowBreakpointRangeType)
        {
            MainToggleSwitchLeftPadding = windowBreakpointRangeType > default(WindowBreakpointRangeType) ? new Thickness(24, 0, 0, 0) : new Thickness(16, 0, 0, 0);
            MainToggleSwitchRightPadding = windowBreakpointRangeType > default(WindowBreakpointRangeType) ? new Thickness(0, 0, 20, 0) : new Thickness(0, 0, 14, 0);
        }

        private void mainToggleButton_Click(object sender, RoutedEventArgs e)
        {
            if (_mainToggleButton == null)
            {
                return;
            }

            // Only Main-type switches animate on click; IsOn is passed as it reads when the Click
            // handler runs.
            if (Type == ToggleSwitchType.Main
                    && _toggleSwitchInner != null)
            {
                _toggleSwitchInner.StartAnimation(IsOn);
            }
        }

        private void ToggleSwitch_Loaded(object sender, RoutedEventArgs e)
        {
            // Only a window implementing the provider interface supplies ranges; otherwise the
            // padding stays as it is.
            if (!(Window.GetWindow(this) is IWindowBreakpointRangeTypeProvider windowBreakpointRangeTypeProvider))
            {
                return;
            }

            // Subscribes on every Loaded and unsubscribes on Unloaded, so a switch that is loaded
            // again keeps one subscription and the window does not keep a removed switch.
            windowBreakpointRangeTypeProvider.WindowBreakpointRangeTypeChanged += ToggleSwitch_WindowBreakpointRangeTypeChanged;
            _windowBreakpointRangeTypeProvider = windowBreakpointRangeTypeProvider;

            // Applies the current range at once rather than waiting for the next change event.
            UpdateMainToggleSwitchPadding(WindowUtil.GetWindowBreakpointRangeType(this));
        }

        private void ToggleSwitch_Unloaded(object sender, RoutedEventArgs e)
        {
            // Null when Loaded found no provider, or after an earlier Unloaded.
            if (_windowBreakpointRangeTypeProvider != null)
            {
                _windowBreakpointRangeTypeProvider.WindowBreakpointRangeTypeChanged -= ToggleSwitch_WindowBreakpointRangeTypeChanged;
                _windowBreakpointRangeTypeProvider = null;
            }
        }

        private void ToggleSwitch_WindowBreakpointRangeTypeChanged(object sender, WindowBreackpointRangeTypeChangedEventArgs e)
        {
            UpdateMainToggleSwitchPadding(e.WindowBreakpointRangeType);
        }

        /// <summary>
        /// Re-raises the inner part's completion with this control as sender.
        /// </summary>
        private void ToggleSwitchInner_AnimationCompleted(object sender, EventArgs e)
        {
            AnimationCompleted?.Invoke(this, e);
        }

        public event EventHandler AnimationCompleted;

        private void MainToggleButton_MouseLeave(object sender, MouseEventArgs e)
        {
            if (_toggleSwitchInner != null)
            {
                _toggleSwitchInner.IsHover = false;
            }
        }

        private void MainToggleButton_MouseEnter(object sender, MouseEventArgs e)
        {
            if (_toggleSwitchInner != null)
            {
                _toggleSwitchInner.IsHover = true;
            }
        }

        private void MainToggleButton_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (_toggleSwitchInner != null)
            {
                _toggleSwitchInner.IsPressed = false;
            }
        }

        /// <summary>
        /// Preview handlers set the inner pressed state before the button itself handles the mouse
        /// button.
        /// </summary>
        private void MainToggleButton_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (_toggleSwitchInner != null)
            {
                _toggleSwitchInner.IsPressed = true;
            }
        }
    }
}
