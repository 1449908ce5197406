/*
 * A WPF check box that draws its checked and unchecked looks with storyboards built in code, aimed
 * at three named template parts, and that also tracks the app theme, the window breakpoint range
 * and the system text scale. The constructor registers the control with the theme provider and the
 * UI settings wrapper, and hooks Loaded and Unloaded. Loaded subscribes to the hosting window's
 * breakpoint changes and Unloaded detaches them, so the icon margin follows the window only while
 * the control is in the tree. OnApplyTemplate must find the parts before anything is animated.
 * Checked and Unchecked then start animations only while the control is loaded and all three parts
 * exist.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using Quavilor.GaldaRio.WPF.AppTheme;
using Quavilor.GaldaRio.WPF.AttachedProperties;
using Quavilor.GaldaRio.WPF.Controls.Enums;
using Quavilor.GaldaRio.WPF.EventHandlers;
using Quavilor.GaldaRio.WPF.Interfaces;
using Quavilor.GaldaRio.WPF.Util;
using Quavilor.GaldaRio.WPF.WeakEvent;

namespace Quavilor.GaldaRio.WPF.Controls
{
    /// <summary>
    /// Represents a GaldaRio check box.
    /// </summary>
    public class CheckBox : System.Windows.Controls.CheckBox, IWeakEventListener<AppThemeUpdatedEventArgs>
        , IWeakEventListener<TextScaleFactorChangedEventArgs>
    {
        /// <summary>
        /// The icon margins used for each breakpoint range differ only in the right edge: 8 when
        /// wide, 6 when narrow. Static readonly fields are initialized in text order, so this one
        /// must stay above IconMarginProperty, which uses it as the metadata default; moved below
        /// it, the default would be an all-zero Thickness.
        /// </summary>
        private static readonly Thickness _wideIconMargin = new Thickness(8.0d, 2.0d, 8.0d, 2.0d);
        private static readonly Thickness _narrowIconMargin = new Thickness(8.0, 2.0, 6.0, 2.0);

        /// <summary>
        /// Identifies the <see cref="IsContainerSelected"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsContainerSelectedProperty =
            DependencyProperty.Register("IsContainerSelected", typeof(bool), typeof(CheckBox),
                new PropertyMetadata(false));

        /// <summary>
        /// Identifies the <see cref="CheckedIconBackground"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty CheckedIconBackgroundProperty =
            DependencyProperty.Register("CheckedIconBackground", typeof(SolidColorBrush), typeof(CheckBox),
                new PropertyMetadata(null));

        /// <summary>
        /// Identifies the <see cref="IconMargin"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IconMarginProperty =
            DependencyProperty.Register("IconMargin", typeof(Thickness), typeof(CheckBox),
                new PropertyMetadata(_wideIconMargin));

        /// <summary>
        /// The registration may use _defaultMaxTextHeight although it is declared further down,
        /// because a const is a compile-time value and not a field initialized in order.
        /// </summary>
        internal static readonly DependencyProperty MaxTextHeightProperty =
            DependencyProperty.Register("MaxTextHeight", typeof(double), typeof(CheckBox), new PropertyMetadata(_defaultMaxTextHeight));

        /// <summary>
        /// The unscaled height, in device-independent units, that UpdateMaxTextHeight multiplies by
        /// the font scale.
        /// </summary>
        private const double _defaultMaxTextHeight = 98.0;

        /// <summary>
        /// Set by Loaded and cleared by Unloaded; while false, Checked and Unchecked start no
        /// storyboard.
        /// </summary>
        private bool _isLoaded;
        /// <summary>
        /// The three template parts stay null until OnApplyTemplate looks them up, and stay null if
        /// the template lacks a part or it is not a FrameworkElement.
        /// </summary>
        private FrameworkElement _checkBoxOutlineCircle;
        private FrameworkElement _checkBoxFilledCircle;
        private FrameworkElement _checkBoxIcon;

        /// <summary>
        /// The window whose breakpoint changes this control follows while it is loaded.
        /// </summary>
        private IWindowBreakpointRangeTypeProvider _windowBreakpointRangeTypeProvider;

        /// <summary>
        /// Initializes an instance of this class.
        /// </summary>
        public CheckBox()
        {
            // The current theme is applied here, so the attached high-contrast flag is correct
            // before any later theme update reaches ReceiveEvent.
            HighContrastProperties.SetIsHighContrast(this, AppThemeProvider.Instance.AppTheme == AppThemes.HighContrast);
            // Registers for theme updates, which arrive through
            // ReceiveEvent(AppThemeUpdatedEventArgs).
            AppThemeProvider.Instance.AddListener(this);
            Loaded += CheckBox_Loaded;
            Unloaded += CheckBox_Unloaded;

            // Registers for text scale changes, which arrive through
            // ReceiveEvent(TextScaleFactorChangedEventArgs) and recompute MaxTextHeight.
            UISettingsWrapper.Instance.AddListener(this);
        }

        /// <summary>
        /// Gets or sets whether the selected checkbox item border should be marked.
        /// </summary>
        public bool IsContainerSelected
        {
            get { return (bool)GetValue(IsContainerSelectedProperty); }
            set { SetValue(IsContainerSelectedProperty, value); }
        }

        /// <summary>
        /// Gets or sets the background of the icon when checked.
        /// </summary>
        public SolidColorBrush CheckedIconBackground
        {
            get { return (SolidColorBrush)GetValue(CheckedIconBackgroundProperty); }
            set { SetValue(CheckedIconBackgroundProperty, value); }
        }

        /// <summary>
        /// Gets or sets the icon margin.
        /// </summary>
        public Thickness IconMargin
        {
            get { return (Thickness)GetValue(IconMarginProperty); }
            set { SetValue(IconMarginProperty, value); }
        }

        /// <summary>
        /// Gets or sets the maximum height of the text.
        /// </summary>
        internal double MaxTextHeight
        {
            get { return (double)GetValue(MaxTextHeightProperty); }
            set { SetValue(MaxTextHeightProperty, value); }
        }

        /// <summary>
        /// Builds the control's visual tree.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Order matters here: the parts must be found before SetInitialOpacity can set them to
            // match IsChecked without animation. Only after that are the handlers hooked that
            // animate later changes.
            InitializeVisualElements();
            SetInitialOpacity();
            Checked += CheckBox_Checked;
            Unchecked += CheckBox_Unchecked;
        }

        /// <summary>
        /// Only Small gets the narrow margin. Every other range, including values added later,
        /// falls back to the wide one.
        /// </summary>
        private void UpdateIconMargin(WindowBreakpointRangeType windowBreakpointRange)
        {
            // For example, Small yields a margin of (8, 2, 6, 2), and any other range yields (8,
            // 2, 8, 2).
            IconMargin = windowBreakpointRange switch
            {
                WindowBreakpointRangeType.Small => _narrowIconMargin,
                _ => _wideIconMargin,
            };
        }

        private void UpdateMaxTextHeight()
        {
            // The result is 98 times the factor TextScaleCalculator returns for the current
            // FontSize and system text scale factor; a factor of 1.5 would give 147.
            MaxTextHeight = _defaultMaxTextHeight * TextScaleCalculator.CalculateFontScale(FontSize, UISettingsWrapper.Instance.TextScaleFactor);
        }

        /// <summary>
        /// With animations enabled, the storyboard runs about 0.367 s. The icon fades in during the
        /// first 0.067 s. From 0.067 s to 0.2 s the outline circle fades out while the filled
        /// circle fades in. Both circles shrink to 0.8 by 0.133 s and grow back to 1.0 by 0.3 s.
        /// From 0.067 s to 0.367 s the icon's stroke dash offset runs from 10 to 0. With animations
        /// disabled, durations and begin times are zero, so each target jumps to its final value.
        /// </summary>
        private Storyboard CreateCheckedStateStoryboard(bool isAnimationEnabled)
        {
            Storyboard storyboard = new Storyboard();

            DoubleAnimationUsingKeyFrames checkBoxOutlineCircleOpacityAnimation = new DoubleAnimationUsingKeyFrames();
            // The 0.067 s delay starts the circle cross-fade only once the icon fade-in has
            // finished.
            checkBoxOutlineCircleOpacityAnimation.BeginTime = isAnimationEnabled ? TimeSpan.FromSeconds(0.067) : TimeSpan.Zero;
            checkBoxOutlineCircleOpacityAnimation.Duration = isAnimationEnabled ? TimeSpan.FromSeconds(0.133) : TimeSpan.Zero;

            if (isAnimationEnabled)
            {
                checkBoxOutlineCircleOpacityAnimation.KeyFrames.Add(new SplineDoubleKeyFrame(1.0, KeyTime.FromTimeSpan(TimeSpan.Zero)));
                checkBoxOutlineCircleOpacityAnimation.KeyFrames.Add(new SplineDoubleKeyFrame(0.0, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(0.133))));
            }
            else
            {
                checkBoxOutlineCircleOpacityAnimation.KeyFrames.Add(new SplineDoubleKeyFrame(0.0, KeyTime.FromTimeSpan(TimeSpan.Zero)));
            }

            Storyboard.SetTarget(checkBoxOutlineCircleOpacityAnimation, _checkBoxOutlineCircle);
            Storyboard.SetTargetProperty(checkBoxOutlineCircleOpacityAnimation, new PropertyPath(OpacityProperty));
            storyboard.Children.Add(checkBoxOutlineCircleOpacityAnimation);

            DoubleAnimationUsingKeyFrames checkBoxFilledCircleOpacityAnimation = new DoubleAnimationUsingKeyFrames();
            checkBoxFilledCircleOpacityAnimation.BeginTime = isAnimationEnabled ? TimeSpan.FromSeconds(0.067) : TimeSpan.Zero;
            checkBoxFilledCircleOpacityAnimation.Duration = isAnimationEnabled ? TimeSpan.FromSeconds(0.133) : TimeSpan.Zero;

            if (isAnimationEnabled)
            {
                checkBoxFilledCircleOpacityAnimation.KeyFrames.Add(new SplineDoubleKeyFrame(0.0, KeyTime.FromTimeSpan(TimeSpan.Zero)));
                checkBoxFilledCircleOpacityAnimation.KeyFrames.Add(new SplineDoubleKeyFrame(1.0, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(0.133))));
            }
            else
            {
                checkBoxFilledCircleOpacityAnimation.KeyFrames.Add(new SplineDoubleKeyFrame(1.0, KeyTime.FromTimeSpan(TimeSpan.Zero)));
            }

            Storyboard.SetTarget(checkBoxFilledCircleOpacityAnimation, _checkBoxFilledCircle);
            Storyboard.SetTargetProperty(checkBoxFilledCircleOpacityAnimation, new PropertyPath(OpacityProperty));
            storyboard.Children.Add(checkBoxFilledCircleOpacityAnimation);

            DoubleAnimationUsingKeyFrames outlineCircleScaleXAnimation = new DoubleAnimationUsingKeyFrames();
            outlineCircleScaleXAnimation.Duration = isAnimationEnabled ? TimeSpan.FromSeconds(0.3) : TimeSpan.Zero;

            if (isAnimationEnabled)
            {
                outlineCircleScaleXAnimation.KeyFrames.Add(new SplineDoubleKeyFrame(1.0, KeyTime.FromTimeSpan(TimeSpan.Zero)));
                // The two splines ease the shrink to 0.8 and the return to 1.0, so the circle
                // pulses instead of scaling linearly.
                outlineCircleScaleXAnimation.KeyFrames.Add(new SplineDoubleKeyFrame(0.8, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(0.133)), new KeySpline(0.5, 0.0, 0.82, 1.0)));
                outlineCircleScaleXAnimation.KeyFrames.Add(new SplineDoubleKeyFrame(1.0, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(0.3)), new KeySpline(0.1, 0.0, 0.2, 1.0)));
            }
            else
            {
                outlineCircleScaleXAnimation.KeyFrames.Add(new SplineDoubleKeyFrame(1.0, KeyTime.FromTimeSpan(TimeSpan.Zero)));
            }

            Storyboard.SetTarget(outlineCircleScaleXAnimation, _checkBoxOutlineCircle);
            // This path resolves only if the part's RenderTransform is a TransformGroup whose
            // first child is a ScaleTransform; the template has to provide that for each circle,
            // or the storyboard cannot find the property.
            Storyboard.SetTargetProperty(outlineCircleScaleXAnimation, new PropertyPath("(UIElement.RenderTransform).(TransformGroup.Children)[0].(ScaleTransform.ScaleX)"));
            storyboard.Children.Add(outlineCircleScaleXAnimation);

            DoubleAnimationUsingKeyFrames outlineCircleScaleYAnimation = new DoubleAnimationUsingKeyFrames();
            outlineCircleScaleYAnimation.Duration = isAnimationEnabled ? TimeSpan.FromSeconds(0.3) : TimeSpan.Zero;

            if (isAnimationEnabled)
            {
                outlineCircleScaleYAnimation.KeyFrames.Add(new SplineDoubleKeyFrame(1.0, KeyTime.FromTimeSpan(TimeSpan.Zero)));
                outlineCircleScaleYAnimation.KeyFrames.Add(new SplineDoubleKeyFrame(0.8, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(0.133)), new KeySpline(0.5, 0.0, 0.82, 1.0)));
                outlineCircleScaleYAnimation.KeyFrames.Add(new SplineDoubleKeyFrame(1.0, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(0.3)), new KeySpline(0.1, 0.0, 0.2, 1.0)));
            }
            else
            {
                outlineCircleScaleYAnimation.KeyFrames.Add(new SplineDoubleKeyFrame(1.0, KeyTime.FromTimeSpan(TimeSpan.Zero)));
            }

            Storyboard.SetTarget(outlineCircleScaleYAnimation, _checkBoxOutlineCircle);
            Storyboard.SetTargetProperty(outlineCircleScaleYAnimation, new PropertyPath("(UIElement.RenderTransform).(TransformGroup.Children)[0].(ScaleTransform.ScaleY)"));
            storyboard.Children.Add(outlineCircleScaleYAnimation);

            DoubleAnimationUsingKeyFrames filledCircleScaleXAnimation = new DoubleAnimationUsingKeyFrames();
            filledCircleScaleXAnimation.Duration = isAnimationEnabled ? TimeSpan.FromSeconds(0.3) : TimeSpan.Zero;
            // Unlike the other scale animations, this one adds the three keyframes whatever
            // isAnimationEnabled is; only its Duration depends on the flag.
            filledCircleScaleXAnimation.KeyFrames.Add(new SplineDoubleKeyFrame(1.0, KeyTime.FromTimeSpan(TimeSpan.Zero)));
            filledCircleScaleXAnimation.KeyFrames.Add(new SplineDoubleKeyFrame(0.8, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(0.133)), new KeySpline(0.5, 0.0, 0.82, 1.0)));
            filledCircleScaleXAnimation.KeyFrames.Add(new SplineDoubleKeyFrame(1.0, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(0.3)), new KeySpline(0.1, 0.0, 0.2, 1.0)));
            Storyboard.SetTarget(filledCircleScaleXAnimation, _checkBoxFilledCircle);
            Storyboard.SetTargetProperty(filledCircleScaleXAnimation, new PropertyPath("(UIElement.RenderTransform).(TransformGroup.Children)[0].(ScaleTransform.ScaleX)"));
            storyboard.Children.Add(filledCircleScaleXAnimation);

            DoubleAnimationUsingKeyFrames filledCircleScaleYAnimation = new DoubleAnimationUsingKeyFrames();
            filledCircleScaleYAnimation.Duration = isAnimationEnabled ? TimeSpan.FromSeconds(0.3) : TimeSpan.Zero;

            if (isAnimationEnabled)
            {
                filledCircleScaleYAnimation.KeyFrames.Add(new SplineDoubleKeyFrame(1.0, KeyTime.FromTimeSpan(TimeSpan.Zero)));
                filledCircleScaleYAnimation.KeyFrames.Add(new SplineDoubleKeyFrame(0.8, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(0.133)), new KeySpline(0.5, 0.0, 0.82, 1.0)));
                filledCircleScaleYAnimation.KeyFrames.Add(new SplineDoubleKeyFrame(1.0, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(0.3)), new KeySpline(0.1, 0.0, 0.2, 1.0)));
            }
            else
            {
                filledCircleScaleYAnimation.KeyFrames.Add(new SplineDoubleKeyFrame(1.0, KeyTime.FromTimeSpan(TimeSpan.Zero)));
            }

            Storyboard.SetTarget(filledCircleScaleYAnimation, _checkBoxFilledCircle);
            Storyboard.SetTargetProperty(filledCircleScaleYAnimation, new PropertyPath("(UIElement.RenderTransform).(TransformGroup.Children)[0].(ScaleTransform.ScaleY)"));
            storyboard.Children.Add(filledCircleScaleYAnimation);

            DoubleAnimationUsingKeyFrames iconOpacityAnimation = new DoubleAnimationUsingKeyFrames();
            // The icon fade-in has no BeginTime, so it starts at once and is done when the circle
            // animations begin.
            iconOpacityAnimation.Duration = isAnimationEnabled ? TimeSpan.FromSeconds(0.067) : TimeSpan.Zero;

            if (isAnimationEnabled)
            {
                iconOpacityAnimation.KeyFrames.Add(new SplineDoubleKeyFrame(0.0, KeyTime.FromTimeSpan(TimeSpan.Zero)));
                iconOpacityAnimation.KeyFrames.Add(new SplineDoubleKeyFrame(1.0, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(0.067))));
            }
            else
            {
                iconOpacityAnimation.KeyFrames.Add(new SplineDoubleKeyFrame(1.0, KeyTime.FromTimeSpan(TimeSpan.Zero)));
            }

            Storyboard.SetTarget(iconOpacityAnimation, _checkBoxIcon);
            Storyboard.SetTargetProperty(iconOpacityAnimation, new PropertyPath(OpacityProperty));
            storyboard.Children.Add(iconOpacityAnimation);

            // Moving the dash offset of the icon's stroke from 10 to 0 slides its dash pattern by
            // 10 units, which the template's stroke settings make visible as the mark being drawn.
            // The target must be a Shape for Shape.StrokeDashOffsetProperty to apply.
            DoubleAnimation iconSegmentLengthAnimation = new DoubleAnimation();
            iconSegmentLengthAnimation.BeginTime = isAnimationEnabled ? TimeSpan.FromSeconds(0.067) : TimeSpan.Zero;
            iconSegmentLengthAnimation.Duration = isAnimationEnabled ? TimeSpan.FromSeconds(0.3) : TimeSpan.Zero;
            iconSegmentLengthAnimation.From = 10.0;
            iconSegmentLengthAnimation.To = 0.0;
            Storyboard.SetTarget(iconSegmentLengthAnimation, _checkBoxIcon);
            Storyboard.SetTargetProperty(iconSegmentLengthAnimation, new PropertyPath(Shape.StrokeDashOffsetProperty));
            storyboard.Children.Add(iconSegmentLengthAnimation);

            return storyboard;
        }

        /// <summary>
        /// Every animation here has a zero duration, so unchecking always snaps to the unchecked
        /// look whatever the animation setting: outline visible at scale 1, filled circle hidden,
        /// icon hidden, dash offset back at 10, where the checked storyboard starts it.
        /// </summary>
        private Storyboard CreateUncheckedStateStoryboard()
        {
            Storyboard storyboard = new Storyboard();

            DoubleAnimation checkBoxOutlineCircleOpacityAnimation = new DoubleAnimation();
            checkBoxOutlineCircleOpacityAnimation.From = 0.0;
            checkBoxOutlineCircleOpacityAnimation.To = 1.0;
            checkBoxOutlineCircleOpacityAnimation.Duration = TimeSpan.FromSeconds(0.0);
            Storyboard.SetTarget(checkBoxOutlineCircleOpacityAnimation, _checkBoxOutlineCircle);
            Storyboard.SetTargetProperty(checkBoxOutlineCircleOpacityAnimation, new PropertyPath(OpacityProperty));
            storyboard.Children.Add(checkBoxOutlineCircleOpacityAnimation);

            DoubleAnimation checkBoxFilledCircleOpacityAnimation = new DoubleAnimation();
            checkBoxFilledCircleOpacityAnimation.From = 1.0;
            checkBoxFilledCircleOpacityAnimation.To = 0.0;
            checkBoxFilledCircleOpacityAnimation.Duration = TimeSpan.FromSeconds(0.0);
            Storyboard.SetTarget(checkBoxFilledCircleOpacityAnimation, _checkBoxFilledCircle);
            Storyboard.SetTargetProperty(checkBoxFilledCircleOpacityAnimation, new PropertyPath(OpacityProperty));
            storyboard.Children.Add(checkBoxFilledCircleOpacityAnimation);

            DoubleAnimation outlineCircleScaleXAnimation = new DoubleAnimation();
            outlineCircleScaleXAnimation.From = 0.0;
            outlineCircleScaleXAnimation.To = 1.0;
            outlineCircleScaleXAnimation.Duration = TimeSpan.FromSeconds(0.0);
            Storyboard.SetTarget(outlineCircleScaleXAnimation, _checkBoxOutlineCircle);
            Storyboard.SetTargetProperty(outlineCircleScaleXAnimation, new PropertyPath("(UIElement.RenderTransform).(TransformGroup.Children)[0].(ScaleTransform.ScaleX)"));
            storyboard.Children.Add(outlineCircleScaleXAnimation);

            DoubleAnimation outlineCircleScaleYAnimation = new DoubleAnimation();
            outlineCircleScaleYAnimation.From = 0.0;
            outlineCircleScaleYAnimation.To = 1.0;
            outlineCircleScaleYAnimation.Duration = TimeSpan.FromSeconds(0.0);
            Storyboard.SetTarget(outlineCircleScaleYAnimation, _checkBoxOutlineCircle);
            Storyboard.SetTargetProperty(outlineCircleScaleYAnimation, new PropertyPath("(UIElement.RenderTransform).(TransformGroup.Children)[0].(ScaleTransform.ScaleY)"));
            storyboard.Children.Add(outlineCircleScaleYAnimation);

            DoubleAnimation filledCircleScaleXAnimation = new DoubleAnimation();
            filledCircleScaleXAnimation.From = 0.0;
            filledCircleScaleXAnimation.To = 1.0;
            filledCircleScaleXAnimation.Duration = TimeSpan.FromSeconds(0.0);
            Storyboard.SetTarget(filledCircleScaleXAnimation, _checkBoxFilledCircle);
            Storyboard.SetTargetProperty(filledCircleScaleXAnimation, new PropertyPath("(UIElement.RenderTransform).(TransformGroup.Children)[0].(ScaleTransform.ScaleX)"));
            storyboard.Children.Add(filledCircleScaleXAnimation);

            DoubleAnimation filledCircleScaleYAnimation = new DoubleAnimation();
            filledCircleScaleYAnimation.From = 0.0;
            filledCircleScaleYAnimation.To = 1.0;
            filledCircleScaleYAnimation.Duration = TimeSpan.FromSeconds(0.0);
            Storyboard.SetTarget(filledCircleScaleYAnimation, _checkBoxFilledCircle);
            Storyboard.SetTargetProperty(filledCircleScaleYAnimation, new PropertyPath("(UIElement.RenderTransform).(TransformGroup.Children)[0].(ScaleTransform.ScaleY)"));
            storyboard.Children.Add(filledCircleScaleYAnimation);

            DoubleAnimation iconOpacityAnimation = new DoubleAnimation();
            iconOpacityAnimation.From = 1.0;
            iconOpacityAnimation.To = 0.0;
            iconOpacityAnimation.Duration = TimeSpan.FromSeconds(0.0);
            Storyboard.SetTarget(iconOpacityAnimation, _checkBoxIcon);
            Storyboard.SetTargetProperty(iconOpacityAnimation, new PropertyPath(OpacityProperty));
            storyboard.Children.Add(iconOpacityAnimation);

            DoubleAnimation iconSegmentLengthAnimation = new DoubleAnimation();
            iconSegmentLengthAnimation.From = 0.0;
            iconSegmentLengthAnimation.To = 10.0;
            iconSegmentLengthAnimation.Duration = TimeSpan.FromSeconds(0.0);
            Storyboard.SetTarget(iconSegmentLengthAnimation, _checkBoxIcon);
            Storyboard.SetTargetProperty(iconSegmentLengthAnimation, new PropertyPath(Shape.StrokeDashOffsetProperty));
            storyboard.Children.Add(iconSegmentLengthAnimation);

            return storyboard;
        }

        private void InitializeVisualElements()
        {
            // FindName returns null for a missing part, and the as cast turns a part of another
            // type into null too; AreVisualElementsInitialized guards every later use.
            _checkBoxOutlineCircle = Template.FindName("PART_CheckBoxOutlineCircle", this) as FrameworkElement;
            _checkBoxFilledCircle = Template.FindName("PART_CheckBoxFilledCircle", this) as FrameworkElement;
            _checkBoxIcon = Template.FindName("PART_CheckBoxIcon", this) as FrameworkElement;
        }

        private void SetInitialOpacity()
        {
            // With a template that lacks any part, the opacities are left as the template set
            // them.
            if (!AreVisualElementsInitialized())
            {
                return;
            }

            // IsChecked is a nullable bool, so the indeterminate state (null) gets the unchecked
            // look.
            if (IsChecked == true)
            {
                _checkBoxOutlineCircle.Opacity = 0.0;
                _checkBoxFilledCircle.Opacity = 1.0;
                _checkBoxIcon.Opacity = 1.0;
            }
            else
            {
                _checkBoxOutlineCircle.Opacity = 1.0;
                _checkBoxFilledCircle.Opacity = 0.0;
                _checkBoxIcon.Opacity = 0.0;
            }
        }

        /// <summary>
        /// True only when all three parts were found; one null part stops all animation and initial
        /// opacity setup.
        /// </summary>
        private bool AreVisualElementsInitialized()
        {
            if (_checkBoxOutlineCircle != null
                && _checkBoxFilledCircle != null
                && _checkBoxIcon != null)
            {
                return true;
            }

            return false;
        }

        private async void CheckBox_Loaded(object sender, RoutedEventArgs e)
        {
            // Only windows that implement IWindowBreakpointRangeTypeProvider drive the icon
            // margin; in any other window, IconMargin keeps its current value, the wide margin
            // unless set elsewhere.
            if (Window.GetWindow(this) is IWindowBreakpointRangeTypeProvider source)
            {
                // The current range is applied before subscribing, since the event reports only
                // later changes.
                UpdateIconMargin(WindowUtil.GetWindowBreakpointRangeType(this));
                
                source.WindowBreakpointRangeTypeChanged += Window_WindowBreakpointRangeTypeChanged;
                // The provider is kept so Unloaded can detach from the same instance even when the
                // control is no longer in that window.
                _windowBreakpointRangeTypeProvider = source;
            }

            _isLoaded = true;

            // InvokeAsync queues the height update on the control's dispatcher instead of running
            // it inside the Loaded handler; the handler is async void only so it can await it.
            await Dispatcher.InvokeAsync(() =>
            {
                UpdateMaxTextHeight();
            });
        }

        private void CheckBox_Unloaded(object sender, RoutedEventArgs e)
        {
            // Clearing the flag first stops storyboards from starting while the control is out of
            // the visual tree.
            _isLoaded = false;

            // The window's event would keep this control alive; Loaded subscribes again.
            if (_windowBreakpointRangeTypeProvider != null)
            {
                _windowBreakpointRangeTypeProvider.WindowBreakpointRangeTypeChanged -= Window_WindowBreakpointRangeTypeChanged;
                _windowBreakpointRangeTypeProvider = null;
            }
        }

        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            // A change made while unloaded or without template parts is not animated, and no
            // opacity is set here.
            if (!_isLoaded || !AreVisualElementsInitialized())
            {
                return;
            }

            // A new storyboard is built on every toggle, and the animation setting is read each
            // time, so turning animations on or off takes effect on the next toggle.
            Storyboard storyboard = CreateCheckedStateStoryboard(UISettingsWrapper.Instance.AnimationsEnabled);
            // Begin uses this control as the containing object; the animation targets are the
            // parts set with SetTarget.
            storyboard.Begin(this);
        }

        private void CheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            if (!_isLoaded || !AreVisualElementsInitialized())
            {
                return;
            }

            Storyboard storyboard = CreateUncheckedStateStoryboard();
            storyboard.Begin(this);
        }

        private void Window_WindowBreakpointRangeTypeChanged(object sender, WindowBreackpointRangeTypeChangedEventArgs e)
        {
            // Called only while subscribed, which is between Loaded and Unloaded.
            UpdateIconMargin(e.WindowBreakpointRangeType);
        }

        /// <inheritdoc/>
        public void ReceiveEvent(AppThemeUpdatedEventArgs args)
        {
            // Only HighContrast sets the flag; every other theme clears it.
            HighContrastProperties.SetIsHighContrast(this, args.AppTheme == AppThemes.HighContrast);
        }

        /// <inheritdoc/>
        public async void ReceiveEvent(TextScaleFactorChangedEventArgs args)
        {
            // Queuing through the control's Dispatcher runs the update on the control's own
            // thread, even if the text scale change is raised on another thread.
            await Dispatcher.InvokeAsync(() =>
            {
                UpdateMaxTextHeight();
            });
        }
    }
}
