/*
 * A combo box whose items are DropdownItem containers and whose popup grows and fades in and out
 * when IsAnimationEnabled and UISettingsWrapper's AnimationsEnabled both allow it. The selected
 * text gets a tooltip only when it is cut off. Opening shows the popup at once if containers
 * exist, then listens to the container generator. Each completed generation, and each scroll
 * change when the list can scroll, restyles the realized containers so those at the edges of the
 * view get first or last styles. An animated close reopens the popup, plays the hide storyboard
 * and closes it on completion; _isClosingAnimationRunning makes the nested open and close events
 * return early. A weak listener on the theme provider keeps a high-contrast attached flag in step
 * with the app theme.
 */
using Quavilor.GaldaRio.WPF.AppTheme;
using Quavilor.GaldaRio.WPF.AttachedProperties;
using Quavilor.GaldaRio.WPF.Util;
using Quavilor.GaldaRio.WPF.WeakEvent;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace Quavilor.GaldaRio.WPF.Controls
{
    /// <summary>
    /// Implements IWeakEventListener so the theme provider can call ReceiveEvent; the constructor
    /// registers the control and the finalizer removes it.
    /// </summary>
    public class Dropdown : ComboBox, IWeakEventListener<AppThemeUpdatedEventArgs>
    {
        /// <summary>
        /// Defaults to true; animation also needs UISettingsWrapper's AnimationsEnabled, as checked
        /// in ShouldAnimate.
        /// </summary>
        public static readonly DependencyProperty IsAnimationEnabledProperty =
            DependencyProperty.Register(nameof(IsAnimationEnabled), typeof(bool), typeof(Dropdown), new PropertyMetadata(true));

        public static readonly DependencyProperty TypeProperty =
            DependencyProperty.Register(nameof(Type), typeof(DropdownType), typeof(Dropdown), new PropertyMetadata(DropdownType.Normal));

        private ResourceDictionary _resourceDictionary;
        /// <summary>
        /// Offset applied up and to the left in GetDropdownPopupPlacement, multiplied by the DPI
        /// scale there.
        /// </summary>
        private const double _dropShadowWidth = 8.0;
        /// <summary>
        /// True from the start of an animated close until its storyboard completes; while it is
        /// set, the open and close handlers return at once.
        /// </summary>
        private bool _isClosingAnimationRunning;
        private bool _isTrimmed;
        private bool _isLoaded;
        /// <summary>
        /// Set while a selection's deferred trim check is queued, so SizeChanged skips its own
        /// check until the deferred one has run.
        /// </summary>
        private bool _isSelectionChanging;
        /// <summary>
        /// Set once the viewport holds fewer items than the list; it gates the ScrollChanged
        /// subscription.
        /// </summary>
        private bool _hasScrollViewer;
        private ScrollViewer _scrollViewer;
        /// <summary>
        /// -1 can never equal a real offset or height, so the first styling pass always runs.
        /// </summary>
        private double _scrollViewerPreviousOffset = -1;
        private double _scrollViewerPreviousActualHeight = -1;
        /// <summary>
        /// Item container styles, fetched lazily from _resourceDictionary by
        /// LoadItemContainerStylesFromResources.
        /// </summary>
        private Style _singleItemContainerStyle;
        private Style _firstItemContainerStyle;
        private Style _lastItemContainerStyle;
        private Style _middleItemContainerStyle;

        public Dropdown()
        {
            // The assembly name is read at run time to build the component path; if the loaded
            // resource is not a ResourceDictionary, as yields null and the styling pass does
            // nothing.
            _resourceDictionary = Application.LoadComponent(new Uri($"/{typeof(Dropdown).Assembly.GetName().Name};component/Controls/DropdownResources.xaml", UriKind.Relative)) as ResourceDictionary;

            Loaded += Dropdown_Loaded;
            PreviewKeyDown += Dropdown_PreviewKeyDown;
            DropDownOpened += Dropdown_DropDownOpened;
            DropDownClosed += Dropdown_DropDownClosed;
            ToolTipOpening += Dropdown_ToolTipOpening;
            SelectionChanged += Dropdown_SelectionChanged;
            SizeChanged += Dropdown_SizeChanged;

            // Sets the starting high-contrast flag; later theme changes arrive through
            // ReceiveEvent once AddListener has run.
            HighContrastProperties.SetIsHighContrast(this, AppThemeProvider.Instance.AppTheme == AppThemes.HighContrast);
            AppThemeProvider.Instance.AddListener(this);
        }

        ~Dropdown()
        {
            // Unregisters from the theme provider when the garbage collector finalizes the
            // control.
            AppThemeProvider.Instance.RemoveListener(this);
        }

        public bool IsAnimationEnabled
        {
            get => (bool)GetValue(IsAnimationEnabledProperty);
            set => SetValue(IsAnimationEnabledProperty, value);
        }

        /// <summary>
        /// Every generated container is a DropdownItem, which the styling pass and the key handler
        /// rely on, since both skip containers of any other type.
        /// </summary>
        protected override DependencyObject GetContainerForItemOverride()
        {
            return new DropdownItem();
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Cached for the styling pass; null when the template has no ScrollViewer of that
            // name, and styling is then skipped.
            _scrollViewer = Template.FindName("DropdownPopupScrollViewer", this) as ScrollViewer;

            SetCustomPopupPlacement("DropdownPopup");
        }

        private void SetCustomPopupPlacement(string popupName)
        {
            var dropdownPopup = Template.FindName(popupName, this) as Popup;

            if (dropdownPopup == null)
            {
                return;
            }

            // WPF uses this callback only when the popup's Placement is Custom, so the template
            // must set that value.
            dropdownPopup.CustomPopupPlacementCallback = GetDropdownPopupPlacement;
        }

        /// <summary>
        /// Gives each realized item one of four container styles by its position in the full list
        /// and in the scrolled view, so the ends of both the list and the visible window get first
        /// or last styles. It runs only after load, when items, the dictionary and a ScrollViewer
        /// exist and the offset or height has changed since the last pass.
        /// </summary>
        private void SetDropdownItemFocusVisualStyle()
        {
            if (Items == null || Items.Count == 0 || !_isLoaded || _resourceDictionary == null || _scrollViewer == null || !IsChangedScrollViewer())
            {
                return;
            }

            // Stored before styling, so a repeated ScrollChanged with the same offset and height
            // skips the pass.
            _scrollViewerPreviousOffset = _scrollViewer.VerticalOffset;
            _scrollViewerPreviousActualHeight = _scrollViewer.ActualHeight;

            LoadItemContainerStylesFromResources();

            // Offset and viewport are compared with item indices, so they are read as item counts.
            // Example: 10 items, offset 3 and viewport 5 give a first in-view index of 3 and a
            // last of 3 + 5 - 1 = 7.
            var firstItemFromScrollViewer = _scrollViewer.VerticalOffset;
            var lastItemFromScrollViewer = _scrollViewer.VerticalOffset + _scrollViewer.ViewportHeight - 1;
            var totalItemHeight = 0.0;

            foreach (var item in Items)
            {
                // Null for items whose containers are not realized; those keep their style until a
                // later pass.
                var containerFromItem = ItemContainerGenerator.ContainerFromItem(item) as DropdownItem;

                if (containerFromItem == null)
                {
                    continue;
                }

                // IndexOf returns the first match, so equal items all take the position of the
                // first one.
                var currentIndex = Items.IndexOf(item);

                // True when not every item fits in the viewport, meaning the list can scroll.
                if (_scrollViewer.ViewportHeight < Items.Count)
                {
                    _hasScrollViewer = true;

                    // Adds up the heights of the items inside the visible index range only.
                    if (currentIndex >= _scrollViewer.VerticalOffset && currentIndex <= _scrollViewer.VerticalOffset + _scrollViewer.ViewportHeight - 1)
                    {
                        totalItemHeight += containerFromItem.ActualHeight;
                    }

                    // If the last in-view index is reached while the visible items fill less than
                    // the viewer's height, the marker becomes -100, which neither an index nor an
                    // index + 1 can match, so no mid-list item gets the last style.
                    if (currentIndex == lastItemFromScrollViewer && totalItemHeight < _scrollViewer.ActualHeight)
                    {
                        lastItemFromScrollViewer = -100;
                    }
                }
                
                // The checks run in order, so an index matching both a first and a last rule takes
                // the first style. With the example above, indices 0, 2 and 3 get the first style,
                // 7, 8 and 9 the last, and 1, 4, 5 and 6 the middle one.
                if (Items.Count == 1)
                {
                    containerFromItem.Style = _singleItemContainerStyle;
                }
                else if (currentIndex == 0 || (currentIndex == firstItemFromScrollViewer) || (currentIndex == firstItemFromScrollViewer - 1))
                {
                    containerFromItem.Style = _firstItemContainerStyle;
                }
                else if (currentIndex == Items.Count - 1 || (currentIndex == lastItemFromScrollViewer) || (currentIndex == lastItemFromScrollViewer + 1))
                {
                    containerFromItem.Style = _lastItemContainerStyle;
                }
                else
                {
                    containerFromItem.Style = _middleItemContainerStyle;
                }
            }
        }

        private bool IsChangedScrollViewer()
        {
            return _scrollViewerPreviousOffset != _scrollViewer.VerticalOffset || _scrollViewerPreviousActualHeight != _scrollViewer.ActualHeight;
        }

        private void LoadItemContainerStylesFromResources()
        {
            // Each style is looked up only while it is null; a missing key leaves it null, so the
            // lookup repeats on the next pass.
            if (_singleItemContainerStyle == null)
            {
                _singleItemContainerStyle = _resourceDictionary["SingleDropdownItemContainerStyle"] as Style;
            }

            if (_firstItemContainerStyle == null)
            {
                _firstItemContainerStyle = _resourceDictionary["FirstDropdownItemContainerStyle"] as Style;
            }

            if (_lastItemContainerStyle == null)
            {
                _lastItemContainerStyle = _resourceDictionary["LastDropdownItemContainerStyle"] as Style;
            }

            if (_middleItemContainerStyle == null)
            {
                _middleItemContainerStyle = _resourceDictionary["MiddleDropdownItemContainerStyle"] as Style;
            }
        }

        private void ShowDropdownPopup()
        {
            if (ShouldAnimate())
            {
                ShowDropdownPopupWithAnimation();
            }
            else
            {
                ShowDropdownPopupWithoutAnimation();
            }
        }

        private void ShowDropdownPopupWithAnimation()
        {
            // The named Grid inside the popup is the element that is scaled and faded; without it
            // the show does nothing.
            var dropdownPopupGrid = Template.FindName("DropdownPopupGrid", this) as Grid;

            if (dropdownPopupGrid == null)
            {
                return;
            }

            // A new transform each time, so the grow always starts at 0.8 whatever an earlier
            // animation left behind; origin (0, 0) makes the grid grow from its top-left corner.
            dropdownPopupGrid.RenderTransform = new ScaleTransform(0.8, 0.8); // scale 0.8
            dropdownPopupGrid.RenderTransformOrigin = new Point(0, 0);

            var popupGridScaleXAnimation = new DoubleAnimationUsingKeyFrames();
            popupGridScaleXAnimation.KeyFrames.Add(new SplineDoubleKeyFrame(1.0, TimeSpan.FromMilliseconds(350), new KeySpline(0.22, 0.25, 0.0, 1.0))); // scale 1.0, 350ms, cubic-bezier(.22, .25, 0, 1)
            // Started directly on the transform rather than through a storyboard; no completion
            // handler is attached to the show.
            dropdownPopupGrid.RenderTransform.BeginAnimation(ScaleTransform.ScaleXProperty, popupGridScaleXAnimation);

            var popupGridScaleYAnimation = new DoubleAnimationUsingKeyFrames();
            popupGridScaleYAnimation.KeyFrames.Add(new SplineDoubleKeyFrame(1.0, TimeSpan.FromMilliseconds(350), new KeySpline(0.22, 0.25, 0.0, 1.0)));
            dropdownPopupGrid.RenderTransform.BeginAnimation(ScaleTransform.ScaleYProperty, popupGridScaleYAnimation);

            var popupGridOpacityAnimation = new DoubleAnimation(0.0, 1.0, TimeSpan.FromMilliseconds(150)); // opacity 0->1, 150ms, linear
            dropdownPopupGrid.BeginAnimation(UIElement.OpacityProperty, popupGridOpacityAnimation);
        }

        private void ShowDropdownPopupWithoutAnimation()
        {
            var dropdownPopupGrid = Template.FindName("DropdownPopupGrid", this) as Grid;

            if (dropdownPopupGrid == null)
            {
                return;
            }

            dropdownPopupGrid.RenderTransform = new ScaleTransform(1, 1); // scale 1
            dropdownPopupGrid.RenderTransformOrigin = new Point(0, 0);

            // The opacity animation must be cleared because an animated value overrides the local
            // value set next; without this, a running or held fade would keep its own opacity.
            dropdownPopupGrid.BeginAnimation(UIElement.OpacityProperty, null);
            dropdownPopupGrid.Opacity = 1;
        }

        private void HideDropdownPopupWithAnimation()
        {
            var dropdownPopupGrid = Template.FindName("DropdownPopupGrid", this) as Grid;

            if (dropdownPopupGrid == null)
            {
                return;
            }

            // The storyboard's Completed event is what finally closes the popup, through
            // ClosingAnimation_Completed.
            var storyboard = new Storyboard();
            storyboard.Completed += ClosingAnimation_Completed;

            // Starts from full size on a new transform, which the property paths below reach
            // through Grid.RenderTransform.
            dropdownPopupGrid.RenderTransform = new ScaleTransform(1, 1); // scale 1->0.8
            dropdownPopupGrid.RenderTransformOrigin = new Point(0, 0);

            var popupGridScaleXAnimation = new DoubleAnimationUsingKeyFrames();
            popupGridScaleXAnimation.KeyFrames.Add(new SplineDoubleKeyFrame(0.8, TimeSpan.FromMilliseconds(250), new KeySpline(0.33, 0.0, 0.2, 1.0))); // scale 1.0->0.8, 250ms, cubic-bezier(.33, 0, .2, 1)
            storyboard.Children.Add(popupGridScaleXAnimation);
            Storyboard.SetTarget(popupGridScaleXAnimation, dropdownPopupGrid);
            Storyboard.SetTargetProperty(popupGridScaleXAnimation, new PropertyPath("(Grid.RenderTransform).(ScaleTransform.ScaleX)"));

            var popupGridScaleYAnimation = new DoubleAnimationUsingKeyFrames();
            popupGridScaleYAnimation.KeyFrames.Add(new SplineDoubleKeyFrame(0.8, TimeSpan.FromMilliseconds(250), new KeySpline(0.33, 0.0, 0.2, 1.0)));
            storyboard.Children.Add(popupGridScaleYAnimation);
            Storyboard.SetTarget(popupGridScaleYAnimation, dropdownPopupGrid);
            Storyboard.SetTargetProperty(popupGridScaleYAnimation, new PropertyPath("(Grid.RenderTransform).(ScaleTransform.ScaleY)"));

            var popupGridOpacityAnimation = new DoubleAnimation(1.0, 0.0, TimeSpan.FromMilliseconds(150)); // opacity 1->0, 150ms, linear (no keyspline)
            storyboard.Children.Add(popupGridOpacityAnimation);
            Storyboard.SetTarget(popupGridOpacityAnimation, dropdownPopupGrid);
            Storyboard.SetTargetProperty(popupGridOpacityAnimation, new PropertyPath("(Grid.Opacity)"));

            storyboard.Begin();
        }

        private void HideDropdownPopupWithoutAnimation()
        {
            var dropdownPopupGrid = Template.FindName("DropdownPopupGrid", this) as Grid;

            if (dropdownPopupGrid == null)
            {
                return;
            }
            
            // Leaves the grid in the state the animated show starts from: scale 0.8 and opacity 0.
            dropdownPopupGrid.RenderTransform = new ScaleTransform(0.8, 0.8);
            dropdownPopupGrid.RenderTransformOrigin = new Point(0, 0);
            dropdownPopupGrid.Opacity = 0;
        }

        private void UpdateIsTrimmed(TextBlock textBlock)
        {
            // A missing text block, or one that never trims, leaves _isTrimmed at its last value.
            if (textBlock == null || textBlock.TextTrimming == TextTrimming.None)
            {
                return;
            }

            _isTrimmed = textBlock.IsTrimmed();
        }

        private bool ShouldAnimate()
        {
            // Needs both the control's own property and UISettingsWrapper's AnimationsEnabled to
            // be on.
            return IsAnimationEnabled && UISettingsWrapper.Instance.AnimationsEnabled;
        }

        /// <summary>
        /// Returns one placement that shifts the popup left and up by _dropShadowWidth times the
        /// DPI scale, so at a scale of 1.5 the offset is (-12, -12). Horizontal is the axis along
        /// which WPF shifts the popup if it would not fit on screen.
        /// </summary>
        private CustomPopupPlacement[] GetDropdownPopupPlacement(Size popupSize, Size targetSize, Point offset)
        {
            var dpi = VisualTreeHelper.GetDpi(this);

            var popupPlacement = new CustomPopupPlacement(new Point(0.0 - (_dropShadowWidth * dpi.DpiScaleX), 0.0 - (_dropShadowWidth * dpi.DpiScaleY)), PopupPrimaryAxis.Horizontal);

            return new CustomPopupPlacement[] { popupPlacement };
        }

        public DropdownType Type
        {
            get => (DropdownType)GetValue(TypeProperty);
            set => SetValue(TypeProperty, value);
        }

        #region EventHandler

        /// <summary>
        /// Marks the control as loaded, which enables the styling, selection and size handlers. It
        /// takes the first trim reading and picks the popup's built-in Fade or None animation from
        /// ShouldAnimate at this moment. Any exception is ignored.
        /// </summary>
        private void Dropdown_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                _isLoaded = true;

                UpdateIsTrimmed(GetTextBlockFromTemplate(Template, this));

                if (!(Template.FindName("DropdownPopup", this) is Popup dropdownPopup))
                {
                    return;
                }

                dropdownPopup.PopupAnimation = ShouldAnimate() ? PopupAnimation.Fade : PopupAnimation.None;
            }
            catch
            {
            }
        }

        private void Dropdown_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                if (!(sender is Dropdown dropdown))
                {
                    return;
                }

                // Enter or Space toggles the drop-down. When it is open, the focused containers
                // are selected first, so the key commits the focused item before closing.
                if (e.Key == Key.Return || e.Key == Key.Space)
                {
                    if (dropdown.IsDropDownOpen)
                    {
                        foreach (var item in dropdown.Items)
                        {
                            if (!(ItemContainerGenerator.ContainerFromItem(item) is DropdownItem dropdownItem))
                            {
                                continue;
                            }

                            if (dropdownItem.IsFocused)
                            {
                                dropdownItem.IsSelected = true;
                            }
                        }
                    }

                    dropdown.IsDropDownOpen = !dropdown.IsDropDownOpen;
                    // Handled stops the base ComboBox from acting on the same key.
                    e.Handled = true;
                }
            }
            catch
            {
            }
        }

        private void Dropdown_DropDownOpened(object sender, EventArgs e)
        {
            try
            {
                // The reopen inside Dropdown_DropDownClosed raises this event during an animated
                // close; returning here keeps the show from running.
                if (_isClosingAnimationRunning)
                {
                    return;
                }

                if (ItemContainerGenerator.Status == GeneratorStatus.ContainersGenerated)
                {
                    ShowDropdownPopup();
                }

                // Listens for later generations; Dropdown_DropDownClosed removes this handler
                // again.
                ItemContainerGenerator.StatusChanged += ItemContainerGenerator_StatusChanged;
            }
            catch
            {
            }
        }

        private void ItemContainerGenerator_StatusChanged(object sender, EventArgs e)
        {
            try
            {
                // Only a completed generation triggers the styling pass; other statuses are
                // ignored.
                if (ItemContainerGenerator.Status == GeneratorStatus.ContainersGenerated)
                {
                    SetDropdownItemFocusVisualStyle();

                    // Listens for scrolling only when the list can actually scroll. Removed first,
                    // so containers generated again keep one handler.
                    if (_hasScrollViewer)
                    {
                        _scrollViewer.ScrollChanged -= ScrollViewer_ScrollChanged;
                        _scrollViewer.ScrollChanged += ScrollViewer_ScrollChanged;
                    }
                }
            }
            catch
            {
            }
        }

        private void Dropdown_ToolTipOpening(object sender, ToolTipEventArgs e)
        {
            // When the selected text fits, the opening is cancelled so no empty tooltip shows; the
            // empty string keeps a tooltip set, so this handler runs again on the next hover.
            ToolTip = _isTrimmed ? SelectionBoxItem : string.Empty;
            e.Handled = !_isTrimmed;
        }

        private void ScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // Called on every scroll, but the pass skips itself when the offset and height are
            // unchanged.
            SetDropdownItemFocusVisualStyle();
        }
        
        private void Dropdown_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (!_isLoaded)
                {
                    return;
                }

                _isSelectionChanging = true;

                // The trim check is queued at Render priority instead of running now, so it
                // measures after the pending update; _isSelectionChanging holds off SizeChanged
                // until it runs.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    UpdateIsTrimmed(GetTextBlockFromTemplate(Template, this));
                    _isSelectionChanging = false;
                }), System.Windows.Threading.DispatcherPriority.Render);
            }
            catch
            {
            }
        }

        private void Dropdown_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            try
            {
                // Before load, or while a selection's deferred check is pending, the resize is
                // ignored.
                if (!_isLoaded || _isSelectionChanging)
                {
                    return;
                }

                UpdateIsTrimmed(GetTextBlockFromTemplate(Template, this));
            }
            catch
            {
            }
        }

        /// <summary>
        /// Finds the named ContentPresenter in the applied template and the first TextBlock under
        /// it. A missing presenter, a missing TextBlock or any exception yields null.
        /// </summary>
        private TextBlock GetTextBlockFromTemplate(ControlTemplate controlTemplate, FrameworkElement templatedParent)
        {
            TextBlock textBlock = null;

            try
            {
                if (!(controlTemplate.FindName("contentPresenter", templatedParent) is ContentPresenter contentPresenter))
                {
                    return null;
                }

                textBlock = contentPresenter.GetChildByType<TextBlock>();

                if (textBlock == null)
                {
                    return null;
                }
            }
            catch
            {
            }

            return textBlock;
        }

        private void Dropdown_DropDownClosed(object sender, EventArgs e)
        {
            try
            {
                if (_isClosingAnimationRunning)
                {
                    return;
                }

                // Stops listening to container generation until the next open subscribes again.
                ItemContainerGenerator.StatusChanged -= ItemContainerGenerator_StatusChanged;

                if (ShouldAnimate())
                {
                    // Set before the reopen below and before the animation begins, because setting
                    // IsDropDownOpen raises the opened and closed events again at once and while
                    // the animation is in progress; those handlers then return early.
                    _isClosingAnimationRunning = true;

                    // Prevent the popup from closing.
                    IsDropDownOpen = true;

                    HideDropdownPopupWithAnimation();
                }
                else
                {
                    HideDropdownPopupWithoutAnimation();
                }
            }
            catch
            {
            }
        }
        
        private void ClosingAnimation_Completed(object sender, EventArgs e)
        {
            // Order matters: setting IsDropDownOpen to false raises DropDownClosed again while the
            // flag is still set, so that handler returns instead of starting another hide. Only
            // then is the flag cleared.
            IsDropDownOpen = false;
            _isClosingAnimationRunning = false;
        }

        #endregion

        /// <summary>
        /// Keeps the high-contrast attached flag equal to whether the new theme is HighContrast, as
        /// the constructor does for the starting theme.
        /// </summary>
        public void ReceiveEvent(AppThemeUpdatedEventArgs args)
        {
            if (args.AppTheme == AppThemes.HighContrast)
            {
                HighContrastProperties.SetIsHighContrast(this, true);
            }
            else
            {
                HighContrastProperties.SetIsHighContrast(this, false);
            }
        }
    }
}
