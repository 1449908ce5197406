/*
 * Extends the WPF slider with a drag state that swaps the track between a thin rest look and a
 * thicker drag look. The swap runs through storyboards loaded from a resource dictionary or, when
 * UISettingsWrapper reports animations off, by setting sizes and corner radii directly. A drag
 * counts as started only once a thumb delta reaches about one physical pixel; OnThumbDragDelta
 * then sets IsDragging, OnThumbDragCompleted clears it, and both pick storyboard names from Type
 * and Orientation. IsExceededShockValue follows Value against ShockValue, IsThumbPressed follows
 * the thumb's left button, a disabled slider is forced to Minimum, and touch is captured between
 * TouchDown and TouchUp.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Quavilor.GaldaRio.WPF.Util;

namespace Quavilor.GaldaRio.WPF.Controls
{
    public class Slider : System.Windows.Controls.Slider
    {
        /// <summary>
        /// Any value other than SliderType.Type1 selects the Type2 storyboard names and the Type2
        /// sizes below.
        /// </summary>
        public static readonly DependencyProperty TypeProperty
        = DependencyProperty.Register("Type", typeof(SliderType), typeof(Slider), new PropertyMetadata(SliderType.Type1));

        /// <summary>
        /// Defaults to double.MaxValue, so IsExceededShockValue stays false unless a ShockValue is
        /// set or Value reaches double.MaxValue.
        /// </summary>
        public static readonly DependencyProperty ShockValueProperty
        = DependencyProperty.Register("ShockValue", typeof(double), typeof(Slider), new PropertyMetadata(double.MaxValue));

        /// <summary>
        /// Only OnValueChanged writes it, so a new ShockValue takes effect at the next value
        /// change.
        /// </summary>
        internal static readonly DependencyProperty IsExceededShockValueProperty
        = DependencyProperty.Register("IsExceededShockValue", typeof(bool), typeof(Slider), new PropertyMetadata(false));

        /// <summary>
        /// True from the first drag delta that passes the start threshold until drag completion;
        /// chooses drag versus rest storyboards.
        /// </summary>
        internal static readonly DependencyProperty IsDraggingProperty
        = DependencyProperty.Register("IsDragging", typeof(bool), typeof(Slider), new PropertyMetadata(false));

        /// <summary>
        /// Set by the thumb's preview left-button down, and cleared on button up, at drag start and
        /// at drag completion.
        /// </summary>
        internal static readonly DependencyProperty IsThumbPressedProperty
        = DependencyProperty.Register("IsThumbPressed", typeof(bool), typeof(Slider), new PropertyMetadata(false));

        private Thumb? _thumb;
        /// <summary>
        /// Records that TouchDown took capture, so TouchUp releases only a capture this control
        /// made.
        /// </summary>
        private bool _isTouchDownCaptured = false;
        private System.Windows.Controls.Border? _trackBorder;
        private System.Windows.Controls.Border? _decreaseButtonBorder;
        /// <summary>
        /// Source of the storyboards looked up by key; null if the loaded component is not a
        /// ResourceDictionary, in which case StartAnimation begins nothing.
        /// </summary>
        private ResourceDictionary? _resourceDictionary;
        /// <summary>
        /// Set on the drag's first accepted delta even with animations off, so OnThumbDragCompleted
        /// knows the drag look was applied and restores the rest look.
        /// </summary>
        private bool _isStartDragAnimation = false;
        /// <summary>
        /// Maps a storyboard key to whether this control began it and has not removed it;
        /// RemoveAnimation acts only on entries marked true.
        /// </summary>
        private Dictionary<string, bool> _animations = new();

        /// <summary>
        /// Initializes a new instance of the <see cref="Slider"/> class.
        /// </summary>
        public Slider()
        {
            // Touch handlers and the storyboard dictionary are set up here, before any template is
            // applied.
            InitSlider();
        }

        /// <summary>
        /// Uninitialize the slider.
        /// </summary>
        ~Slider()
        {
            if (_thumb != null)
            {
                _thumb.MouseEnter -= Thumb_MouseEnter;
            }
            IsEnabledChanged -= Slider_IsEnabledChanged;
            TouchDown -= Slider_TouchDown;
            TouchUp -= Slider_TouchUp;
        }

        /// <summary>
        /// Gets or sets a value that indicates the type of the slider.
        /// </summary>
        public SliderType Type
        {
            get => (SliderType)GetValue(TypeProperty);
            set => SetValue(TypeProperty, value);
        }

        /// <summary>
        /// Gets or sets a reference value.
        /// </summary>
        public double ShockValue
        {
            get => (double)GetValue(ShockValueProperty);
            set => SetValue(ShockValueProperty, value);
        }

        internal bool IsExceededShockValue
        {
            get => (bool)GetValue(IsExceededShockValueProperty);
            set => SetValue(IsExceededShockValueProperty, value);
        }

        internal bool IsDragging
        {
            get => (bool)GetValue(IsDraggingProperty);
            set => SetValue(IsDraggingProperty, value);
        }

        internal bool IsThumbPressed
        {
            get => (bool)GetValue(IsThumbPressedProperty);
            set => SetValue(IsThumbPressedProperty, value);
        }

        /// <inheritdoc />
        protected override void OnValueChanged(double oldValue, double newValue)
        {
            base.OnValueChanged(oldValue, newValue);

            // Inclusive comparison: with ShockValue 80, a value of exactly 80 already counts as
            // exceeded.
            IsExceededShockValue = newValue >= ShockValue;
        }

        /// <inheritdoc />
        protected override void OnThumbDragDelta(DragDeltaEventArgs e)
        {
            base.OnThumbDragDelta(e);

            // The rest runs once per drag: later deltas find IsDragging set, and deltas below the
            // threshold leave it unset, so a press without movement never enters drag state.
            if (IsDragging || !IsDraggingStarted(e))
            {
                return;
            }

            IsDragging = true;
            // Dragging supersedes the pressed state.
            IsThumbPressed = false;

            // With animations off, storyboards still held from earlier are removed so their values
            // do not override the sizes ApplyStartDragging sets.
            if (!UISettingsWrapper.Instance.AnimationsEnabled)
            {
                RemoveAllAnimations();
                ApplyStartDragging();
            }

            if (!_isStartDragAnimation)
            {
                _isStartDragAnimation = true;
                // With animations off this call returns at once, but the flag above is still set
                // for OnThumbDragCompleted.
                StartAnimation();
            }
        }

        /// <inheritdoc />
        protected override void OnThumbDragCompleted(DragCompletedEventArgs e)
        {
            base.OnThumbDragCompleted(e);

            // A drag that never passed the start threshold leaves the look untouched.
            if (!IsDragging)
            {
                return;
            }

            // Restores the rest sizes directly only when drag start was recorded for this drag.
            if (!UISettingsWrapper.Instance.AnimationsEnabled && _isStartDragAnimation)
            {
                RemoveAllAnimations();
                ApplyDragCompleted();
            }

            _isStartDragAnimation = false;
            IsDragging = false;
            IsThumbPressed = false;
            // Runs after IsDragging is cleared, so the rest storyboards are chosen.
            StartAnimation();
        }

        /// <inheritdoc />
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            try
            {
                // Applied here and again on each IsEnabledChanged; re-enabling does not restore
                // the earlier value.
                SetValueToMinimumIfDisabled();
                IsEnabledChanged += Slider_IsEnabledChanged;
                var track = GetTemplateChild("PART_Track") as Track;
                if (track == null)
                {
                    return;
                }

                // The thumb handlers are attached only when the template has a PART_Track with a
                // thumb; the enabled handler is attached before those checks.
                _thumb = track.Thumb;

                if (_thumb == null)
                {
                    return;
                }

                _thumb.MouseEnter += Thumb_MouseEnter;
                _thumb.PreviewMouseLeftButtonDown += Thumb_PreviewMouseLeftButtonDown;
                _thumb.PreviewMouseLeftButtonUp += Thumb_PreviewMouseLeftButtonUp;
            }
            catch (Exception)
            {
            }
        }

        private void InitSlider()
        {
            TouchDown += Slider_TouchDown;
            TouchUp += Slider_TouchUp;
            var uri = "/Quavilor.GaldaRio.WPF;component/Controls/SliderResources.xaml";
            // Relative pack URI to XAML compiled into this assembly.
            _resourceDictionary = Application.LoadComponent(new Uri(uri, UriKind.Relative)) as ResourceDictionary;
        }

        private void SetValueToMinimumIfDisabled()
        {
            if (!IsEnabled)
            {
                Value = Minimum;
            }
        }

        /// <summary>
        /// Starts the slider-body storyboard and the decrease-repeat-button storyboard for the
        /// current state; does nothing when animations are off.
        /// </summary>
        private void StartAnimation()
        {
            if (!UISettingsWrapper.Instance.AnimationsEnabled)
            {
                return;
            }

            // Example: Type1, Vertical, dragging gives "SliderType1VerticalDragAnimation" here and
            // "Type1VerticalRepeatButtonDragAnimation" below; repeat-button keys drop the "Slider"
            // prefix.
            StartAnimation(IsDragging ? GetDragAnimationName() : GetRestAnimationName(), false);

            StartAnimation(IsDragging ? GetRepeatButtonDragAnimationName() : GetRepeatButtonRestAnimationName(), true);
        }

        private void RemoveAllAnimations()
        {
            if (_animations.Count == 0)
            {
                return;
            }

            // Iterates a snapshot because RemoveAnimation writes back into _animations.
            _animations.ToList().ForEach(animation => RemoveAnimation(animation.Key));
        }

        private void RemoveAnimation(string animationName)
        {
            if (!_resourceDictionary!.Contains(animationName))
            {
                return;
            }

            // The flag is cleared before the storyboard lookup, so the entry reads as removed even
            // if the resource is not a Storyboard.
            if (_animations.ContainsKey(animationName) && _animations[animationName])
            {
                _animations[animationName] = false;
                var storyboard = _resourceDictionary![animationName] as Storyboard;

                if (storyboard == null)
                {
                    return;
                }

                // Stops and removes what this storyboard was begun with on this control, letting
                // the animated properties fall back to their other values.
                storyboard.Remove(this);
            }
        }

        /// <summary>
        /// Begins a storyboard by key: a repeat-button storyboard is cloned and retargeted, and a
        /// body storyboard is begun against the template's named parts.
        /// </summary>
        private void StartAnimation(string animationName, bool isRepeatButton)
        {
            if (!UISettingsWrapper.Instance.AnimationsEnabled)
            {
                return;
            }

            if (_resourceDictionary == null || string.IsNullOrEmpty(animationName)
                || !_resourceDictionary.Contains(animationName))
            {
                return;
            }

            var storyboard = _resourceDictionary[animationName] as Storyboard;

            if (storyboard == null)
            {
                return;
            }

            // Recorded before the border lookup below; RemoveAllAnimations later walks these keys.
            _animations[animationName] = true;

            if (_decreaseButtonBorder == null)
            {
                // Cached after the first successful lookup; both kinds of storyboard need it, and
                // without it nothing is begun.
                _decreaseButtonBorder = VisualTreeUtil.GetChildByName<System.Windows.Controls.Border>(this, "part_DecreaseRepeatButtonBorder");
            }

            if (_decreaseButtonBorder == null)
            {
                return;
            }

            if (isRepeatButton)
            {
                // The clone is retargeted, leaving the shared resource untouched; each child
                // timeline is pointed at the decrease border.
                var targetStoryboard = storyboard.Clone();
                foreach (Timeline timeline in targetStoryboard.Children)
                {
                    Storyboard.SetTarget(timeline, _decreaseButtonBorder);
                }
                targetStoryboard.Begin();
            }
            else
            {
                // Template as name scope resolves targets named in the template; isControllable
                // true lets RemoveAnimation remove it later.
                storyboard.Begin(this, Template, true);
            }
        }

        private string GetDragAnimationName()
        {
            return Type == SliderType.Type1 ?
                            (Orientation == Orientation.Horizontal ? "SliderType1HorizontalDragAnimation" : "SliderType1VerticalDragAnimation") :
                            (Orientation == Orientation.Horizontal ? "SliderType2HorizontalDragAnimation" : "SliderType2VerticalDragAnimation");
        }

        private string GetRestAnimationName()
        {
            return Type == SliderType.Type1 ?
                           (Orientation == Orientation.Horizontal ? "SliderType1HorizontalRestAnimation" : "SliderType1VerticalRestAnimation") :
                           (Orientation == Orientation.Horizontal ? "SliderType2HorizontalRestAnimation" : "SliderType2VerticalRestAnimation");
        }

        private string GetRepeatButtonDragAnimationName()
        {
            return Type == SliderType.Type1 ?
                            (Orientation == Orientation.Horizontal ? "Type1HorizontalRepeatButtonDragAnimation" : "Type1VerticalRepeatButtonDragAnimation") :
                            (Orientation == Orientation.Horizontal ? "Type2HorizontalRepeatButtonDragAnimation" : "Type2VerticalRepeatButtonDragAnimation");
        }

        private string GetRepeatButtonRestAnimationName()
        {
            return Type == SliderType.Type1 ?
                            (Orientation == Orientation.Horizontal ? "Type1HorizontalRepeatButtonRestAnimation" : "Type1VerticalRepeatButtonRestAnimation") :
                            (Orientation == Orientation.Horizontal ? "Type2HorizontalRepeatButtonRestAnimation" : "Type2VerticalRepeatButtonRestAnimation");
        }

        private bool IsDraggingStarted(DragDeltaEventArgs e)
        {
            // Only the change along the slider's axis counts; any other Orientation value never
            // starts a drag.
            return Orientation switch
            {
                Orientation.Horizontal => Math.Abs(e.HorizontalChange) >= GetDraggingStartThreshold(),
                Orientation.Vertical => Math.Abs(e.VerticalChange) >= GetDraggingStartThreshold(),
                _ => false,
            };
        }

        private double GetDraggingStartThreshold()
        {
            var dpi = VisualTreeHelper.GetDpi(this);
            // 1 / DpiScaleX device-independent units is one physical pixel, less 0.01: at 100%
            // scale the threshold is 0.99, at 150% about 0.657 (0.667 − 0.01).
            return 1 / dpi.DpiScaleX - 0.01;
        }

        /// <summary>
        /// Sets the drag look directly: Type1 thickness 18 with radius 9, others 14 with radius 7;
        /// the radius is half the thickness, so the ends are fully rounded.
        /// </summary>
        private void ApplyStartDragging()
        {
            if (_trackBorder == null)
            {
                _trackBorder = GetTemplateChild("TrackBackground") as System.Windows.Controls.Border;
            }

            if (_decreaseButtonBorder == null)
            {
                _decreaseButtonBorder = VisualTreeUtil.GetChildByName<System.Windows.Controls.Border>(this, "part_DecreaseRepeatButtonBorder");
            }

            if (_trackBorder == null || _decreaseButtonBorder == null)
            {
                return;
            }

            _trackBorder.CornerRadius = new CornerRadius(Type == SliderType.Type1 ? 9 : 7);
            // Passing null removes any running animation on the property, so the local values set
            // below take effect.
            _decreaseButtonBorder.BeginAnimation(System.Windows.Controls.Border.CornerRadiusProperty, null);
            if (Orientation == Orientation.Horizontal)
            {
                _decreaseButtonBorder.BeginAnimation(FrameworkElement.HeightProperty, null);
                _trackBorder.Height = Type == SliderType.Type1 ? 18 : 14;
                _decreaseButtonBorder.Height = Type == SliderType.Type1 ? 18 : 14;
                // Horizontal rounds only the left corners of the filled part; vertical (0,0,9,9)
                // rounds only the bottom corners.
                _decreaseButtonBorder.CornerRadius = Type == SliderType.Type1 ? new CornerRadius(9, 0, 0, 9) : new CornerRadius(7, 0, 0, 7);
            }
            else
            {
                _decreaseButtonBorder.BeginAnimation(FrameworkElement.WidthProperty, null);
                _trackBorder.Width = Type == SliderType.Type1 ? 18 : 14;
                _decreaseButtonBorder.Width = Type == SliderType.Type1 ? 18 : 14;
                _decreaseButtonBorder.CornerRadius = Type == SliderType.Type1 ? new CornerRadius(0, 0, 9, 9) : new CornerRadius(0, 0, 7, 7);
            }
        }

        /// <summary>
        /// Mirror of ApplyStartDragging for the rest look: Type1 thickness 12 with radius 6, others
        /// 3 with radius 1.5.
        /// </summary>
        private void ApplyDragCompleted()
        {
            if (_trackBorder == null)
            {
                _trackBorder = GetTemplateChild("TrackBackground") as System.Windows.Controls.Border;
            }

            if (_decreaseButtonBorder == null)
            {
                _decreaseButtonBorder = VisualTreeUtil.GetChildByName<System.Windows.Controls.Border>(this, "part_DecreaseRepeatButtonBorder");
            }

            if (_trackBorder == null || _decreaseButtonBorder == null)
            {
                return;
            }

            _trackBorder.CornerRadius = new CornerRadius(Type == SliderType.Type1 ? 6 : 1.5);
            _decreaseButtonBorder.BeginAnimation(System.Windows.Controls.Border.CornerRadiusProperty, null);
            if (Orientation == Orientation.Horizontal)
            {
                _decreaseButtonBorder.BeginAnimation(FrameworkElement.HeightProperty, null);
                _trackBorder.Height = Type == SliderType.Type1 ? 12 : 3;
                _decreaseButtonBorder.Height = Type == SliderType.Type1 ? 12 : 3;
                _decreaseButtonBorder.CornerRadius = Type == SliderType.Type1 ? new CornerRadius(6, 0, 0, 6) : new CornerRadius(1.5, 0, 0, 1.5);
            }
            else
            {
                _decreaseButtonBorder.BeginAnimation(FrameworkElement.WidthProperty, null);
                _trackBorder.Width = Type == SliderType.Type1 ? 12 : 3;
                _decreaseButtonBorder.Width = Type == SliderType.Type1 ? 12 : 3;
                _decreaseButtonBorder.CornerRadius = Type == SliderType.Type1 ? new CornerRadius(0, 0, 6, 6) : new CornerRadius(0, 0, 1.5, 1.5);
            }
        }

        /// <summary>
        /// When the pointer enters the thumb with the left button already down and no element
        /// holding mouse capture, a synthetic MouseLeftButtonDown is raised on the thumb so it
        /// reacts as if pressed there.
        /// </summary>
        private void Thumb_MouseEnter(object sender, MouseEventArgs e)
        {
            if (sender is not Thumb thumb)
            {
                return;
            }

            if (e.LeftButton == MouseButtonState.Pressed && e.MouseDevice.Captured == null)
            {
                var args = new MouseButtonEventArgs(e.MouseDevice, e.Timestamp, MouseButton.Left);
                args.RoutedEvent = MouseLeftButtonDownEvent;
                thumb.RaiseEvent(args);
            }
        }

        private void Slider_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            SetValueToMinimumIfDisabled();
        }

        private void Slider_TouchDown(object? sender, TouchEventArgs e)
        {
            if (sender is not FrameworkElement element || e == null)
            {
                return;
            }

            // Marked handled only when capture succeeds, so this control keeps receiving that
            // touch until TouchUp.
            if (element.CaptureTouch(e.TouchDevice))
            {
                _isTouchDownCaptured = true;
                e.Handled = true;
            }
        }

        private void Slider_TouchUp(object? sender, TouchEventArgs e)
        {
            if (sender is not FrameworkElement element || e == null)
            {
                return;
            }

            // Releases only a capture taken in Slider_TouchDown.
            if (_isTouchDownCaptured)
            {
                element.ReleaseTouchCapture(e.TouchDevice);
                _isTouchDownCaptured = false;
                e.Handled = true;
            }
        }

        private void Thumb_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            IsThumbPressed = true;
        }
        private void Thumb_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            IsThumbPressed = false;
        }
    }
}
