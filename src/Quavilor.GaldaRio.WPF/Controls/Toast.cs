/*
 * Shows a short-lived message control inside a panel of the placement target's window, then
 * removes it when its animation ends. Show checks the message, finds the panel (from an
 * IToastPlacementPanel target, or else the window's root Content), subscribes to the window's
 * SizeChanged, starts the timed storyboard, asks the narrator to read the message, sets MaxWidth
 * and adds the control to the panel. When the storyboard completes, the handler finds the window
 * and panel again from PlacementTarget, unsubscribes from SizeChanged, removes the control and
 * raises Closed. PlacementTarget is the state shared between Show and that completion handler.
 */
#pragma warning disable 1591  // 필수 XML 주석 무시
#pragma warning disable 1658
#pragma warning disable 1570, 1574, 1580, 1581

using Quavilor.GaldaRio.WPF.Controls.Enums;
using Quavilor.GaldaRio.WPF.Interfaces;
using Quavilor.GaldaRio.WPF.Util;
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace Quavilor.GaldaRio.WPF.Controls
{
    /// <summary>
    /// Toast.xaml에 대한 상호 작용 논리
    /// </summary>
    internal partial class Toast : UserControl
    {
        /// <summary>
        /// Each total includes both fades, so the fully visible hold is the total minus 2 × 200 ms.
        /// Short holds for 1600 ms and Long for 3100 ms.
        /// </summary>
        private const int _shortDurationMilliseconds = 2000;
        private const int _longDurationMilliseconds = 3500;
        private const int _fadeInOutStoryboardMilliseconds = 200;

        /// <summary>
        /// UpdateMaxWidth uses this width for every breakpoint range except Medium.
        /// </summary>
        private const int _wideToastMaxWidth = 540;

        /// <summary>
        /// UpdateMaxWidth uses this width only for the Medium breakpoint range.
        /// </summary>
        private const int _narrowToastMaxWidth = 410;

        /// <summary>
        /// The empty default is never shown through Show, because Show throws on a null or empty
        /// message.
        /// </summary>
        public static readonly DependencyProperty MessageProperty = DependencyProperty.Register(
            nameof(Message),
            typeof(string),
            typeof(Toast),
            new PropertyMetadata(String.Empty)
        );

        public static readonly DependencyProperty DurationProperty = DependencyProperty.Register(
            nameof(Duration),
            typeof(ToastDuration),
            typeof(Toast),
            new PropertyMetadata(ToastDuration.Short)
        );

        public Toast()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Raised only from the storyboard's Completed handler, after the control has been removed
        /// from its panel.
        /// </summary>
        public event EventHandler Closed;

        public string Message
        {
            get { return (string)GetValue(MessageProperty); }
            set { SetValue(MessageProperty, value); }
        }

        public ToastDuration Duration
        {
            get { return (ToastDuration)GetValue(DurationProperty); }
            set { SetValue(DurationProperty, value); }
        }

        /// <summary>
        /// Assigned by Show and read again when the storyboard completes, to find the window and
        /// panel to clean up.
        /// </summary>
        internal UIElement PlacementTarget { get; private set; }

        /// <summary>
        /// The properties are assigned before any check, so they keep the new values even when a
        /// later check throws.
        /// </summary>
        public bool Show(string message, ToastDuration duration, UIElement placementTarget)
        {
            Message = message;
            Duration = duration;
            PlacementTarget = placementTarget;

            if (String.IsNullOrEmpty(Message))
            {
                throw new Exception("Message is empty.");
            }

            Panel panel = GetToastPlacementPanel(PlacementTarget);
            if (panel == null)
            {
                return false;
            }

            System.Windows.Window window = Window.GetWindow(PlacementTarget);
            if (window == null)
            {
                throw new Exception("Window is null.");
            }
            // This subscription is removed in ToastStoryboard_Completed, so the window holds the
            // handler only while the toast is on screen.
            window.SizeChanged += Window_SizeChanged;

            // The storyboard reads the Duration property, so Duration must already be assigned
            // above.
            Storyboard storyboard = CreateToastStoryboard(UISettingsWrapper.Instance.AnimationsEnabled);
            storyboard.Completed += ToastStoryboard_Completed;
            // No animation names a target, so all of them act on the Opacity and Visibility of
            // ToastContent, the element passed to Begin.
            storyboard.Begin(ToastContent);
            ReadToastMessageByNarrator();

            // MaxWidth is set from the window's actual width here, as later updates from
            // SizeChanged are.
            UpdateMaxWidth(WindowUtil.GetWindowBreakpointRangeType(window.ActualWidth));

            // The control joins the panel last, after its storyboard and MaxWidth are set.
            AddToastIntoPlacementPanel(panel);
            return true;
        }

        /// <summary>
        /// Resolution order: a null target throws. A target implementing IToastPlacementPanel must
        /// return a non-null panel or this throws. Any other target uses its window's Content,
        /// which must be a Panel or this throws.
        /// </summary>
        private Panel GetToastPlacementPanel(UIElement placementTarget)
        {
            Panel toastPlacementPanel = null;
            if (placementTarget == null)
            {
                throw new Exception("Placement target is null.");
            }
            else if (placementTarget is IToastPlacementPanel iToastPlacementPanel) // 배치 타겟이 토스트 배치 타겟인 경우 토스트 배치 패널을 가져옵니다.
            {
                toastPlacementPanel = iToastPlacementPanel.GetToastPlacementPanel();
                if (toastPlacementPanel == null)
                {
                    throw new Exception("There is no panel to display the toast. You have to return a panel from the GetToastPlacementPanel method.");
                }
            }
            else // 배치 타겟이 토스트 배치 타겟이 아닌 경우 창의 루트 패널을 가져옵니다.
            {
                System.Windows.Window window = Window.GetWindow(PlacementTarget);
                if (window == null)
                {
                    throw new Exception("Window is null.");
                }

                toastPlacementPanel = window.Content as Panel;
                if (toastPlacementPanel == null)
                {
                    throw new Exception("There is no panel to display the toast on the window. You have to use a panel as the root child of the window.");
                }
            }
            return toastPlacementPanel;
        }

        private void UpdateMaxWidth(WindowBreakpointRangeType windowBreakpointRange)
        {
            // Example: a Medium range gives a MaxWidth of 410, and any other range gives 540.
            MaxWidth = windowBreakpointRange == WindowBreakpointRangeType.Medium ? _narrowToastMaxWidth : _wideToastMaxWidth;
        }

        private void AddToastIntoPlacementPanel(Panel placementPanel)
        {
            // 배치 패널이 Grid인 경우
            if (placementPanel is Grid placementGrid)
            {
                // On a Grid the toast starts at row 0 and column 0 and spans every row and column,
                // so it covers the whole grid. A grid with no definitions gets a span of 1.
                SetValue(Grid.RowProperty, 0);
                SetValue(Grid.ColumnProperty, 0);
                SetValue(Grid.RowSpanProperty, placementGrid.RowDefinitions.Count > 0 ? placementGrid.RowDefinitions.Count : 1);
                SetValue(Grid.ColumnSpanProperty, placementGrid.ColumnDefinitions.Count > 0 ? placementGrid.ColumnDefinitions.Count : 1);
            }

            // 배치 패널에 토스트 추가
            placementPanel.Children.Add(this);
        }

        /// <summary>
        /// Example: Long gives 3500 − 2 × 200 = 3100 ms, and Short gives 2000 − 400 = 1600 ms.
        /// </summary>
        private int GetDurationShownMilliseconds(ToastDuration duration)
        {
            return (duration == ToastDuration.Long ? _longDurationMilliseconds : _shortDurationMilliseconds)
                - _fadeInOutStoryboardMilliseconds * 2;
        }

        /// <summary>
        /// With animations on, the timeline runs as fade-in from 0 to 200 ms, hold until 200 +
        /// shown, fade-out over the next 200 ms, then Collapsed at shown + 400. For Short that ends
        /// at 2000 ms. With animations off, opacity jumps to 1 at once and drops to 0 at shown, and
        /// the storyboard ends at shown + 200.
        /// </summary>
        private Storyboard CreateToastStoryboard(bool isAnimationEnabled)
        {
            // Opacity: 0 -> 1, 200ms
            DoubleAnimationUsingKeyFrames opacityFadeInAnimation = new DoubleAnimationUsingKeyFrames();
            if (isAnimationEnabled)
            {
                opacityFadeInAnimation.KeyFrames.Add(new EasingDoubleKeyFrame(0.0, TimeSpan.Zero));
                opacityFadeInAnimation.KeyFrames.Add(new EasingDoubleKeyFrame(1.0, TimeSpan.FromMilliseconds(_fadeInOutStoryboardMilliseconds)));
            }
            else
            {
                opacityFadeInAnimation.KeyFrames.Add(new EasingDoubleKeyFrame(1.0, TimeSpan.Zero));
            }
            Storyboard.SetTargetProperty(opacityFadeInAnimation, new PropertyPath(OpacityProperty));

            Storyboard storyboard = new Storyboard();
            storyboard.Children.Add(opacityFadeInAnimation);

            // Visibility: Visible, 0s
            ObjectAnimationUsingKeyFrames visibilityVisibleAnimation = new ObjectAnimationUsingKeyFrames();
            visibilityVisibleAnimation.KeyFrames.Add(new DiscreteObjectKeyFrame(Visibility.Visible, TimeSpan.Zero));
            Storyboard.SetTargetProperty(visibilityVisibleAnimation, new PropertyPath(VisibilityProperty));
            storyboard.Children.Add(visibilityVisibleAnimation);

            // Opacity: 1 -> 1, durationShownMilliseconds
            TimeSpan durationShown = TimeSpan.FromMilliseconds(GetDurationShownMilliseconds(Duration));
            DoubleAnimationUsingKeyFrames opacityVisibleAnimation = new DoubleAnimationUsingKeyFrames();
            // The hold starts only after the fade-in, so the two opacity animations do not
            // overlap.
            opacityVisibleAnimation.BeginTime = isAnimationEnabled
                ? TimeSpan.FromMilliseconds(_fadeInOutStoryboardMilliseconds)
                : TimeSpan.Zero;
            opacityVisibleAnimation.KeyFrames.Add(new EasingDoubleKeyFrame(1.0, durationShown));
            Storyboard.SetTargetProperty(opacityVisibleAnimation, new PropertyPath(OpacityProperty));
            storyboard.Children.Add(opacityVisibleAnimation);

            // Opacity: 1 -> 0, 200ms
            DoubleAnimationUsingKeyFrames opacityFadeOutAnimation = new DoubleAnimationUsingKeyFrames();
            if (isAnimationEnabled)
            {
                // The fade-out starts right after the hold ends, at 200 + shown.
                opacityFadeOutAnimation.BeginTime = TimeSpan.FromMilliseconds(_fadeInOutStoryboardMilliseconds) + durationShown;
                opacityFadeOutAnimation.KeyFrames.Add(new EasingDoubleKeyFrame(1.0, TimeSpan.Zero));
                opacityFadeOutAnimation.KeyFrames.Add(new EasingDoubleKeyFrame(0.0, TimeSpan.FromMilliseconds(_fadeInOutStoryboardMilliseconds)));
            }
            else
            {
                // Without animations, opacity drops from 1 to 0 in a single step at the end of the
                // hold.
                opacityFadeOutAnimation.BeginTime = durationShown;
                opacityFadeOutAnimation.KeyFrames.Add(new EasingDoubleKeyFrame(0.0, TimeSpan.Zero));
            }
            Storyboard.SetTargetProperty(opacityFadeOutAnimation, new PropertyPath(OpacityProperty));
            storyboard.Children.Add(opacityFadeOutAnimation);

            // Visibility: Collapsed, 200ms
            ObjectAnimationUsingKeyFrames visibilityCollapsedAnimation = new ObjectAnimationUsingKeyFrames();
            if (isAnimationEnabled)
            {
                // Starts together with the fade-out.
                visibilityCollapsedAnimation.BeginTime = TimeSpan.FromMilliseconds(_fadeInOutStoryboardMilliseconds) + durationShown;
                // Visible is held during the fade-out so it can be seen, and the toast collapses
                // only when opacity reaches 0.
                visibilityCollapsedAnimation.KeyFrames.Add(new DiscreteObjectKeyFrame(Visibility.Visible, TimeSpan.Zero));
                visibilityCollapsedAnimation.KeyFrames.Add(new DiscreteObjectKeyFrame(Visibility.Collapsed, TimeSpan.FromMilliseconds(_fadeInOutStoryboardMilliseconds)));
            }
            else
            {
                visibilityCollapsedAnimation.BeginTime = durationShown;
                visibilityCollapsedAnimation.KeyFrames.Add(new DiscreteObjectKeyFrame(Visibility.Collapsed, TimeSpan.Zero));
                // Collapsed is set twice so that this animation, and the whole storyboard, still
                // lasts 200 ms past the hold. Completed therefore fires at shown + 200.
                visibilityCollapsedAnimation.KeyFrames.Add(new DiscreteObjectKeyFrame(Visibility.Collapsed, TimeSpan.FromMilliseconds(_fadeInOutStoryboardMilliseconds)));
            }
            Storyboard.SetTargetProperty(visibilityCollapsedAnimation, new PropertyPath(VisibilityProperty));
            storyboard.Children.Add(visibilityCollapsedAnimation);

            return storyboard;
        }

        private void ReadToastMessageByNarrator()
        {
            // Focus moves after a dispatcher pass at Render priority, once the control has been
            // added and laid out. Both logical and keyboard focus go to the message text, so a
            // screen reader announces it.
            Dispatcher?.BeginInvoke(
                new Action(() =>
                {
                    FocusManager.SetFocusedElement(FocusManager.GetFocusScope(this), ToastMessageTextBlock);
                    Keyboard.Focus(ToastMessageTextBlock);
                }),
                DispatcherPriority.Render
            );
            // An Assertive live setting asks assistive technology to announce changes to this
            // control right away.
            AutomationProperties.SetLiveSetting(this, AutomationLiveSetting.Assertive);
        }

        /// <summary>
        /// The window and panel are looked up again from PlacementTarget rather than stored, so the
        /// removal acts on whatever panel that lookup returns at completion.
        /// </summary>
        private void ToastStoryboard_Completed(object sender, EventArgs e)
        {
            System.Windows.Window window = Window.GetWindow(PlacementTarget);
            Panel toastPlacementPanel = GetToastPlacementPanel(PlacementTarget);
            if (window == null)
            {
                Debug.WriteLine("Window is null.");
                return;
            }
            else if (toastPlacementPanel == null)
            {
                Debug.WriteLine("Toast placement panel is null.");
                return;
            }

            window.SizeChanged -= Window_SizeChanged;
            // The control is removed before Closed is raised, so handlers see the toast already
            // gone from the panel.
            toastPlacementPanel.Children.Remove(this);
            Closed?.Invoke(this, new EventArgs());
        }

        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The width from the event is used here, and Show uses the window's actual width, so
            // both set MaxWidth through the same breakpoint mapping.
            UpdateMaxWidth(WindowUtil.GetWindowBreakpointRangeType(e.NewSize.Width));
        }
    }
}
