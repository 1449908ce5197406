/*
 * Shows a borderless, transparent window that hosts arbitrary content above a bar of up to three
 * text-driven buttons and closes with a result. The constructor loads the template, button styles
 * and storyboards from a resource dictionary and builds the three buttons once. OnApplyTemplate
 * then finds named template parts to lay out the buttons, wire the scroll indicators and set the
 * corners. Loaded dims the owner, marks the default button, positions the window and plays the
 * open animation. A click, Escape or Alt+F4 records the result, then TryCloseDialog runs the close
 * animation if there is one, and CloseDialog writes DialogResult and closes.
 */
using Quavilor.GaldaRio.WPF.Converters;
using Quavilor.GaldaRio.WPF.Util;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace Quavilor.GaldaRio.WPF.Controls
{
    /// <summary>
    /// The result is kept in two places: ButtonResult names the button used, and DialogResult, set
    /// at close, is true for primary or secondary and false for the close button, Escape or Alt+F4.
    /// </summary>
    public class ContentDialog : Window
    {
        /// <summary>
        /// An empty text, the default, leaves the button out of the grid built by
        /// ApplyButtonsGridLayout; the button's Visibility also follows this text through the
        /// converter bound in CreateButtons.
        /// </summary>
        public static readonly DependencyProperty PrimaryButtonTextProperty =
            DependencyProperty.Register("PrimaryButtonText", typeof(string), typeof(ContentDialog),
                new PropertyMetadata(string.Empty));

        public static readonly DependencyProperty SecondaryButtonTextProperty =
            DependencyProperty.Register("SecondaryButtonText", typeof(string), typeof(ContentDialog),
                new PropertyMetadata(string.Empty));

        public static readonly DependencyProperty CloseButtonTextProperty =
            DependencyProperty.Register("CloseButtonText", typeof(string), typeof(ContentDialog),
                new PropertyMetadata(string.Empty));

        /// <summary>
        /// The enabled flags default to true and are bound to the matching button's IsEnabled in
        /// CreateButtons.
        /// </summary>
        public static readonly DependencyProperty IsPrimaryButtonEnabledProperty =
            DependencyProperty.Register("IsPrimaryButtonEnabled", typeof(bool), typeof(ContentDialog),
                new PropertyMetadata(true));

        public static readonly DependencyProperty IsSecondaryButtonEnabledProperty =
            DependencyProperty.Register("IsSecondaryButtonEnabled", typeof(bool), typeof(ContentDialog),
                new PropertyMetadata(true));

        public static readonly DependencyProperty IsCloseButtonEnabledProperty =
            DependencyProperty.Register("IsCloseButtonEnabled", typeof(bool), typeof(ContentDialog),
                new PropertyMetadata(true));

        /// <summary>
        /// The change callback re-applies the left and right parts of this value to the scroll
        /// viewer.
        /// </summary>
        protected static readonly DependencyProperty ContentMarginProperty =
            DependencyProperty.Register(nameof(ContentMargin), typeof(Thickness), typeof(ContentDialog),
                new PropertyMetadata(new Thickness(24, 12, 24, 4), ContentMarginChangedCallback));

        /// <summary>
        /// Both storyboards play only when this flag, the app-wide UISettingsWrapper flag and the
        /// loaded storyboard all allow it.
        /// </summary>
        public static readonly DependencyProperty IsAnimationEnabledProperty =
            DependencyProperty.Register(nameof(IsAnimationEnabled), typeof(bool), typeof(ContentDialog),
                new PropertyMetadata(true));

        private EmptyStringToVisibilityReverseConverter _emptyStringToVisibilityReverseConverter =
            new EmptyStringToVisibilityReverseConverter();

        /// <summary>
        /// The 12-unit gap separates the dialog from its placement target or from the owner's
        /// edges; WindowRightTop also adds the 36 title bar height below the owner's top.
        /// </summary>
        private readonly double _dialogPlacementMargin = 12;
        private readonly double _appTitleBarHeight = 36;

        private string _title;
        private DialogWidth _dialogWidth;
        private bool _isRedPrimaryButton;
        private bool _isCornerRounded = true;
        private Orientation _buttonOrientation;

        /// <summary>
        /// PlacementTarget and PlacementMode are read only in Loaded, so set them before showing;
        /// WindowRightTop ignores the target and uses Owner.
        /// </summary>
        public FrameworkElement PlacementTarget;
        public DialogPlacement PlacementMode;

        private Grid _buttonsGrid;
        private Style _buttonDividerStyle;
        private Style _buttonStyle;
        private Style _redButtonStyle;
        /// <summary>
        /// Held until CloseDialog copies it into Window.DialogResult, so the last click or key
        /// before closing decides it.
        /// </summary>
        private bool _dialogResult;

        private GaldaRioButton _primaryButton;
        private GaldaRioButton _secondaryButton;
        private GaldaRioButton _closeButton;

        private ScrollViewer _scrollViewer;
        private Separator _topIndicator;
        private Separator _bottomIndicator;

        private Border _rootHighcontrastBorder;
        private Border _rootBorder;

        private Storyboard _createDialogStoryboard;
        private Storyboard _closeDialogStoryboard;

        /// <summary>
        /// Set by the first close request and never cleared, so clicks or keys during the close
        /// animation do nothing.
        /// </summary>
        private bool _isClosing;
        /// <summary>
        /// Pairs ShowDimEffect with HideDimEffect so the owner is asked to remove the dim at most
        /// once per show.
        /// </summary>
        private bool _isDimVisible;

        private TextScaler<ContentPresenter> _textScaler = new TextScaler<ContentPresenter>();

        /// <summary>
        /// Order matters: Owner is set first because InitializeComponent picks the startup location
        /// from it, and resources load before CreateButtons so the buttons get the loaded button
        /// style rather than null.
        /// </summary>
        public ContentDialog(Window owner = null)
        {
            Owner = owner;
            InitializeComponent();
            InitializeFromResource();
            CreateButtons();
            InitializeAdaptiveButtonTooltip();
            Loaded += ContentDialog_Loaded;
            Unloaded += ContentDialog_Unloaded;
            Closed += ContentDialog_Closed;
            KeyDown += ContentDialog_KeyDown;
        }

        /// <summary>
        /// In WPF, AllowsTransparency requires WindowStyle.None. Height follows the content up to
        /// 660, while width comes from DialogWidth, which defaults to 360. CenterOwner is used only
        /// when an owner was passed, and ApplyDialogPlacement may later switch to manual placement.
        /// </summary>
        private void InitializeComponent()
        {
            WindowStyle = WindowStyle.None;
            ResizeMode = ResizeMode.NoResize;
            Background = new SolidColorBrush(Colors.Transparent);
            AllowsTransparency = true;
            ShowInTaskbar = false;
            SizeToContent = SizeToContent.Height;
            MaxHeight = 660;

            DialogWidth = DialogWidth.Width360;

            WindowStartupLocation = Owner is not null ? WindowStartupLocation.CenterOwner : WindowStartupLocation.CenterScreen;
        }

        /// <summary>
        /// Any failure while loading is swallowed, leaving the styles, template and storyboards
        /// null; the storyboard null checks then make opening and closing run without animation.
        /// </summary>
        private void InitializeFromResource()
        {
            try
            {
                var resource = Application.LoadComponent(new Uri("/Quavilor.GaldaRio.WPF;component/Controls/ContentDialogResources.xaml", UriKind.Relative)) as ResourceDictionary;

                if (resource is not null)
                {
                    _buttonDividerStyle = resource["DialogButtonDividerStyle"] as Style;
                    _buttonStyle = resource["DialogButtonStyle"] as Style;
                    _redButtonStyle = resource["DialogRedButtonStyle"] as Style;
                    Template = resource["ContentDialogTemplate"] as ControlTemplate;
                    _createDialogStoryboard = resource["CreateDialogStoryboard"] as Storyboard;
                    _closeDialogStoryboard = resource["CloseDialogStoryboard"] as Storyboard;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Runs once the template assigned in InitializeFromResource is applied; each step looks up
        /// named parts in it, so layout, scroll indicators and corners take effect only from here
        /// on.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            InitializeButtonsGridLayout();
            InitializeScrollableIndicator();
            InitializeRootBorder();
            _textScaler.Initialize(GetTargetElement());
        }

        public string PrimaryButtonText
        {
            get => (string)GetValue(PrimaryButtonTextProperty);
            set => SetValue(PrimaryButtonTextProperty, value);
        }

        public string SecondaryButtonText
        {
            get => (string)GetValue(SecondaryButtonTextProperty);
            set => SetValue(SecondaryButtonTextProperty, value);
        }

        public string CloseButtonText
        {
            get => (string)GetValue(CloseButtonTextProperty);
            set => SetValue(CloseButtonTextProperty, value);
        }

        public bool IsPrimaryButtonEnabled
        {
            get => (bool)GetValue(IsPrimaryButtonEnabledProperty);
            set => SetValue(IsPrimaryButtonEnabledProperty, value);
        }

        public bool IsSecondaryButtonEnabled
        {
            get => (bool)GetValue(IsSecondaryButtonEnabledProperty);
            set => SetValue(IsSecondaryButtonEnabledProperty, value);
        }

        public bool IsCloseButtonEnabled
        {
            get => (bool)GetValue(IsCloseButtonEnabledProperty);
            set => SetValue(IsCloseButtonEnabledProperty, value);
        }

        protected Thickness ContentMargin
        {
            get => (Thickness)GetValue(ContentMarginProperty);
            set => SetValue(ContentMarginProperty, value);
        }

        private static void ContentMarginChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is ContentDialog contentDialog)
            {
                contentDialog.UpdateScrollViewerMarginPadding();
            }
        }

        /// <summary>
        /// With the default margin of 24 on each side, the viewer margin becomes -24,0,-24,0 and
        /// its padding 24,0,24,0. The viewer then reaches out to the dialog edges while its content
        /// stays 24 in. This does nothing until InitializeScrollableIndicator has found the viewer.
        /// </summary>
        private void UpdateScrollViewerMarginPadding()
        {
            if (_scrollViewer == null)
            {
                return;
            }

            _scrollViewer.Margin = new Thickness(-ContentMargin.Left, 0, -ContentMargin.Right, 0);
            _scrollViewer.Padding = new Thickness(ContentMargin.Left, 0, ContentMargin.Right, 0);
        }

        /// <summary>
        /// Copies the value into Window.Title and the automation name so assistive tools announce
        /// it; an equal value skips both updates.
        /// </summary>
        public string Title
        {
            get => _title;
            set
            {
                if (_title == value)
                {
                    return;
                }

                _title = value;
                base.Title = value;
                AutomationProperties.SetName(this, value);
            }
        }

        public ButtonResult ButtonResult { get; protected set; }

        /// <summary>
        /// A value other than the three listed leaves Width as it was; SizeToContent sizes only the
        /// height, so this width holds.
        /// </summary>
        public DialogWidth DialogWidth
        {
            get => _dialogWidth;
            set
            {
                _dialogWidth = value;

                switch (_dialogWidth)
                {
                    case DialogWidth.Width360:
                        Width = 360;
                        break;
                    case DialogWidth.Width440:
                        Width = 440;
                        break;
                    case DialogWidth.Width540:
                        Width = 540;
                        break;
                }
            }
        }

        /// <summary>
        /// Read once, in Loaded, by ApplyDefaultButton.
        /// </summary>
        public DialogButton DefaultButton { get; set; }

        /// <summary>
        /// Swaps the primary button's style at once; the button exists from the constructor, so
        /// this works before the window is shown.
        /// </summary>
        public bool IsRedPrimaryButton
        {
            get => _isRedPrimaryButton;
            set
            {
                if (_isRedPrimaryButton != value)
                {
                    _isRedPrimaryButton = value;
                    OnIsPrimaryButtonRedChanged();
                }
            }
        }

        private void OnIsPrimaryButtonRedChanged()
        {
            if (IsRedPrimaryButton)
            {
                _primaryButton.Style = _redButtonStyle;
            }
            else
            {
                _primaryButton.Style = _buttonStyle;
            }
        }

        /// <summary>
        /// A change rebuilds the button grid. Before the template is applied the rebuild returns
        /// early, and OnApplyTemplate later builds the grid with the current value.
        /// </summary>
        public Orientation ButtonOrientation
        {
            get => _buttonOrientation;
            set
            {
                if (_buttonOrientation != value)
                {
                    _buttonOrientation = value;
                    OnButtonOrientationChanged();
                }
            }
        }

        private void OnButtonOrientationChanged()
        {
            ApplyButtonsGridLayout();
        }

        /// <summary>
        /// Order: dim the owner, mark the default button, position the window, then animate in.
        /// Positioning uses ActualWidth and ActualHeight, which are only measured after layout, and
        /// layout has run by Loaded. The text scaler is also set up in OnApplyTemplate and in the
        /// Content setter.
        /// </summary>
        private void ContentDialog_Loaded(object sender, RoutedEventArgs e)
        {
            ShowDimEffect();
            ApplyDefaultButton();
            ApplyDialogPlacement();
            StartCreateDialogAnimation();
            _textScaler.Initialize(GetTargetElement());
        }

        private void ContentDialog_Unloaded(object sender, RoutedEventArgs e)
        {
            _textScaler.Cleanup();
        }

        /// <summary>
        /// Covers the path without a close animation, where nothing has hidden the dim yet; after
        /// an animated close the flag is already cleared and this returns.
        /// </summary>
        private void ContentDialog_Closed(object sender, EventArgs e)
        {
            HideDimEffect();
        }

        /// <summary>
        /// Escape and Alt+F4 end the dialog like the close button but do not raise
        /// CloseButtonClick; WPF reports Alt+F4 as Key.System with SystemKey F4. The key is marked
        /// handled so it is not processed again further along the route.
        /// </summary>
        private void ContentDialog_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape ||
               (e.Key == Key.System && e.SystemKey == Key.F4)) // For WPF TA Environment
            {
                ButtonResult = ButtonResult.None;
                _dialogResult = false;
                TryCloseDialog();
                e.Handled = true;
            }
        }

        public event EventHandler PrimaryButtonClick;
        public event EventHandler SecondaryButtonClick;
        public event EventHandler CloseButtonClick;

        /// <summary>
        /// Each button gets its style, three bindings to this dialog (Visibility and Content from
        /// its text, IsEnabled from its flag), an automation id and a click handler. The three
        /// instances are created once and reused by every grid rebuild.
        /// </summary>
        private void CreateButtons()
        {
            _primaryButton = new GaldaRioButton();
            _primaryButton.Style = _buttonStyle;
            _primaryButton.SetBinding(
                VisibilityProperty,
                new Binding(nameof(PrimaryButtonText))
                {
                    Source = this,
                    Converter = _emptyStringToVisibilityReverseConverter,
                });
            _primaryButton.SetBinding(
                ContentProperty,
                new Binding(nameof(PrimaryButtonText))
                {
                    Source = this,
                });
            _primaryButton.SetBinding(
                IsEnabledProperty,
                new Binding(nameof(IsPrimaryButtonEnabled))
                {
                    Source = this,
                });
            AutomationProperties.SetAutomationId(_primaryButton, "DialogPrimaryButton");
            _primaryButton.Click += PrimaryButton_Click;

            _secondaryButton = new GaldaRioButton();
            _secondaryButton.Style = _buttonStyle;
            _secondaryButton.SetBinding(
                VisibilityProperty,
                new Binding(nameof(SecondaryButtonText))
                {
                    Source = this,
                    Converter = _emptyStringToVisibilityReverseConverter,
                });
            _secondaryButton.SetBinding(
                ContentProperty,
                new Binding(nameof(SecondaryButtonText))
                {
                    Source = this,
                });
            _secondaryButton.SetBinding(
                IsEnabledProperty,
                new Binding(nameof(IsSecondaryButtonEnabled))
                {
                    Source = this,
                });
            AutomationProperties.SetAutomationId(_secondaryButton, "DialogSecondaryButton");
            _secondaryButton.Click += SecondaryButton_Click;

            _closeButton = new GaldaRioButton();
            _closeButton.Style = _buttonStyle;
            _closeButton.SetBinding(
                VisibilityProperty,
                new Binding(nameof(CloseButtonText))
                {
                    Source = this,
                    Converter = _emptyStringToVisibilityReverseConverter,
                });
            _closeButton.SetBinding(
                ContentProperty,
                new Binding(nameof(CloseButtonText))
                {
                    Source = this,
                });
            _closeButton.SetBinding(
                IsEnabledProperty,
                new Binding(nameof(IsCloseButtonEnabled))
                {
                    Source = this,
                });
            AutomationProperties.SetAutomationId(_closeButton, "DialogCloseButton");
            _closeButton.Click += CloseButton_Click;
        }

        /// <summary>
        /// Each click handler records the result before raising its event, so subscribers can read
        /// ButtonResult; closing then starts whatever the subscriber did.
        /// </summary>
        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            ButtonResult = ButtonResult.None;
            _dialogResult = false;
            CloseButtonClick?.Invoke(this, EventArgs.Empty);
            TryCloseDialog();
        }

        private void SecondaryButton_Click(object sender, RoutedEventArgs e)
        {
            ButtonResult = ButtonResult.Secondary;
            _dialogResult = true;
            SecondaryButtonClick?.Invoke(this, EventArgs.Empty);
            TryCloseDialog();
        }

        private void PrimaryButton_Click(object sender, RoutedEventArgs e)
        {
            ButtonResult = ButtonResult.Primary;
            _dialogResult = true;
            PrimaryButtonClick?.Invoke(this, EventArgs.Empty);
            TryCloseDialog();
        }

        private void InitializeButtonsGridLayout()
        {
            _buttonsGrid = Template.FindName("part_ButtonsGrid", this) as Grid;

            if (_buttonsGrid is null)
            {
                return;
            }

            ApplyButtonsGridLayout();
        }

        /// <summary>
        /// Buttons go in the order primary, secondary, close, skipping any with empty text.
        /// Horizontal example with only primary and close: three columns of star, 1 pixel and star,
        /// with primary in column 0, close in column 2 and one divider in column 1. Vertical
        /// example with all three: three Auto rows holding the buttons in rows 0 to 2. The grid
        /// reflects the texts set at this call; later text changes affect button visibility through
        /// the bindings but do not rebuild the grid.
        /// </summary>
        private void ApplyButtonsGridLayout()
        {
            if (_buttonsGrid is null)
            {
                return;
            }

            IList<GaldaRioButton> buttons = GetValidButtons();

            // With no texts the whole bar collapses, so no empty strip takes space.
            if (buttons.Count <= 0)
            {
                _buttonsGrid.Visibility = Visibility.Collapsed;
                return;
            }

            // Cleared first because the same button instances are added again, and a WPF element
            // can have only one parent panel.
            _buttonsGrid.Children.Clear();
            _buttonsGrid.ColumnDefinitions.Clear();
            _buttonsGrid.RowDefinitions.Clear();
            _buttonsGrid.Visibility = Visibility.Visible;

            if (ButtonOrientation == Orientation.Horizontal)
            {
                SetupColumnDefinitions(_buttonsGrid, (buttons.Count * 2) - 1);
                AddButtonsIntoGridHorizontally(_buttonsGrid, buttons);
                AddButtonDividersIntoGrid(_buttonsGrid, buttons.Count - 1);
            }
            else
            {
                SetupRowDefinitions(_buttonsGrid, buttons.Count);
                AddButtonsIntoGridVertically(_buttonsGrid, buttons);
            }
        }

        private IList<GaldaRioButton> GetValidButtons()
        {
            IList<GaldaRioButton> buttons = new List<GaldaRioButton>();

            if (!string.IsNullOrEmpty(PrimaryButtonText))
            {
                buttons.Add(_primaryButton);
            }

            if (!string.IsNullOrEmpty(SecondaryButtonText))
            {
                buttons.Add(_secondaryButton);
            }

            if (!string.IsNullOrEmpty(CloseButtonText))
            {
                buttons.Add(_closeButton);
            }
            return buttons;
        }

        /// <summary>
        /// Even indices get equal star widths for buttons, and odd indices get 1-pixel columns for
        /// dividers; with n buttons the caller passes 2n-1, leaving n-1 gaps.
        /// </summary>
        private void SetupColumnDefinitions(Grid buttonsGrid, int columnCount)
        {
            for (int i = 0; i < columnCount; i++)
            {
                ColumnDefinition columnDefinition = new ColumnDefinition();
                if (i % 2 == 0)
                {
                    columnDefinition.Width = new GridLength(1, GridUnitType.Star);
                }
                else
                {
                    columnDefinition.Width = new GridLength(1, GridUnitType.Pixel);
                }

                buttonsGrid.ColumnDefinitions.Add(columnDefinition);
            }
        }

        private void SetupRowDefinitions(Grid buttonsGrid, int rowCount)
        {
            for (int i = 0; i < rowCount; i++)
            {
                RowDefinition rowDefinition = new RowDefinition();
                rowDefinition.Height = new GridLength(1, GridUnitType.Auto);

                buttonsGrid.RowDefinitions.Add(rowDefinition);
            }
        }

        /// <summary>
        /// Margins are reset to zero so a top gap left from a vertical layout does not shift the
        /// buttons.
        /// </summary>
        private void AddButtonsIntoGridHorizontally(Grid buttonsGrid, IList<GaldaRioButton> buttons)
        {
            for (int i = 0; i < buttons.Count; i++)
            {
                buttons[i].Margin = new Thickness(0);
                buttons[i].SetValue(Grid.ColumnProperty, (i * 2));
                buttonsGrid.Children.Add(buttons[i]);
            }
        }

        /// <summary>
        /// Only buttons after the first get a 16-unit top gap; the first keeps whatever margin it
        /// had.
        /// </summary>
        private void AddButtonsIntoGridVertically(Grid buttonsGrid, IList<GaldaRioButton> buttons)
        {
            for (int i = 0; i < buttons.Count; i++)
            {
                if (i != 0)
                {
                    buttons[i].Margin = new Thickness(0, 16, 0, 0);
                }

                buttons[i].SetValue(Grid.RowProperty, i);
                buttonsGrid.Children.Add(buttons[i]);
            }
        }

        /// <summary>
        /// Divider i goes into column 2i+1, between buttons i and i+1.
        /// </summary>
        private void AddButtonDividersIntoGrid(Grid buttonsGrid, int dividerCount)
        {
            for (int i = 0; i < dividerCount; i++)
            {
                Border divider = new Border();
                divider.Style = _buttonDividerStyle;
                divider.SetValue(Grid.ColumnProperty, (i * 2) + 1);

                buttonsGrid.Children.Add(divider);
            }
        }

        private void InitializeAdaptiveButtonTooltip()
        {
            _primaryButton.ToolTipOpening += Button_ToolTipOpening;
            _secondaryButton.ToolTipOpening += Button_ToolTipOpening;
            _closeButton.ToolTipOpening += Button_ToolTipOpening;
        }

        /// <summary>
        /// Only a button whose template holds a TextBlock named content is checked. Any other
        /// sender, or a button without that part, lets the tooltip open as usual, and setting
        /// Handled cancels the opening.
        /// </summary>
        private void Button_ToolTipOpening(object sender, ToolTipEventArgs e)
        {
            if (sender is not Button button)
            {
                return;
            }

            if (button.Template.FindName("content", button) is not TextBlock text)
            {
                return;
            }

            if (text.IsTrimmed())
            {
                return;
            }

            // Suppress the tooltip if the text is not trimmed.
            e.Handled = true;
        }

        /// <summary>
        /// The ScrollChanged handler is attached only when all three parts exist, because it writes
        /// both indicators without null checks. The viewer alone is still kept for margin updates.
        /// </summary>
        private void InitializeScrollableIndicator()
        {
            _scrollViewer = Template.FindName("part_scrollviewer", this) as ScrollViewer;
            _topIndicator = Template.FindName("part_top_scrollable_indicator", this) as Separator;
            _bottomIndicator = Template.FindName("part_bottom_scrollable_indicator", this) as Separator;

            if (_scrollViewer != null && _bottomIndicator != null && _topIndicator != null)
            {
                _scrollViewer.ScrollChanged += ScrollViewer_ScrollChanged;
                UpdateScrollViewerMarginPadding();
            }
        }

        /// <summary>
        /// ScrollChanged is a routed event, so scrolling in a ScrollViewer nested inside the
        /// content also arrives here; comparing OriginalSource with sender keeps only this viewer's
        /// changes.
        /// </summary>
        private void ScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            if (e == null)
            {
                return;
            }

            if (e.OriginalSource != sender) // To handle event bubbling issues.
            {
                return;
            }

            _topIndicator.Visibility = ComputeTopIndicatorVisible(e);
            _bottomIndicator.Visibility = ComputeBottomIndicatorVisible(e);
        }

        private Visibility ComputeTopIndicatorVisible(ScrollChangedEventArgs args)
        {
            if (!CanScrollUp(args))
            {
                return Visibility.Collapsed;
            }
            return Visibility.Visible;
        }

        /// <summary>
        /// Example: with extent 800 and viewport 600, offset 0 gives false and offset 50 gives
        /// true. Content that fits, with extent at or below viewport, never shows the indicator.
        /// </summary>
        private bool CanScrollUp(ScrollChangedEventArgs args)
        {
            if (args.ExtentHeight <= args.ViewportHeight)
            {
                return false;
            }

            if (args.VerticalOffset == 0)
            {
                return false;
            }

            return true;
        }

        private Visibility ComputeBottomIndicatorVisible(ScrollChangedEventArgs args)
        {
            if (!CanScrollDown(args))
            {
                return Visibility.Collapsed;
            }
            return Visibility.Visible;
        }

        /// <summary>
        /// Example: with extent 800 and viewport 600, offset 0 leaves 200 below and gives true;
        /// offset 199.6 leaves 0.4 and gives false.
        /// </summary>
        private bool CanScrollDown(ScrollChangedEventArgs args)
        {
            if (args.ExtentHeight <= args.ViewportHeight)
            {
                return false;
            }

            // At the bottom offset plus viewport reaches the extent; a remainder under one unit,
            // left by layout rounding at fractional display scaling, counts as the bottom too.
            if (args.ExtentHeight - (args.ViewportHeight + args.VerticalOffset) < 1)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Modes other than the three handled ones keep the startup location chosen in
        /// InitializeComponent.
        /// </summary>
        private void ApplyDialogPlacement()
        {
            switch (PlacementMode)
            {
                case DialogPlacement.None:
                    default:
                    break;
                case DialogPlacement.Top:
                    ApplyTopPlacement();
                    break;
                case DialogPlacement.Bottom:
                    ApplyBottomPlacement();
                    break;
                case DialogPlacement.WindowRightTop:
                    ApplyWindowRightTopPlacement();
                    break;
            }
        }

        /// <summary>
        /// PointToScreen returns device pixels while Left and Top are in DIPs, so the point is
        /// divided by the DPI scale. The dialog is centered over the target, with its bottom 12
        /// above the target. Example at scale 1.5: a target at device x 300 is at 200 DIPs; with
        /// dialog width 360 and target width 100, Left = 200 - (180 - 50) = 70.
        /// </summary>
        private void ApplyTopPlacement()
        {
            if (PlacementTarget is null)
            {
                return;
            }

            WindowStartupLocation = WindowStartupLocation.Manual;

            var dpi = VisualTreeHelper.GetDpi(PlacementTarget);
            Point point = PlacementTarget.PointToScreen(new Point(0, 0));
            Left = (point.X / dpi.DpiScaleX) - (ActualWidth / 2 - PlacementTarget.ActualWidth / 2);
            Top = (point.Y / dpi.DpiScaleY) - _dialogPlacementMargin - ActualHeight;
        }

        /// <summary>
        /// Uses the same horizontal centering as ApplyTopPlacement; the dialog's top edge sits 12
        /// below the target's bottom.
        /// </summary>
        private void ApplyBottomPlacement()
        {
            if (PlacementTarget is null)
            {
                return;
            }

            WindowStartupLocation = WindowStartupLocation.Manual;

            var dpi = VisualTreeHelper.GetDpi(PlacementTarget);
            Point point = PlacementTarget.PointToScreen(new Point(0, 0));
            Left = (point.X / dpi.DpiScaleX) - (ActualWidth / 2 - PlacementTarget.ActualWidth / 2);
            Top = (point.Y / dpi.DpiScaleY) + _dialogPlacementMargin + PlacementTarget.ActualHeight;
        }

        /// <summary>
        /// Puts the dialog's right edge 12 inside the owner's right edge, and its top 12 plus the
        /// 36 title bar height below the owner's top.
        /// </summary>
        private void ApplyWindowRightTopPlacement()
        {
            if (Owner is null)
            {
                return;
            }

            WindowStartupLocation = WindowStartupLocation.Manual;

            var dpi = VisualTreeHelper.GetDpi(Owner);
            Point point = Owner.PointToScreen(new Point(0, 0));
            Left = (point.X / dpi.DpiScaleX) + Owner.ActualWidth - _dialogPlacementMargin - ActualWidth;
            Top = (point.Y / dpi.DpiScaleY) + _dialogPlacementMargin + _appTitleBarHeight;
        }

        /// <summary>
        /// A change updates the borders at once if the template parts were found; otherwise
        /// InitializeRootBorder applies the stored value once the template exists.
        /// </summary>
        protected bool IsCornerRounded
        {
            get => _isCornerRounded;
            set
            {
                if (_isCornerRounded != value)
                {
                    _isCornerRounded = value;
                    UpdateCornerVisual();
                }
            }
        }


        private void InitializeRootBorder()
        {
            _rootBorder = Template.FindName("part_root_border", this) as Border;
            _rootHighcontrastBorder = Template.FindName("part_root_highcontrast_border", this) as Border;
            UpdateCornerVisual();
        }

        private void UpdateCornerVisual()
        {
            // A radius of 26 when rounded and 0 otherwise; the normal and high-contrast borders
            // always get the same value.
            CornerRadius cornerRadius = IsCornerRounded ? new CornerRadius(26) : new CornerRadius(0);

            if (_rootBorder is not null)
            {
                _rootBorder.CornerRadius = cornerRadius;
            }

            if (_rootHighcontrastBorder is not null)
            {
                _rootHighcontrastBorder.CornerRadius = cornerRadius;
            }
        }

        public bool IsAnimationEnabled
        {
            get => (bool)GetValue(IsAnimationEnabledProperty);
            set => SetValue(IsAnimationEnabledProperty, value);
        }

        public new event EventHandler Opened;

        /// <summary>
        /// Opened is raised either at once, when the animation is skipped, or when the storyboard
        /// completes, so subscribers hear of it only after the dialog is fully shown. A new
        /// ScaleTransform with its origin at the window's center is set before Begin starts the
        /// storyboard as controllable.
        /// </summary>
        private void StartCreateDialogAnimation()
        {
            if (_createDialogStoryboard is null || !IsAnimationEnabled || !UISettingsWrapper.Instance.AnimationsEnabled)
            {
                Opened?.Invoke(this, EventArgs.Empty);
                return;
            }

            _createDialogStoryboard.Completed += (s, e) =>
            {
                Opened?.Invoke(this, EventArgs.Empty);
            };

            RenderTransform = new ScaleTransform();
            RenderTransformOrigin = new Point(0.5, 0.5);
            _createDialogStoryboard.Begin(this, true);
        }

        /// <summary>
        /// Every close path comes through here, so the close animation and CloseDialog run once per
        /// dialog.
        /// </summary>
        private void TryCloseDialog()
        {
            if (_isClosing)
            {
                return;
            }

            _isClosing = true;
            StartCloseDialogAnimation();
        }

        /// <summary>
        /// The dim is removed as the close animation starts, not when it ends; the Closed handler
        /// then finds the flag cleared and returns.
        /// </summary>
        private void StartCloseDialogAnimation()
        {
            if (_closeDialogStoryboard is null || !IsAnimationEnabled || !UISettingsWrapper.Instance.AnimationsEnabled)
            {
                CloseDialog();
                return;
            }

            _closeDialogStoryboard.Completed += OnCloseDialogAnimationCompleted;
            _closeDialogStoryboard.Begin(this, true);
            HideDimEffect();
        }

        private void OnCloseDialogAnimationCompleted(object sender, EventArgs e)
        {
            CloseDialog();
        }

        /// <summary>
        /// WPF allows DialogResult to be set only on a window shown with ShowDialog, so this path
        /// relies on the dialog having been opened that way.
        /// </summary>
        private void CloseDialog()
        {
            DialogResult = _dialogResult;
            Close();
        }

        /// <summary>
        /// Dimming needs an owner that implements IDialogOwner; otherwise the flag stays false, and
        /// HideDimEffect returns early too.
        /// </summary>
        private void ShowDimEffect()
        {
            if (_isDimVisible)
            {
                return;
            }

            if (Owner is IDialogOwner dialogOwner)
            {
                dialogOwner.ShowDialogDimEffect();
                _isDimVisible = true;
            }
        }

        private void HideDimEffect()
        {
            if (!_isDimVisible)
            {
                return;
            }

            if (Owner is IDialogOwner dialogOwner)
            {
                dialogOwner.HideDialogDimEffect();
                _isDimVisible = false;
            }
        }

        public new object Content
        {
            get => base.Content;
            set
            {
                // The scaler is set up again after the new content is stored, since the content
                // kind decides in GetTargetElement whether the presenter is scaled.
                _textScaler.Cleanup();
                base.Content = value;
                _textScaler.Initialize(GetTargetElement());
            }
        }

        /// <summary>
        /// IsDefault lets Enter activate the chosen button; None or any other value leaves the
        /// buttons as they are.
        /// </summary>
        private void ApplyDefaultButton()
        {
            Button button = null;

            switch (DefaultButton)
            {
                case DialogButton.Primary:
                    button = _primaryButton;
                    break;
                case DialogButton.Secondary:
                    button = _secondaryButton;
                    break;
                case DialogButton.Close:
                    button = _closeButton;
                    break;
                case DialogButton.None:
                default:
                    break;
            }

            if (button is not null)
            {
                button.IsDefault = true;
            }
        }

        /// <summary>
        /// Returns the presenter only for content that is not a FrameworkElement, such as a plain
        /// string. It returns null for element content or when the template part is missing, and
        /// each caller passes the result straight to the text scaler.
        /// </summary>
        private ContentPresenter GetTargetElement()
        {
            ContentPresenter contentPresenter = Template.FindName("part_content_host", this) as ContentPresenter;

            if(contentPresenter is null || Content is FrameworkElement)
            {
                return null;
            }

            return contentPresenter;
        }
    }
}
