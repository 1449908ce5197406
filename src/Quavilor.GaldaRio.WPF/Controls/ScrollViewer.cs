/*
 * Extends the WPF scroll viewer with auto-hiding scroll bars, thumbs that shrink and grow, a
 * rounded opacity mask over the content, and item-based smooth wheel scrolling. OnApplyTemplate
 * finds the two template scroll bars and wires mouse, scroll and enable events, a horizontal-wheel
 * hook and five dispatcher timers. Loaded then watches three attached properties and the window's
 * breakpoint changes, and Unloaded detaches them. Mouse and scroll events start storyboards that
 * set opacity, thumb size, thumb radii and track visibility on the bars. The timers delay those
 * changes: a 2 second hide, a 2 second shrink after leaving a bar, and a 400 ms grow after
 * entering one.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using Quavilor.GaldaRio.WPF.AttachedProperties;
using Quavilor.GaldaRio.WPF.Controls.Enums;
using Quavilor.GaldaRio.WPF.Controls.ScrollViewerPrimitives;
using Quavilor.GaldaRio.WPF.EventHandlers;
using Quavilor.GaldaRio.WPF.Interfaces;
using Quavilor.GaldaRio.WPF.Util;
using Quavilor.GaldaRio.WPF.Util.Win32;
using EventArgs = System.EventArgs;
using ScrollViewerProperties = Quavilor.GaldaRio.WPF.AttachedProperties.ScrollViewer;

namespace Quavilor.GaldaRio.WPF.Controls
{
    public class ScrollViewer : System.Windows.Controls.ScrollViewer
    {
        #region Global variables

        /// <summary>
        /// Loaded once per instance in the constructor from the library's own component resources.
        /// </summary>
        private ResourceDictionary _resourceDictionary;

        /// <summary>
        /// Created in OnApplyTemplate; its MouseHWheeled event is the only source of horizontal
        /// wheel scrolling here.
        /// </summary>
        private MouseHWheelHook _mouseHorizontalWheelHooker;

        /// <summary>
        /// Wheel delta not yet turned into whole scroll steps, carried between PreviewMouseWheel
        /// events so small deltas can add up before the view moves.
        /// </summary>
        private int _deltaSum;

        /// <summary>
        /// Counts down 2 seconds after the last mouse move over the content and then fades both
        /// bars out.
        /// </summary>
        private DispatcherTimer _hideTransitionTimer;

        /// <summary>
        /// Counts down 2 seconds after the pointer leaves the vertical bar and then shrinks its
        /// thumb and hides its track.
        /// </summary>
        private DispatcherTimer _verticalScrollPanningTransitionTimer;

        private DispatcherTimer _horizontalScrollPanningTransitionTimer;

        /// <summary>
        /// Counts down 400 ms after the pointer enters the vertical bar and then grows its thumb
        /// and shows its track.
        /// </summary>
        private DispatcherTimer _verticalScrollNormalTransitionTimer;

        private DispatcherTimer _horizontalScrollNormalTransitionTimer;

        /// <summary>
        /// One flag shared by both bars. While set, mouse moves and scroll changes over the content
        /// do not show the bars or restart the hide countdown.
        /// </summary>
        private bool _isMouseOnScrollBar;

        /// <summary>
        /// Taken from the template part; stays null if the template has no such ScrollBar, and
        /// every method that uses it checks for that first.
        /// </summary>
        private ScrollBar _verticalScrollBar;

        private ScrollBar _horizontalScrollBar;

        /// <summary>
        /// Kept so that Unloaded can unsubscribe from the same window it subscribed to, even if the
        /// control has since moved.
        /// </summary>
        private IWindowBreakpointRangeTypeProvider _windowBreakpointRangeTypeProvider;

        private const double _contentAreaWideMaxWidth = 2016;

        private const double _contentAreaNarrowMaxWidth = 1344;

        /// <summary>
        /// Sizes in device-independent units. The normal size is the full thumb thickness and the
        /// base bar thickness, which becomes 24 outside the small breakpoint; the small size is the
        /// thin thumb shown while panning.
        /// </summary>
        private const double _scrollBarNormalSize = 12;

        private const double _scrollBarSmallSize = 4;

        private const double _scrollThumbNormalSize = 6;

        private const double _scrollThumbSmallSize = 2;

        #endregion

        #region ScrollViewer interface implementation

        /// <summary>
        /// Subscribes to Loaded and Unloaded here, because the property watchers and the window
        /// subscription must follow the control's time in the visual tree.
        /// </summary>
        public ScrollViewer()
        {
            var resourceDictionaryRelativePath = "/Quavilor.GaldaRio.WPF;component/Controls/ScrollViewerResources.xaml";

            // The URI is a relative pack path into this assembly; LoadComponent throws if the
            // resource cannot be found, so construction fails rather than continuing without it.
            _resourceDictionary = (ResourceDictionary)Application.LoadComponent(new Uri(resourceDictionaryRelativePath, UriKind.Relative));

            Loaded += ScrollViewer_Loaded;
            Unloaded += ScrollViewer_Unloaded;
        }

        /// <summary>
        /// Runs whenever a template is applied. The bar fields it fills are read by the Loaded
        /// setup, the storyboard builders and the timer handlers.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            AttachScrollViewerEventHandler();

            // The template parts are looked up by name; a missing part or one that is not a
            // ScrollBar leaves the field null, and the matching event wiring is skipped.
            _verticalScrollBar = Template.FindName("PART_VerticalScrollBar", this) as ScrollBar;
            AttachScrollBarEventHandler(_verticalScrollBar);

            _horizontalScrollBar = Template.FindName("PART_HorizontalScrollBar", this) as ScrollBar;
            AttachScrollBarEventHandler(_horizontalScrollBar);

            // Builds a new hook bound to this control, with this control's handler attached.
            AttachMouseHorizontalWheelEventHandler();

            // The timers must exist before any mouse or scroll event arrives, because the handlers
            // call Stop and Start on them without null checks.
            InitializeTransitionTimer();
        }

        private void AttachWindowBreakpointRangeTypeChangedEventHandler()
        {
            // If the window is not yet known, or does not provide breakpoint changes, the bar
            // width is set only at load and on spacing changes. Attached on each load and removed
            // on Unloaded.
            if (Window.GetWindow(this) is IWindowBreakpointRangeTypeProvider provider)
            {
                provider.WindowBreakpointRangeTypeChanged += Window_WindowBreakpointRangeTypeChanged;
                _windowBreakpointRangeTypeProvider = provider;
            }
        }

        private void AttachScrollViewerEventHandler()
        {
            MouseEnter += ScrollViewer_MouseEnter;
            MouseLeave += ScrollViewer_MouseLeave;
            MouseMove += ScrollViewer_MouseMove;
            ScrollChanged += ScrollViewer_ScrollChanged;
            PreviewMouseWheel += ScrollViewer_PreviewMouseWheel;
            IsEnabledChanged += ScrollViewer_IsEnabledChanged;
        }

        /// <summary>
        /// The handlers are chosen by orientation rather than by which field was passed, so each
        /// bar gets the handlers for its own axis.
        /// </summary>
        private void AttachScrollBarEventHandler(ScrollBar scrollBar)
        {
            if (scrollBar is null)
                return;

            if (scrollBar.Orientation == Orientation.Vertical)
            {
                scrollBar.MouseEnter += VerticalScrollbar_MouseEnter;
                scrollBar.MouseLeave += VerticalScrollbar_MouseLeave;
            }
            else
            {
                scrollBar.MouseEnter += HorizontalScrollbar_MouseEnter;
                scrollBar.MouseLeave += HorizontalScrollbar_MouseLeave;
            }
        }

        /// <summary>
        /// A positive or negative wheel value from the hook becomes a single line step in LineRight
        /// or LineLeft.
        /// </summary>
        private void AttachMouseHorizontalWheelEventHandler()
        {
            _mouseHorizontalWheelHooker = new MouseHWheelHook(this);
            _mouseHorizontalWheelHooker.MouseHWheeled += MouseHorizontalWheelHooker_MouseHWheeled;
        }

        /// <summary>
        /// Both panning timers and the hide timer wait 2000 ms, and both normal timers wait 400 ms.
        /// Each tick handler stops its own timer, so every timer fires once per Start.
        /// </summary>
        private void InitializeTransitionTimer()
        {
            _hideTransitionTimer = new DispatcherTimer();
            _hideTransitionTimer.Interval = TimeSpan.FromMilliseconds(2000);
            _hideTransitionTimer.Tick += HideTransitionTimer_Tick;

            _verticalScrollPanningTransitionTimer = new DispatcherTimer();
            _verticalScrollPanningTransitionTimer.Interval = TimeSpan.FromMilliseconds(2000);
            _verticalScrollPanningTransitionTimer.Tick += VerticalScrollPanningTransitionTimer_Tick;

            _horizontalScrollPanningTransitionTimer = new DispatcherTimer();
            _horizontalScrollPanningTransitionTimer.Interval = TimeSpan.FromMilliseconds(2000);
            _horizontalScrollPanningTransitionTimer.Tick += HorizontalScrollPanningTransitionTimer_Tick;

            _verticalScrollNormalTransitionTimer = new DispatcherTimer();
            _verticalScrollNormalTransitionTimer.Interval = TimeSpan.FromMilliseconds(400);
            _verticalScrollNormalTransitionTimer.Tick += VerticalScrollNormalTransitionTimer_Tick;

            _horizontalScrollNormalTransitionTimer = new DispatcherTimer();
            _horizontalScrollNormalTransitionTimer.Interval = TimeSpan.FromMilliseconds(400);
            _horizontalScrollNormalTransitionTimer.Tick += HorizontalScrollNormalTransitionTimer_Tick;
        }

        /// <summary>
        /// Stop followed by Start restarts the 2 second countdown, so steady mouse movement keeps
        /// pushing the hide back.
        /// </summary>
        private void StartHideTransitionTimer()
        {
            _hideTransitionTimer.Stop();
            _hideTransitionTimer.Start();
        }

        /// <summary>
        /// Cancels the pending hide and any pending grow on this axis, so leaving the bar ends in
        /// the thin thumb rather than a fade-out or a late grow.
        /// </summary>
        private void StartVerticalScrollPanningTransitionTimer()
        {
            _hideTransitionTimer.Stop();
            _verticalScrollPanningTransitionTimer.Stop();
            _verticalScrollNormalTransitionTimer.Stop();

            _verticalScrollPanningTransitionTimer.Start();
        }

        private void StartHorizontalScrollPanningTransitionTimer()
        {
            _hideTransitionTimer.Stop();
            _horizontalScrollPanningTransitionTimer.Stop();
            _horizontalScrollNormalTransitionTimer.Stop();

            _horizontalScrollPanningTransitionTimer.Start();
        }

        /// <summary>
        /// Entering the bar cancels the hide and the pending shrink on this axis. The grow only
        /// happens if the pointer is still there when the timer fires, since leaving stops the
        /// normal timer.
        /// </summary>
        private void StartVerticalScrollNormalTransitionTimer()
        {
            _hideTransitionTimer.Stop();
            _verticalScrollPanningTransitionTimer.Stop();

            _verticalScrollNormalTransitionTimer.Start();
        }

        private void StartHorizontalScrollNormalTransitionTimer()
        {
            _hideTransitionTimer.Stop();
            _horizontalScrollPanningTransitionTimer.Stop();

            _horizontalScrollNormalTransitionTimer.Start();
        }

        /// <summary>
        /// Used when the pointer leaves the control or the enabled state changes, so no delayed
        /// transition fires after those storyboards have set the final look.
        /// </summary>
        private void StopAllTransitionTimer()
        {
            _hideTransitionTimer.Stop();
            _verticalScrollPanningTransitionTimer.Stop();
            _horizontalScrollPanningTransitionTimer.Stop();
            _verticalScrollNormalTransitionTimer.Stop();
            _horizontalScrollNormalTransitionTimer.Stop();
        }

        /// <summary>
        /// Builds a black border sized to the template's content border and uses it as that
        /// border's opacity mask. Content shows only where the mask is opaque, so with a corner
        /// radius of 16 the content corners are cut round.
        /// </summary>
        private void SetScrollContentOpacityMask()
        {
            var outerBorder = Template.FindName("ScrollContentPresenterBoder", this) as Border;

            // Returns without a mask when the template has no border of that name.
            if (outerBorder is null)
                return;

            var maskingBorder = new Border();

            // Bound by element name so the mask follows the border's actual size when it changes,
            // rather than keeping the size it had when the mask was built.
            var widthBinding = new Binding("ActualWidth") { ElementName = "ScrollContentPresenterBoder" };
            maskingBorder.SetBinding(WidthProperty, widthBinding);

            var heightBinding = new Binding("ActualHeight") { ElementName = "ScrollContentPresenterBoder" };
            maskingBorder.SetBinding(HeightProperty, heightBinding);

            // Only the mask's alpha matters; any opaque color would give the same result.
            maskingBorder.Background = Brushes.Black;

            if (GetIsMaskingRoundCorner())
            {
                maskingBorder.CornerRadius = new CornerRadius(16);
            }
            else
            {
                maskingBorder.CornerRadius = new CornerRadius(0);
            }

            // A new brush replaces the old mask each time, so toggling the round-corner property
            // simply rebuilds it.
            var visualBrush = new VisualBrush(maskingBorder);

            outerBorder.OpacityMask = visualBrush;
        }

        /// <summary>
        /// Sets the bar thickness from the window width: 12 when WindowUtil puts the width in the
        /// small breakpoint range, otherwise 24. It needs both bars and a window; if any is missing
        /// it leaves the sizes unchanged.
        /// </summary>
        private void SetScrollContentMaxWidthAndMargin()
        {
            if (_verticalScrollBar is null || _horizontalScrollBar is null)
                return;

            var win = Window.GetWindow(this);

            if (win is null)
                return;

            // For example, a window whose width maps to Small gives a 12 wide vertical bar and a
            // 12 high horizontal bar; any other range gives 24 for both.
            if (WindowUtil.GetWindowBreakpointRangeType(win.ActualWidth) == WindowBreakpointRangeType.Small)
            {
                _verticalScrollBar.Width = _scrollBarNormalSize;
                _horizontalScrollBar.Height = _scrollBarNormalSize;
            }
            else
            {
                _verticalScrollBar.Width = _scrollBarNormalSize * 2;
                _horizontalScrollBar.Height = _scrollBarNormalSize * 2;
            }
        }

        /// <summary>
        /// The attached margin value goes on the top and bottom of the vertical bar only; for
        /// example, 8 gives Thickness(0, 8, 0, 8).
        /// </summary>
        private void SetVerticalScrollBarMargin()
        {
            if (_verticalScrollBar is null)
                return;

            var verticalScrollBarMargin = GetVerticalScrollBarMargin();

            // Negative values fall back to no margin instead of being passed to the layout.
            if (verticalScrollBarMargin < 0)
            {
                _verticalScrollBar.Margin = new Thickness(0, 0, 0, 0);
            }
            else
            {
                _verticalScrollBar.Margin = new Thickness(0, verticalScrollBarMargin, 0, verticalScrollBarMargin);
            }
        }

        /// <summary>
        /// Reads the attached property as text and parses it. A null value or text that is not a
        /// boolean yields false, so the mask stays square.
        /// </summary>
        private bool GetIsMaskingRoundCorner()
        {
            var isMaskingRoundCornerValue = GetValue(ScrollViewerProperties.IsMaskingRoundCornerProperty)?.ToString();

            if (!bool.TryParse(isMaskingRoundCornerValue, out var result))
                return false;

            return result;
        }

        /// <summary>
        /// A null or unparsable value yields 0, which SetVerticalScrollBarMargin turns into no
        /// margin.
        /// </summary>
        private double GetVerticalScrollBarMargin()
        {
            var verticalScrollBarMarginValue = GetValue(ScrollViewerProperties.VerticalScrollBarMarginProperty)?.ToString();

            if (!double.TryParse(verticalScrollBarMarginValue, out var result))
                return 0;

            return result;
        }

        /// <summary>
        /// Fades the opacity of each present bar to 0. When UI animations are turned off the
        /// duration is zero, so the change is immediate.
        /// </summary>
        private Storyboard CreateHideModeStoryboard(bool isAnimationEnabled)
        {
            var storyboard = new Storyboard();

            if (_verticalScrollBar != null)
            {
                // Begin uses the default handoff, which replaces any running opacity animation on
                // the bar, so a show and a hide started close together do not fight.
                var opacityAnimation = new DoubleAnimation(0, isAnimationEnabled ? TimeSpan.FromSeconds(0.1) : TimeSpan.Zero);
                Storyboard.SetTarget(opacityAnimation, _verticalScrollBar);
                Storyboard.SetTargetProperty(opacityAnimation, new PropertyPath(OpacityProperty));

                storyboard.Children.Add(opacityAnimation);
            }

            if (_horizontalScrollBar != null)
            {
                var opacityAnimation = new DoubleAnimation(0, isAnimationEnabled ? TimeSpan.FromSeconds(0.1) : TimeSpan.Zero);
                Storyboard.SetTarget(opacityAnimation, _horizontalScrollBar);
                Storyboard.SetTargetProperty(opacityAnimation, new PropertyPath(OpacityProperty));

                storyboard.Children.Add(opacityAnimation);
            }

            return storyboard;
        }

        /// <summary>
        /// The counterpart of the hide storyboard: it fades each present bar's opacity to 1 over
        /// the same duration.
        /// </summary>
        private Storyboard CreateShowModeStoryboard(bool isAnimationEnabled)
        {
            var storyboard = new Storyboard();

            if (_verticalScrollBar != null)
            {
                var opacityAnimation = new DoubleAnimation(1, isAnimationEnabled ? TimeSpan.FromSeconds(0.1) : TimeSpan.Zero);
                Storyboard.SetTarget(opacityAnimation, _verticalScrollBar);
                Storyboard.SetTargetProperty(opacityAnimation, new PropertyPath(OpacityProperty));

                storyboard.Children.Add(opacityAnimation);
            }

            if (_horizontalScrollBar != null)
            {
                var opacityAnimation = new DoubleAnimation(1, isAnimationEnabled ? TimeSpan.FromSeconds(0.1) : TimeSpan.Zero);
                Storyboard.SetTarget(opacityAnimation, _horizontalScrollBar);
                Storyboard.SetTargetProperty(opacityAnimation, new PropertyPath(OpacityProperty));

                storyboard.Children.Add(opacityAnimation);
            }

            return storyboard;
        }

        /// <summary>
        /// Forces the track of each present bar to Visible at time zero. Opacity is left alone, so
        /// the bars keep whatever opacity they had when the control was disabled.
        /// </summary>
        private Storyboard CreateDisableModeStoryboard()
        {
            var storyboard = new Storyboard();

            if (_verticalScrollBar != null)
            {
                var objectUsingKeyFrameAnimation = new ObjectAnimationUsingKeyFrames();
                // A discrete key frame at zero switches the value at once; animations cannot
                // interpolate between Visibility values.
                objectUsingKeyFrameAnimation.KeyFrames.Add(new DiscreteObjectKeyFrame(Visibility.Visible, KeyTime.FromTimeSpan(new TimeSpan(0, 0, 0))));
                Storyboard.SetTarget(objectUsingKeyFrameAnimation, _verticalScrollBar);
                Storyboard.SetTargetProperty(objectUsingKeyFrameAnimation, new PropertyPath(ScrollBarProperties.TrackVisibilityProperty));

                storyboard.Children.Add(objectUsingKeyFrameAnimation);
            }

            if (_horizontalScrollBar != null)
            {
                var objectUsingKeyFrameAnimation = new ObjectAnimationUsingKeyFrames();
                objectUsingKeyFrameAnimation.KeyFrames.Add(new DiscreteObjectKeyFrame(Visibility.Visible, KeyTime.FromTimeSpan(new TimeSpan(0, 0, 0))));
                Storyboard.SetTarget(objectUsingKeyFrameAnimation, _horizontalScrollBar);
                Storyboard.SetTargetProperty(objectUsingKeyFrameAnimation, new PropertyPath(ScrollBarProperties.TrackVisibilityProperty));

                storyboard.Children.Add(objectUsingKeyFrameAnimation);
            }

            return storyboard;
        }

        /// <summary>
        /// The thin vertical state: the thumb width goes to 4, both corner radii go to 2, and the
        /// track is hidden at once. This storyboard is empty when there is no vertical bar.
        /// </summary>
        private Storyboard CreateVerticalScrollPanningModeStoryboard(bool isAnimationEnabled)
        {
            var storyboard = new Storyboard();

            if (_verticalScrollBar != null)
            {
                // The thumb thickness is animated through an attached property on the bar, so the
                // bar's template is expected to bind its thumb to it.
                var widthAnimation = new DoubleAnimation(_scrollBarSmallSize, isAnimationEnabled ? TimeSpan.FromSeconds(0.1) : TimeSpan.Zero);
                Storyboard.SetTarget(widthAnimation, _verticalScrollBar);
                Storyboard.SetTargetProperty(widthAnimation, new PropertyPath(ScrollBarProperties.ThumbWidthProperty));

                storyboard.Children.Add(widthAnimation);

                var thumbRadiusXAnimation = new DoubleAnimation(_scrollThumbSmallSize, isAnimationEnabled ? TimeSpan.FromSeconds(0.1) : TimeSpan.Zero);
                Storyboard.SetTarget(thumbRadiusXAnimation, _verticalScrollBar);
                Storyboard.SetTargetProperty(thumbRadiusXAnimation, new PropertyPath(ScrollBarProperties.ThumbRadiusXProperty));

                storyboard.Children.Add(thumbRadiusXAnimation);

                var thumbRadiusYAnimation = new DoubleAnimation(_scrollThumbSmallSize, isAnimationEnabled ? TimeSpan.FromSeconds(0.1) : TimeSpan.Zero);
                Storyboard.SetTarget(thumbRadiusYAnimation, _verticalScrollBar);
                Storyboard.SetTargetProperty(thumbRadiusYAnimation, new PropertyPath(ScrollBarProperties.ThumbRadiusYProperty));

                storyboard.Children.Add(thumbRadiusYAnimation);

                var objectUsingKeyFrameAnimation = new ObjectAnimationUsingKeyFrames();
                objectUsingKeyFrameAnimation.KeyFrames.Add(new DiscreteObjectKeyFrame(Visibility.Hidden, KeyTime.FromTimeSpan(new TimeSpan(0, 0, 0))));
                Storyboard.SetTarget(objectUsingKeyFrameAnimation, _verticalScrollBar);
                Storyboard.SetTargetProperty(objectUsingKeyFrameAnimation, new PropertyPath(ScrollBarProperties.TrackVisibilityProperty));

                storyboard.Children.Add(objectUsingKeyFrameAnimation);
            }

            return storyboard;
        }

        /// <summary>
        /// The full vertical state: the thumb width goes to 12, both corner radii go to 6, and the
        /// track is shown. This exactly reverses the panning storyboard.
        /// </summary>
        private Storyboard CreateVerticalScrollNormalModeStoryboard(bool isAnimationEnabled)
        {
            var storyboard = new Storyboard();

            if (_verticalScrollBar != null)
            {
                var widthAnimation = new DoubleAnimation(_scrollBarNormalSize, isAnimationEnabled ? TimeSpan.FromSeconds(0.1) : TimeSpan.Zero);
                Storyboard.SetTarget(widthAnimation, _verticalScrollBar);
                Storyboard.SetTargetProperty(widthAnimation, new PropertyPath(ScrollBarProperties.ThumbWidthProperty));

                storyboard.Children.Add(widthAnimation);

                var thumbRadiusXAnimation = new DoubleAnimation(_scrollThumbNormalSize, isAnimationEnabled ? TimeSpan.FromSeconds(0.1) : TimeSpan.Zero);
                Storyboard.SetTarget(thumbRadiusXAnimation, _verticalScrollBar);
                Storyboard.SetTargetProperty(thumbRadiusXAnimation, new PropertyPath(ScrollBarProperties.ThumbRadiusXProperty));

                storyboard.Children.Add(thumbRadiusXAnimation);

                var thumbRadiusYAnimation = new DoubleAnimation(_scrollThumbNormalSize, isAnimationEnabled ? TimeSpan.FromSeconds(0.1) : TimeSpan.Zero);
                Storyboard.SetTarget(thumbRadiusYAnimation, _verticalScrollBar);
                Storyboard.SetTargetProperty(thumbRadiusYAnimation, new PropertyPath(ScrollBarProperties.ThumbRadiusYProperty));

                storyboard.Children.Add(thumbRadiusYAnimation);

                var objectUsingKeyFrameAnimation = new ObjectAnimationUsingKeyFrames();
                objectUsingKeyFrameAnimation.KeyFrames.Add(new DiscreteObjectKeyFrame(Visibility.Visible, KeyTime.FromTimeSpan(new TimeSpan(0, 0, 0))));
                Storyboard.SetTarget(objectUsingKeyFrameAnimation, _verticalScrollBar);
                Storyboard.SetTargetProperty(objectUsingKeyFrameAnimation, new PropertyPath(ScrollBarProperties.TrackVisibilityProperty));

                storyboard.Children.Add(objectUsingKeyFrameAnimation);
            }

            return storyboard;
        }

        /// <summary>
        /// The horizontal twin of the vertical panning storyboard: the thumb height goes to 4, the
        /// radii go to 2, and the track is hidden.
        /// </summary>
        private Storyboard CreateHorizontalScrollPanningModeStoryboard(bool isAnimationEnabled)
        {
            var storyboard = new Storyboard();

            if (_horizontalScrollBar != null)
            {
                var heightAnimation = new DoubleAnimation(_scrollBarSmallSize, isAnimationEnabled ? TimeSpan.FromSeconds(0.1) : TimeSpan.Zero);
                Storyboard.SetTarget(heightAnimation, _horizontalScrollBar);
                Storyboard.SetTargetProperty(heightAnimation, new PropertyPath(ScrollBarProperties.ThumbHeightProperty));

                storyboard.Children.Add(heightAnimation);

                var thumbRadiusXAnimation = new DoubleAnimation(_scrollThumbSmallSize, isAnimationEnabled ? TimeSpan.FromSeconds(0.1) : TimeSpan.Zero);
                Storyboard.SetTarget(thumbRadiusXAnimation, _horizontalScrollBar);
                Storyboard.SetTargetProperty(thumbRadiusXAnimation, new PropertyPath(ScrollBarProperties.ThumbRadiusXProperty));

                storyboard.Children.Add(thumbRadiusXAnimation);

                var thumbRadiusYAnimation = new DoubleAnimation(_scrollThumbSmallSize, isAnimationEnabled ? TimeSpan.FromSeconds(0.1) : TimeSpan.Zero);
                Storyboard.SetTarget(thumbRadiusYAnimation, _horizontalScrollBar);
                Storyboard.SetTargetProperty(thumbRadiusYAnimation, new PropertyPath(ScrollBarProperties.ThumbRadiusYProperty));

                storyboard.Children.Add(thumbRadiusYAnimation);

                var objectUsingKeyFrameAnimation = new ObjectAnimationUsingKeyFrames();
                objectUsingKeyFrameAnimation.KeyFrames.Add(new DiscreteObjectKeyFrame(Visibility.Hidden, KeyTime.FromTimeSpan(new TimeSpan(0, 0, 0))));
                Storyboard.SetTarget(objectUsingKeyFrameAnimation, _horizontalScrollBar);
                Storyboard.SetTargetProperty(objectUsingKeyFrameAnimation, new PropertyPath(ScrollBarProperties.TrackVisibilityProperty));

                storyboard.Children.Add(objectUsingKeyFrameAnimation);
            }

            return storyboard;
        }

        /// <summary>
        /// The horizontal twin of the vertical normal storyboard: the thumb height goes back to 12,
        /// the radii go to 6, and the track is shown.
        /// </summary>
        private Storyboard CreateHorizontalScrollNormalModeStoryboard(bool isAnimationEnabled)
        {
            var storyboard = new Storyboard();

            if (_horizontalScrollBar != null)
            {
                var heightAnimation = new DoubleAnimation(_scrollBarNormalSize, isAnimationEnabled ? TimeSpan.FromSeconds(0.1) : TimeSpan.Zero);
                Storyboard.SetTarget(heightAnimation, _horizontalScrollBar);
                Storyboard.SetTargetProperty(heightAnimation, new PropertyPath(ScrollBarProperties.ThumbHeightProperty));

                storyboard.Children.Add(heightAnimation);

                var thumbRadiusXAnimation = new DoubleAnimation(_scrollThumbNormalSize, isAnimationEnabled ? TimeSpan.FromSeconds(0.1) : TimeSpan.Zero);
                Storyboard.SetTarget(thumbRadiusXAnimation, _horizontalScrollBar);
                Storyboard.SetTargetProperty(thumbRadiusXAnimation, new PropertyPath(ScrollBarProperties.ThumbRadiusXProperty));

                storyboard.Children.Add(thumbRadiusXAnimation);

                var thumbRadiusYAnimation = new DoubleAnimation(_scrollThumbNormalSize, isAnimationEnabled ? TimeSpan.FromSeconds(0.1) : TimeSpan.Zero);
                Storyboard.SetTarget(thumbRadiusYAnimation, _horizontalScrollBar);
                Storyboard.SetTargetProperty(thumbRadiusYAnimation, new PropertyPath(ScrollBarProperties.ThumbRadiusYProperty));

                storyboard.Children.Add(thumbRadiusYAnimation);

                var objectUsingKeyFrameAnimation = new ObjectAnimationUsingKeyFrames();
                objectUsingKeyFrameAnimation.KeyFrames.Add(new DiscreteObjectKeyFrame(Visibility.Visible, KeyTime.FromTimeSpan(new TimeSpan(0, 0, 0))));
                Storyboard.SetTarget(objectUsingKeyFrameAnimation, _horizontalScrollBar);
                Storyboard.SetTargetProperty(objectUsingKeyFrameAnimation, new PropertyPath(ScrollBarProperties.TrackVisibilityProperty));

                storyboard.Children.Add(objectUsingKeyFrameAnimation);
            }

            return storyboard;
        }
        #endregion

        #region ScrollViewer event handler

        /// <summary>
        /// Loaded can fire more than once as the control is moved in and out of the tree, and each
        /// time it pairs with the removals done in Unloaded.
        /// </summary>
        private void ScrollViewer_Loaded(object sender, RoutedEventArgs e)
        {
            // Property changes are watched through descriptors while the control is loaded. These
            // hold a reference to this control until Unloaded removes them.
            DependencyPropertyDescriptor.FromProperty(Responsiveness.IsFlexibleSpacingProperty, typeof(ScrollViewer)).AddValueChanged(this, ScrollViewer_IsFlexibleSpacingChanged);
            DependencyPropertyDescriptor.FromProperty(ScrollViewerProperties.IsMaskingRoundCornerProperty, typeof(ScrollViewer)).AddValueChanged(this, ScrollViewer_IsMaskingRoundCornerChanged);
            DependencyPropertyDescriptor.FromProperty(ScrollViewerProperties.VerticalScrollBarMarginProperty, typeof(ScrollViewer)).AddValueChanged(this, ScrollViewer_VerticalScrollBarMarginChanged);
            AttachWindowBreakpointRangeTypeChangedEventHandler();

            // The three setters run after the watchers are attached, so the initial state matches
            // the current property values and later changes go through the same methods.
            SetScrollContentMaxWidthAndMargin();
            SetScrollContentOpacityMask();
            SetVerticalScrollBarMargin();
        }

        /// <summary>
        /// The descriptors and the window's event would keep this control alive; Loaded attaches
        /// them again.
        /// </summary>
        private void ScrollViewer_Unloaded(object sender, RoutedEventArgs e)
        {
            DependencyPropertyDescriptor.FromProperty(Responsiveness.IsFlexibleSpacingProperty, typeof(ScrollViewer)).RemoveValueChanged(this, ScrollViewer_IsFlexibleSpacingChanged);
            DependencyPropertyDescriptor.FromProperty(ScrollViewerProperties.IsMaskingRoundCornerProperty, typeof(ScrollViewer)).RemoveValueChanged(this, ScrollViewer_IsMaskingRoundCornerChanged);
            DependencyPropertyDescriptor.FromProperty(ScrollViewerProperties.VerticalScrollBarMarginProperty, typeof(ScrollViewer)).RemoveValueChanged(this, ScrollViewer_VerticalScrollBarMarginChanged);

            if (_windowBreakpointRangeTypeProvider != null)
            {
                _windowBreakpointRangeTypeProvider.WindowBreakpointRangeTypeChanged -= Window_WindowBreakpointRangeTypeChanged;
                _windowBreakpointRangeTypeProvider = null;
            }
        }
        #endregion

        #region Window event handler

        /// <summary>
        /// Only the bar thickness depends on the breakpoint, so this is the only thing redone here.
        /// </summary>
        private void Window_WindowBreakpointRangeTypeChanged(object sender, WindowBreackpointRangeTypeChangedEventArgs e)
        {
            SetScrollContentMaxWidthAndMargin();
        }

        #endregion

        #region ScrollBar event handler

        /// <summary>
        /// Each mouse move over the content shows both bars and restarts the 2 second hide
        /// countdown. Moves over a bar are ignored, so the bars stay visible while the pointer is
        /// on them.
        /// </summary>
        private void ScrollViewer_MouseMove(object sender, MouseEventArgs e)
        {
            if (_isMouseOnScrollBar)
                return;

            var storyboard = CreateShowModeStoryboard(UISettingsWrapper.Instance.AnimationsEnabled);
            storyboard.Begin(this);

            // For example, a move at 0 s and another at 1.5 s give a fade-out at 3.5 s, unless the
            // pointer enters a bar first.
            StartHideTransitionTimer();
        }

        /// <summary>
        /// Shows the bars on any scroll change but does not restart the hide timer. A countdown
        /// already running from a mouse move will still hide them when it fires.
        /// </summary>
        private void ScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            if (_isMouseOnScrollBar)
                return;

            var storyboard = CreateShowModeStoryboard(UISettingsWrapper.Instance.AnimationsEnabled);
            storyboard.Begin(this);
        }

        /// <summary>
        /// The hook reports the raw wheel value. Any positive value scrolls one line right, and
        /// zero or negative values scroll one line left.
        /// </summary>
        private void MouseHorizontalWheelHooker_MouseHWheeled(object sender, Util.Win32.EventArgs.MouseWheelEventArgs e)
        {
            if (e.WheelData > 0)
                LineRight();
            else
                LineLeft();
        }

        /// <summary>
        /// Shows the bars without checking the scroll-bar flag; the hide countdown only starts with
        /// the first mouse move.
        /// </summary>
        private void ScrollViewer_MouseEnter(object sender, MouseEventArgs e)
        {
            var storyboard = CreateShowModeStoryboard(UISettingsWrapper.Instance.AnimationsEnabled);
            storyboard.Begin(this);
        }

        /// <summary>
        /// Leaving the control cancels every delayed transition first, then shrinks both thumbs,
        /// hides both tracks and fades both bars out at once.
        /// </summary>
        private void ScrollViewer_MouseLeave(object sender, MouseEventArgs e)
        {
            StopAllTransitionTimer();

            var verticalScrollPanningStoryboard = CreateVerticalScrollPanningModeStoryboard(UISettingsWrapper.Instance.AnimationsEnabled);
            var horizontalScrollPanningStoryboard = CreateHorizontalScrollPanningModeStoryboard(UISettingsWrapper.Instance.AnimationsEnabled);
            var hideStoryboard = CreateHideModeStoryboard(UISettingsWrapper.Instance.AnimationsEnabled);

            verticalScrollPanningStoryboard.Begin(this);
            horizontalScrollPanningStoryboard.Begin(this);
            hideStoryboard.Begin(this);
        }

        private void VerticalScrollbar_MouseEnter(object sender, MouseEventArgs e)
        {
            _isMouseOnScrollBar = true;

            StartVerticalScrollNormalTransitionTimer();
        }

        private void VerticalScrollbar_MouseLeave(object sender, MouseEventArgs e)
        {
            _isMouseOnScrollBar = false;

            StartVerticalScrollPanningTransitionTimer();
        }

        private void HorizontalScrollbar_MouseEnter(object sender, MouseEventArgs e)
        {
            _isMouseOnScrollBar = true;

            StartHorizontalScrollNormalTransitionTimer();
        }

        private void HorizontalScrollbar_MouseLeave(object sender, MouseEventArgs e)
        {
            _isMouseOnScrollBar = false;

            StartHorizontalScrollPanningTransitionTimer();
        }

        #endregion

        #region IsEnabled event handler

        /// <summary>
        /// Stops all timers so that a transition started while enabled cannot override the look
        /// chosen here.
        /// </summary>
        private void ScrollViewer_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            StopAllTransitionTimer();

            // Becoming enabled hides the bars until the mouse shows them again. Becoming disabled
            // only shows the tracks; the fade is not touched.
            if (IsEnabled)
            {
                var storyboard = CreateHideModeStoryboard(UISettingsWrapper.Instance.AnimationsEnabled);
                storyboard.Begin(this);
            }
            else
            {
                var storyboard = CreateDisableModeStoryboard();
                storyboard.Begin(this);
            }
        }

        #endregion

        #region Event handler of transition timer

        /// <summary>
        /// Fires once, 2 seconds after the last restart, then fades both bars out.
        /// </summary>
        private void HideTransitionTimer_Tick(object sender, EventArgs e)
        {
            _hideTransitionTimer.Stop();

            var storyboard = CreateHideModeStoryboard(UISettingsWrapper.Instance.AnimationsEnabled);
            storyboard.Begin(this);
        }

        /// <summary>
        /// Fires once, 2 seconds after the pointer left the vertical bar, then applies the thin
        /// vertical state.
        /// </summary>
        private void VerticalScrollPanningTransitionTimer_Tick(object sender, EventArgs e)
        {
            _verticalScrollPanningTransitionTimer.Stop();

            var storyboard = CreateVerticalScrollPanningModeStoryboard(UISettingsWrapper.Instance.AnimationsEnabled);
            storyboard.Begin(this);

        }

        private void HorizontalScrollPanningTransitionTimer_Tick(object sender, EventArgs e)
        {
            _horizontalScrollPanningTransitionTimer.Stop();

            var storyboard = CreateHorizontalScrollPanningModeStoryboard(UISettingsWrapper.Instance.AnimationsEnabled);
            storyboard.Begin(this);
        }

        /// <summary>
        /// Also stops the hide and panning timers in case one of them was started between entering
        /// the bar and this tick, so the bar does not fade or shrink while in the full state.
        /// </summary>
        private void VerticalScrollNormalTransitionTimer_Tick(object sender, EventArgs e)
        {
            _hideTransitionTimer.Stop();
            _verticalScrollPanningTransitionTimer.Stop();
            _verticalScrollNormalTransitionTimer.Stop();

            var storyboard = CreateVerticalScrollNormalModeStoryboard(UISettingsWrapper.Instance.AnimationsEnabled);
            storyboard.Begin(this);
        }

        private void HorizontalScrollNormalTransitionTimer_Tick(object sender, EventArgs e)
        {
            _hideTransitionTimer.Stop();
            _horizontalScrollPanningTransitionTimer.Stop();
            _horizontalScrollNormalTransitionTimer.Stop();

            var storyboard = CreateHorizontalScrollNormalModeStoryboard(UISettingsWrapper.Instance.AnimationsEnabled);
            storyboard.Begin(this);
        }

        #endregion

        #region Preview mouse wheel event handler

        /// <summary>
        /// Handles the wheel itself only for item-based scrolling inside an ItemsControl. In every
        /// other case the event is left alone and the base scroll viewer scrolls as usual.
        /// </summary>
        private void ScrollViewer_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (e is null)
                return;

            if (!IsSupportItemScroll())
                return;

            // A value of -1 means the system is set to scroll one page per notch. That case is
            // left to the default handling instead of being converted into item steps.
            if (System.Windows.Forms.SystemInformation.MouseWheelScrollLines == -1)
            {
                e.Handled = false;
            }
            else
            {
                SmoothItemScroll(e.Delta);
                // Marking the event handled stops the base scroll viewer from scrolling the same
                // notch a second time.
                e.Handled = true;
            }
        }

        #endregion

        /// <summary>
        /// Item scrolling applies only when all of these hold: logical scrolling is on, the
        /// scrolling is done by a panel rather than the plain content presenter, an ItemsControl is
        /// found by VisualTreeUtil.FindAncestor from this control, and that control's scroll unit
        /// is not Pixel.
        /// </summary>
        private bool IsSupportItemScroll()
        {
            if (!CanContentScroll)
                return false;

            // When the content presenter itself does the scrolling there is no item panel, so
            // offsets are not item based.
            if (ScrollInfo is ScrollContentPresenter)
                return false;

            var itemControl = VisualTreeUtil.FindAncestor<ItemsControl>(this);

            if (itemControl is null)
                return false;

            // With a pixel scroll unit the offsets are in pixels, and item-step smoothing would
            // not apply.
            if (VirtualizingPanel.GetScrollUnit(itemControl) == ScrollUnit.Pixel)
                return false;

            return true;
        }

        /// <summary>
        /// Turns wheel delta into whole vertical offset steps at the system's lines-per-notch rate,
        /// using 120 delta units per notch, and keeps the unused remainder in _deltaSum. A zero
        /// lines setting keeps scrollDelta at 0, so nothing scrolls and the division below is never
        /// reached.
        /// </summary>
        private void SmoothItemScroll(int delta)
        {
            _deltaSum += delta;
            // For example, with 3 lines per notch, one notch up gives 120 * 3 / 120.0 = 3, so the
            // offset drops by 3. A fine-grained delta of 20 gives 0.5, which is stored until a
            // second 20 makes 40 * 3 / 120.0 = 1.
            var scrollDelta = _deltaSum * System.Windows.Forms.SystemInformation.MouseWheelScrollLines / 120.0;

            // Below one step nothing moves, and the delta keeps accumulating in _deltaSum.
            if (Math.Abs(scrollDelta) >= 1.0)
            {
                // A positive delta (wheel up) lowers the vertical offset and a negative delta
                // raises it, so -120 at 3 lines moves the view down by 3.
                ScrollToVerticalOffset(VerticalOffset - scrollDelta);
                // Converts the steps just scrolled back into wheel units and subtracts them. In
                // the 40-delta example that is 1 * 120 / 3 = 40, leaving 0; the int cast drops any
                // fraction, rounding toward zero.
                var usedWheelDelta = scrollDelta * 120 / System.Windows.Forms.SystemInformation.MouseWheelScrollLines;
                _deltaSum -= (int)usedWheelDelta;
            }
        }

        #region ScrollViewer property event handler

        /// <summary>
        /// Registered on this instance through a property descriptor; it reapplies the bar
        /// thickness whenever the attached spacing value changes.
        /// </summary>
        private void ScrollViewer_IsFlexibleSpacingChanged(object sender, EventArgs e)
        {
            if (!(sender is ScrollViewer))
                return;

            SetScrollContentMaxWidthAndMargin();
        }

        /// <summary>
        /// Rebuilds the opacity mask, so switching between round and square corners takes effect at
        /// once.
        /// </summary>
        private void ScrollViewer_IsMaskingRoundCornerChanged(object sender, EventArgs e)
        {
            if (!(sender is ScrollViewer))
                return;

            SetScrollContentOpacityMask();
        }

        /// <summary>
        /// Reapplies the top and bottom margin of the vertical bar from the new attached value.
        /// </summary>
        private void ScrollViewer_VerticalScrollBarMarginChanged(object sender, EventArgs e)
        {
            if (!(sender is ScrollViewer))
                return;

            SetVerticalScrollBarMargin();
        }

        #endregion
    }
}
