/*
 * Implements the track and thumb of a toggle switch on top of Slider. The range is fixed at 0 to
 * 4, and IsOn maps to the two ends of that range. Value snaps to Maximum or Minimum after a click,
 * the Space key, a drag or an automation toggle. Clicks and drags are told apart by IsPressed,
 * IsPressedThumb and _isDragStarted: a click flips IsOn through SetToggled, while a drag sets IsOn
 * from the half of the track where the thumb stops. Storyboards come from a resource dictionary
 * loaded at construction, and _animations records which ones were started so RemoveAllAnimations
 * can remove them before Value is set directly.
 */
using Quavilor.GaldaRio.WPF.AppTheme;
using Quavilor.GaldaRio.WPF.AttachedProperties;
using Quavilor.GaldaRio.WPF.Util;
using Quavilor.GaldaRio.WPF.WeakEvent;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace Quavilor.GaldaRio.WPF.Controls
{
    /// <summary>
    /// Do not remove the Internal Access Modifier because the class is referenced by Quavilor.GaldaRio.WPF.ContactLog.Controls.
    /// This class is managed by ToggleSwitch.
    /// </summary>
    internal class ToggleSwitchInner : System.Windows.Controls.Slider, IWeakEventListener<AppThemeUpdatedEventArgs>
    {
        /// <summary>
        /// Level is Value rounded, so it runs from 0 to 4, and IsThumbMoving is true only for 1, 2
        /// and 3.
        /// </summary>
        private const double _sliderMinValue = 0.0;
        private const double _sliderMaxValue = 4.0;
        /// <summary>
        /// Uses Tunnel routing and is raised from the IsOn setter after the new value is stored.
        /// </summary>
        private static readonly RoutedEvent ToggledEvent = EventManager.RegisterRoutedEvent("Toggled", RoutingStrategy.Tunnel, typeof(RoutedEventHandler), typeof(ToggleSwitchInner));

        /// <summary>
        /// Do not remove the Internal Access Modifier because the class is referenced by Quavilor.GaldaRio.WPF.ContactLog.Controls.
        /// </summary>
        internal EventHandler AnimationCompleted;
        internal event RoutedEventHandler Toggled
        {
            add { this.AddHandler(ToggledEvent, value); }
            remove { this.RemoveHandler(ToggledEvent, value); }
        }

        /// <summary>
        /// Both strings are passed to the automation peer when it is first created. Changes made
        /// after that are not seen by that peer.
        /// </summary>
        internal string AutomationPropertiesName = string.Empty;
        internal string AutomationPropertiesHelpText = string.Empty;
        /// <summary>
        /// Two-way by default. The changed callback snaps Value to an end of the range unless a
        /// press is in progress.
        /// </summary>
        public static readonly DependencyProperty IsOnProperty =
            DependencyProperty.Register("IsOn", typeof(bool), typeof(ToggleSwitchInner), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, new PropertyChangedCallback(IsOnPropertyChangedCallback)));

        public static readonly DependencyProperty IsContainerSelectedProperty =
            DependencyProperty.Register(nameof(IsContainerSelected), typeof(bool), typeof(ToggleSwitchInner), new PropertyMetadata(false));

        /// <summary>
        /// Do not remove the Internal Access Modifier because the class is referenced by Quavilor.GaldaRio.WPF.ContactLog.Controls.
        /// </summary>
        internal static readonly DependencyProperty IsHoverProperty =
            DependencyProperty.Register("IsHover", typeof(bool), typeof(ToggleSwitchInner), new PropertyMetadata(false));

        /// <summary>
        /// Do not remove the Internal Access Modifier because the class is referenced by Quavilor.GaldaRio.WPF.ContactLog.Controls.
        /// </summary>
        internal static readonly DependencyProperty IsPressedProperty =
            DependencyProperty.Register("IsPressed", typeof(bool), typeof(ToggleSwitchInner), new PropertyMetadata(false));

        /// <summary>
        /// Do not remove the Internal Access Modifier because the class is referenced by Quavilor.GaldaRio.WPF.ContactLog.Controls.
        /// </summary>
        internal static readonly DependencyProperty IsPressedThumbProperty =
            DependencyProperty.Register("IsPressedThumb", typeof(bool), typeof(ToggleSwitchInner), new PropertyMetadata(false));

        /// <summary>
        /// Do not remove the Internal Access Modifier because the class is referenced by Quavilor.GaldaRio.WPF.ContactLog.Controls.
        /// </summary>
        internal static readonly DependencyProperty LevelProperty = DependencyProperty.Register("Level", typeof(int), typeof(ToggleSwitchInner), new PropertyMetadata(0));
        internal static readonly DependencyProperty IsThumbMovingProperty =
            DependencyProperty.Register("IsThumbMoving", typeof(bool), typeof(ToggleSwitchInner), new PropertyMetadata(false));

        /// <summary>
        /// The setter compares against _prevIsOn rather than the property, so a value equal to the
        /// last recorded state raises no Toggled event and no automation notification. Bindings and
        /// SetValue write IsOnProperty directly and bypass this setter, so they reach only
        /// OnIsOnChanged.
        /// </summary>
        public bool IsOn
        {
            get { return (bool)GetValue(IsOnProperty); }
            set
            {
                if (value == _prevIsOn) { return; }

                SetValue(IsOnProperty, value);
                RaiseEvent(new RoutedEventArgs(ToggledEvent, this));

                if (_toggleSwitachAutomationPeer != null)
                {
                    // The peer reports the old and new state. The old state is the opposite of value,
                    // since an equal value returned above; the property callback may already have
                    // set _prevIsOn to value.
                    _toggleSwitachAutomationPeer.RaisePropertyChangedEvent(TogglePatternIdentifiers.ToggleStateProperty, GetToggleState(!value), GetToggleState(value));
                }

                // Recorded last, so the next set is compared against this state.
                _prevIsOn = value;
            }
        }

        /// <summary>
        /// Any exception thrown while updating the thumb is caught and dropped, so the IsOn change
        /// itself stands.
        /// </summary>
        private static void IsOnPropertyChangedCallback(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            try
            {
                var switchInner = obj as ToggleSwitchInner;

                switchInner?.OnIsOnChanged();
            }
            catch (Exception)
            {
            }
        }

        private void OnIsOnChanged()
        {
            // During a mouse press the release handlers decide where the thumb ends up. A change
            // made by SetToggled from the track release, or by OnThumbDragCompleted, therefore
            // does not snap Value here.
            if (IsPressedThumb || IsPressed)
            {
                return;
            }

            // Keeps _prevIsOn in step for changes that did not go through the setter, so the
            // setter's equality check compares against the real state.
            if (IsOn != _prevIsOn)
            {
                _prevIsOn = IsOn;
            }

            // A running animation overrides a local value, so animations are removed first;
            // otherwise the assignment below would not show.
            RemoveAllAnimations();
            Value = IsOn ? Maximum : Minimum;
        }

        public bool IsContainerSelected
        {
            get { return (bool)GetValue(IsContainerSelectedProperty); }
            set { SetValue(IsContainerSelectedProperty, value); }
        }

        internal bool IsHover
        {
            get { return (bool)GetValue(IsHoverProperty); }
            set { SetValue(IsHoverProperty, value); }
        }

        /// <summary>
        /// Found lazily by a depth-first search of the visual tree and then cached. While it is
        /// still null, every read searches again, until the template has produced a Thumb.
        /// </summary>
        private Thumb Thumb
        {
            get { return _thumb ?? (_thumb = GetThumb(this)); }
        }

        internal bool IsPressed
        {
            get { return (bool)GetValue(IsPressedProperty); }
            set { SetValue(IsPressedProperty, value); }
        }

        internal bool IsPressedThumb
        {
            get { return (bool)GetValue(IsPressedThumbProperty); }
            set { SetValue(IsPressedThumbProperty, value); }
        }

        internal int Level
        {
            get { return (int)GetValue(LevelProperty); }
            set { SetValue(LevelProperty, value); }
        }

        internal bool IsThumbMoving
        {
            get { return (bool)GetValue(IsThumbMovingProperty); }
            set { SetValue(IsThumbMovingProperty, value); }
        }

        /// <summary>
        /// Updated on Loaded and by the peer's Toggle; other IsOn changes leave it as it was.
        /// </summary>
        internal System.Windows.Automation.ToggleState ToggleState;

        private ResourceDictionary _resourceDictionary;
        private bool _prevIsOn;
        private ToggleSwitchAutomationPeer _toggleSwitachAutomationPeer;

        private bool _isDragStarted;
        private double _prevValue;

        /// <summary>
        /// Maps storyboard names to whether they were started and not yet removed. Entries are
        /// never deleted, only set back to false.
        /// </summary>
        private Dictionary<string, bool> _animations = new Dictionary<string, bool>();

        /// <summary>
        /// These flags make sure each Completed handler is attached only once, since StartAnimation
        /// can run many times for the same storyboard.
        /// </summary>
        private bool _isSwitchOnAnimationCompletedAttached = false;
        private bool _isSwitchOffAnimationCompletedAttached = false;

        private Thumb _thumb;

        public ToggleSwitchInner() : base()
        {
            InitToggleSwitchInner();
        }

        /// <summary>
        /// Starts only the switch animation that matches the current state, so a newStatus that
        /// disagrees with IsOn is ignored. Nothing runs when animations are turned off.
        /// </summary>
        internal void StartAnimation(bool newStatus)
        {
            if (!UISettingsWrapper.Instance.AnimationsEnabled)
            {
                return;
            }

            if (newStatus != IsOn)
            {
                return;
            }

            if (IsOn)
            {
                StartAnimation("SwitchOnAnimation");
            }
            else
            {
                StartAnimation("SwitchOffAnimation");
            }
        }

        /// <summary>
        /// Creates the peer once and reuses it. The IsOn setter notifies only this cached peer, so
        /// no notifications are sent before automation first asks for a peer.
        /// </summary>
        protected override System.Windows.Automation.Peers.AutomationPeer OnCreateAutomationPeer()
        {
            if (_toggleSwitachAutomationPeer == null)
            {
                _toggleSwitachAutomationPeer = new ToggleSwitchAutomationPeer(this, AutomationPropertiesName, AutomationPropertiesHelpText);
            }

            return _toggleSwitachAutomationPeer;
        }

        /// <summary>
        /// Any left press on the control counts as a press. _prevValue stores Value at press time
        /// so IsThumbDragStarted can measure how far the thumb has moved since then.
        /// </summary>
        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseLeftButtonDown(e);

            IsPressed = true;
            _prevValue = Value;

            StartAnimation("ThumbPressedAnimation", true);
        }

        /// <summary>
        /// A drag is flagged only once movement passes both checks in IsThumbDragStarted. Until
        /// then, a press on the thumb is still treated as a click.
        /// </summary>
        protected override void OnThumbDragDelta(DragDeltaEventArgs e)
        {
            base.OnThumbDragDelta(e);

            if (_isDragStarted)
            {
                return;
            }

            if (!IsThumbDragStarted(e))
            {
                return;
            }

            _isDragStarted = true;
        }

        /// <summary>
        /// Handles a click on the track outside the thumb. A thumb press is left to
        /// Thumb_PreviewMouseLeftButtonUp or OnThumbDragCompleted, and a release without a press
        /// here does nothing.
        /// </summary>
        protected override void OnPreviewMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseLeftButtonUp(e);

            // Runs on every release, on the thumb or the track, before the checks below.
            StartAnimation("ThumbReleaseAnimation", true);

            if (!IsPressed || IsPressedThumb)
            {
                return;
            }

            RemoveAllAnimations();

            SetToggled();
            IsPressed = false;
        }

        protected override void OnThumbDragCompleted(DragCompletedEventArgs e)
        {
            base.OnThumbDragCompleted(e);

            if (!_isDragStarted)
            {
                return;
            }

            // Snaps by the midpoint of the track. With the range 0 to 4 the midpoint is 2, so a
            // drag released at Value 2.0 turns the switch on and one released at 1.9 turns it off.
            // IsPressedThumb is still true at this point, so OnIsOnChanged returns early and the
            // code below moves Value instead.
            IsOn = Value >= (Maximum + Minimum) / 2.0;
            if (!UISettingsWrapper.Instance.AnimationsEnabled)
            {
                Value = IsOn ? Maximum : Minimum;
            }
            else
            {
                StartThumbCompleteAnimation();
            }

            // These flags are cleared only after IsOn has been decided, so the next release on the
            // thumb is treated as a click again.
            _isDragStarted = false;
            IsPressedThumb = false;
            IsPressed = false;
        }

        protected override void OnValueChanged(double oldValue, double newValue)
        {
            base.OnValueChanged(oldValue, newValue);

            // As the highcontrast mode does not support SnapsToDevicePixels, minute changes in Level are ignored. This do not occur other AppThemes.
            if (IsContainerSelected && HighContrastHelper.IsHighContrast())
            {
                return;
            }

            // Rounds to the nearest whole number: 2.6 gives 3, and with the default midpoint
            // rounding 2.5 gives 2.
            Level = (int)Math.Round(newValue);
            // True only strictly inside the range, so only for Level 1 to 3 when the range is 0 to
            // 4.
            IsThumbMoving = Level > Minimum && Level < Maximum;
        }

        private void InitToggleSwitchInner()
        {
            // Sets the high-contrast flag now and registers for theme updates, which ReceiveEvent
            // applies later.
            HighContrastProperties.SetIsHighContrast(this, AppThemeProvider.Instance.AppTheme == AppThemes.HighContrast);
            AppThemeProvider.Instance.AddListener(this);

            Minimum = _sliderMinValue;
            Maximum = _sliderMaxValue;

            string uri = "/Quavilor.GaldaRio.WPF;component/Controls/ToggleSwitchInnerResources.xaml";
            // Storyboards are looked up by name in this dictionary. A missing entry, or one that
            // is not a Storyboard, makes StartAnimation and RemoveAnimation do nothing.
            _resourceDictionary = (ResourceDictionary)Application.LoadComponent(new Uri(uri, UriKind.Relative));
            Loaded += ToggleSwitchInner_Loaded;
            PreviewKeyDown += ToggleSwitchInner_PreviewKeyDown;
            PreviewKeyUp += ToggleSwitchInner_PreviewKeyUp;
        }

        /// <summary>
        /// Flips IsOn through the setter, so Toggled and the automation notification are raised. It
        /// then starts the matching switch storyboard on the control and the template storyboard on
        /// the template. With animations turned off, both StartAnimation calls return early and
        /// Value is snapped directly instead.
        /// </summary>
        private void SetToggled()
        {
            IsOn = !IsOn;

            if (IsOn)
            {
                StartAnimation("SwitchOnAnimation");
                StartAnimation("SwitchOnTemplateAnimation", true);
            }
            else
            {
                StartAnimation("SwitchOffAnimation");
                StartAnimation("SwitchOffTemplateAnimation", true);
            }

            if (!UISettingsWrapper.Instance.AnimationsEnabled)
            {
                Value = IsOn ? Maximum : Minimum;
            }
        }

        /// <summary>
        /// The name is recorded as running before Begin, so RemoveAllAnimations later knows to
        /// remove it. Both Begin overloads are called with isControllable true, which Remove needs
        /// in order to stop them.
        /// </summary>
        private void StartAnimation(string animationName, bool isTemplate = false)
        {
            if (!UISettingsWrapper.Instance.AnimationsEnabled)
            {
                return;
            }

            if (!_resourceDictionary.Contains(animationName))
            {
                return;
            }

            if (!(_resourceDictionary[animationName] is Storyboard storyboard))
            {
                return;
            }

            _animations[animationName] = true;

            if (!isTemplate)
            {
                // The Completed handlers compare the finished storyboard with the current IsOn
                // before raising AnimationCompleted.
                if (animationName == "SwitchOnAnimation" && !_isSwitchOnAnimationCompletedAttached)
                {
                    storyboard.Completed += SwitchOnAnimation_Completed;
                    _isSwitchOnAnimationCompletedAttached = true;
                }
                else if (animationName == "SwitchOffAnimation" && !_isSwitchOffAnimationCompletedAttached)
                {
                    storyboard.Completed += SwitchOffAnimation_Completed;
                    _isSwitchOffAnimationCompletedAttached = true;
                }
                storyboard.Begin(this, true);
            }
            else
            {
                storyboard.Begin(this, Template, true);
            }
        }

        private void StartThumbCompleteAnimation()
        {
            if (!UISettingsWrapper.Instance.AnimationsEnabled)
            {
                return;
            }

            if (Thumb == null)
            {
                return;
            }

            // The thumb travels to the end that matches the IsOn value just decided by
            // OnThumbDragCompleted.
            double targetValue = IsOn ? Maximum : Minimum;

            DoubleAnimation valueAnimation = new DoubleAnimation
            {
                From = Value,
                To = targetValue,
            };

            // The duration scales with distance at 0.06 seconds per unit: from Value 3.2 to 4
            // takes 0.048 seconds, and a full travel from 0 to 4 takes 0.24 seconds.
            var duration = TimeSpan.FromSeconds(0.06 * Math.Abs(Value - targetValue));

            valueAnimation.AccelerationRatio = 1;
            valueAnimation.AutoReverse = false;
            valueAnimation.Duration = new Duration(duration);
            valueAnimation.Completed += ThumbCompleteAnimationCompleted;
            DoubleAnimationUsingKeyFrames thumbSizeAnimation = new DoubleAnimationUsingKeyFrames();
            // The thumb size stays at 12 for the whole travel, and the frame at the same end time
            // then sets it to 14.
            thumbSizeAnimation.KeyFrames.Add(new SplineDoubleKeyFrame(12, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(0))));
            thumbSizeAnimation.KeyFrames.Add(new SplineDoubleKeyFrame(12, KeyTime.FromTimeSpan(duration), new KeySpline(0.22, 0.25, 0f, 1)));

            thumbSizeAnimation.KeyFrames.Add(new SplineDoubleKeyFrame(14, KeyTime.FromTimeSpan(duration)));
            thumbSizeAnimation.Duration = new Duration(duration);
            thumbSizeAnimation.AutoReverse = false;

            BeginAnimation(RangeBase.ValueProperty, valueAnimation);
            Thumb.BeginAnimation(WidthProperty, thumbSizeAnimation);
            Thumb.BeginAnimation(HeightProperty, thumbSizeAnimation);
        }

        /// <summary>
        /// If IsOn changed while the value animation was running, Value can end at the wrong end of
        /// the range, for example with IsOn true and Value at Minimum. Only that case is corrected,
        /// by clearing the animations and snapping Value.
        /// </summary>
        private void ThumbCompleteAnimationCompleted(object sender, EventArgs e)
        {
            if (IsOn && Value == Minimum || !IsOn && Value == Maximum)
            {
                RemoveAllAnimations();
                Value = IsOn ? Maximum : Minimum;
            }
        }

        private void RemoveAllAnimations()
        {
            // The drag's thumb animation holds Value too, and it is not among the storyboards.
            BeginAnimation(RangeBase.ValueProperty, null);

            if (_animations.Count == 0)
            {
                return;
            }

            // ToList copies the entries before RemoveAnimation writes to the dictionary inside the
            // loop.
            _animations.ToList().ForEach(animation =>
            {
                RemoveAnimation(animation.Key);
            });
        }

        /// <summary>
        /// Removes only storyboards still marked as running, and clears the mark before removing
        /// them. A name missing from the dictionary, or an entry that is not a Storyboard, leaves
        /// nothing to remove.
        /// </summary>
        private void RemoveAnimation(string animationName)
        {
            if (!_resourceDictionary.Contains(animationName))
            {
                return;
            }

            if (_animations.ContainsKey(animationName) && _animations[animationName])
            {
                _animations[animationName] = false;

                if (!(_resourceDictionary[animationName] is Storyboard storyboard))
                {
                    return;
                }

                storyboard.Remove(this);
            }
        }

        private ToggleState GetToggleState(bool isOn)
        {
            return !isOn ? ToggleState.Off : ToggleState.On;
        }

        /// <summary>
        /// Searches depth-first, taking children in index order, and the control itself counts if
        /// it is a Thumb. Returns null when no Thumb is in the visual tree yet.
        /// </summary>
        private Thumb GetThumb(DependencyObject root)
        {
            if (root is Thumb)
            {
                return root as Thumb;
            }

            for (int index = 0; index < VisualTreeHelper.GetChildrenCount(root); index++)
            {
                var child = VisualTreeHelper.GetChild(root, index);
                var thumb = GetThumb(child);

                if (thumb != null)
                {
                    return thumb;
                }
            }

            return null;
        }

        private bool IsThumbDragStarted(DragDeltaEventArgs e)
        {
            // Both checks must hold. The pointer must have moved horizontally by at least the
            // threshold, and Value must have moved at least half a unit from where the press
            // began, for example from 0 to 0.5.
            if (Math.Abs(e.HorizontalChange) >= GetDraggingStartThreshold() && Math.Abs(_prevValue - Value) >= 0.5)
            {
                return true;
            }

            return false;
        }

        private double GetDraggingStartThreshold()
        {
            DpiScale dpi = VisualTreeHelper.GetDpi(this);

            // At 100% scaling this gives 0.99, and at 150% about 0.657, which is just under one
            // physical pixel in device-independent units.
            return (1 / dpi.DpiScaleX) - 0.01;
        }

        /// <summary>
        /// Brings the recorded state, ToggleState and Value into line with IsOn, then hooks the
        /// thumb's preview events so a press on the thumb can be told apart from a press on the
        /// track.
        /// </summary>
        private void ToggleSwitchInner_Loaded(object sender, RoutedEventArgs e)
        {
            _prevIsOn = IsOn;
            ToggleState = GetToggleState(IsOn);
            Value = IsOn ? Maximum : Minimum;

            if (Thumb != null)
            {
                Thumb.PreviewMouseLeftButtonDown += Thumb_PreviewMouseLeftButtonDown;
                Thumb.PreviewMouseLeftButtonUp += Thumb_PreviewMouseLeftButtonUp;
            }
        }

        private void Thumb_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            IsPressedThumb = true;
        }

        private void Thumb_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // The preview release runs before the Thumb raises DragCompleted, so after a real drag
            // _isDragStarted is still true here and OnThumbDragCompleted settles the state
            // instead.
            if (!IsPressedThumb || _isDragStarted)
            {
                return;
            }

            // Both flags are cleared before SetToggled, so OnIsOnChanged is not blocked and snaps
            // Value to the new end.
            IsPressedThumb = false;
            IsPressed = false;

            SetToggled();
        }

        private void ToggleSwitchInner_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Prevent Arrow, PageUp/Down, Home/End key inputs
            if (e.Key >= Key.PageUp && e.Key <= Key.Down)
            {
                // Key.PageUp through Key.Down covers PageUp, PageDown, End, Home and the four
                // arrow keys, which Slider would otherwise use to move Value.
                e.Handled = true;
            }
        }

        private void ToggleSwitchInner_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            // Space toggles on release; the key press itself is not handled here.
            if (e.Key == Key.Space)
            {
                SetToggled();
            }
        }

        /// <summary>
        /// Raises AnimationCompleted only if the state still matches the storyboard that finished,
        /// so a switch-on animation ending after the switch was turned off again raises nothing.
        /// </summary>
        private void SwitchOnAnimation_Completed(object sender, EventArgs e)
        {
            if (IsOn)
            {
                AnimationCompleted?.Invoke(this, EventArgs.Empty);
            }

        }
        private void SwitchOffAnimation_Completed(object sender, EventArgs e)
        {
            if (!IsOn)
            {
                AnimationCompleted?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Called for theme updates after registration in InitToggleSwitchInner, and keeps the
        /// high-contrast flag in step with the current theme.
        /// </summary>
        public void ReceiveEvent(AppThemeUpdatedEventArgs args)
        {
            HighContrastProperties.SetIsHighContrast(this, args.AppTheme == AppThemes.HighContrast);
        }
    }

    /// <summary>
    /// Exposes the switch to UI Automation as a button with the toggle pattern, using a name and
    /// help text fixed at construction.
    /// </summary>
    internal class ToggleSwitchAutomationPeer : SliderAutomationPeer, System.Windows.Automation.Provider.IToggleProvider
    {
        private ToggleSwitchInner _toggleSwitchInner;
        private string _name;
        private string _helpText;

        public ToggleSwitchAutomationPeer(System.Windows.Controls.Slider owner, string name, string helpText) : base(owner)
        {
            _toggleSwitchInner = owner as ToggleSwitchInner;
            _name = name;
            _helpText = helpText;
        }

        /// <summary>
        /// Read from IsOn on each call, so it cannot fall out of step with the control.
        /// </summary>
        public ToggleState ToggleState => ConvertToToggleState(_toggleSwitchInner.IsOn);
        public override object GetPattern(PatternInterface patternInterface)
        {
            if (patternInterface == PatternInterface.Toggle)
            {
                return this;
            }

            return base.GetPattern(patternInterface);
        }

        /// <summary>
        /// Flips IsOn and copies the new state into the field.
        /// </summary>
        public void Toggle()
        {
            // Goes through the IsOn setter, which raises Toggled and the state-change event. The
            // property callback then snaps Value, since no press is in progress.
            _toggleSwitchInner.IsOn = !_toggleSwitchInner.IsOn;
            _toggleSwitchInner.ToggleState = ToggleState;
        }

        protected override AutomationControlType GetAutomationControlTypeCore()
        {
            // Reported as a Button, while GetPattern still supplies the toggle pattern.
            return AutomationControlType.Button;
        }

        protected override string GetLocalizedControlTypeCore()
        {
            return LangResources.Resource.PC_IDLE_TBOPT_TOGGLE_SWITCH;
        }

        protected override string GetNameCore()
        {
            return _name;
        }

        protected override string GetHelpTextCore()
        {
            return _helpText;
        }

        /// <summary>
        /// Returns no children, so the thumb and the track are not shown to automation clients as
        /// separate elements.
        /// </summary>
        protected override List<AutomationPeer> GetChildrenCore()
        {
            return new List<AutomationPeer>();
        }

        /// <summary>
        /// Null maps to Indeterminate. IsOn is a bool, so ToggleState only ever gives On or Off.
        /// </summary>
        private static ToggleState ConvertToToggleState(bool? value)
        {
            return value switch
            {
                true => ToggleState.On,
                false => ToggleState.Off,
                _ => ToggleState.Indeterminate
            };
        }
    }
}
