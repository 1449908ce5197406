/*
 * TextField is a TextBox with a header, placeholder, error message and an icon that is chosen by
 * theme; its margins follow the window's breakpoint, and it animates the error message in and out.
 * OnApplyTemplate caches the named template parts, hooks the error block's visibility, sets up the
 * text scaler and subscribes to theme and text-scale notifications and to Loaded and Unloaded.
 * Loaded and Unloaded then add and remove those listeners and the window breakpoint subscription
 * across the control's lifetime. Icon is derived from SvgIcon or from the light and dark bitmap
 * paths whenever one of them or the theme changes. When the error block's visibility flips, a
 * storyboard animates the bottom border height and the error opacity, unless a Type change has set
 * a flag to skip that one change.
 */
using System;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Quavilor.GaldaRio.WPF.AppTheme;
using Quavilor.GaldaRio.WPF.Controls.Enums;
using Quavilor.GaldaRio.WPF.EventHandlers;
using Quavilor.GaldaRio.WPF.Interfaces;
using Quavilor.GaldaRio.WPF.Util;
using Quavilor.GaldaRio.WPF.WeakEvent;

namespace Quavilor.GaldaRio.WPF.Controls
{
    public class TextField : TextBox, IWeakEventListener<AppThemeUpdatedEventArgs>, IWeakEventListener<TextScaleFactorChangedEventArgs>
    {
        #region TextField properties
        /// <summary>
        /// Horizontal margins for SingleList fields: 24 on each side by default, 12 on each side
        /// when the window is at the Small breakpoint.
        /// </summary>
        private static readonly Thickness _wideTextFieldMargin = new Thickness(24, 0, 24, 0);
        private static readonly Thickness _narrowTextFieldMargin = new Thickness(12, 0, 12, 0);

        /// <summary>
        /// Defaults to Normal. A change only arms the skip flag through OnTypeChanged and does not
        /// itself rerun any animation.
        /// </summary>
        public static readonly DependencyProperty TypeProperty = DependencyProperty.Register(nameof(Type), typeof(TextFieldType), typeof(TextField), new PropertyMetadata(TextFieldType.Normal, TypePropertyChangedCallback));

        public TextFieldType Type
        {
            get { return (TextFieldType)GetValue(TypeProperty); }
            set { SetValue(TypeProperty, value); }
        }

        /// <summary>
        /// Any exception thrown while handling the change is swallowed, so a failing update never
        /// escapes SetValue.
        /// </summary>
        public static void TypePropertyChangedCallback(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            try
            {
                if (obj is not TextField textField)
                {
                    return;
                }

                textField.OnTypeChanged();
            }
            catch (Exception)
            {
                // Ignored
            }
        }

        public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register(nameof(Header), typeof(string), typeof(TextField), new PropertyMetadata(string.Empty));

        public string Header
        {
            get { return (string)GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }

        public static readonly DependencyProperty PlaceholderTextProperty = DependencyProperty.Register(nameof(PlaceholderText), typeof(string), typeof(TextField), new PropertyMetadata(string.Empty));

        public string PlaceholderText
        {
            get { return (string)GetValue(PlaceholderTextProperty); }
            set { SetValue(PlaceholderTextProperty, value); }
        }

        public static readonly DependencyProperty ErrorMessageProperty = DependencyProperty.Register(nameof(ErrorMessage), typeof(string), typeof(TextField), new PropertyMetadata(string.Empty));

        public string ErrorMessage
        {
            get { return (string)GetValue(ErrorMessageProperty); }
            set { SetValue(ErrorMessageProperty, value); }
        }

        /// <summary>
        /// Set only by OnIconChanged, to either SvgIcon or a BitmapImage built from one of the
        /// bitmap paths. Its default is null.
        /// </summary>
        internal static readonly DependencyProperty IconProperty = DependencyProperty.Register(nameof(Icon), typeof(ImageSource), typeof(TextField), new PropertyMetadata(null));

        internal ImageSource Icon
        {
            get { return (ImageSource)GetValue(IconProperty); }
            set { SetValue(IconProperty, value); }
        }

        /// <summary>
        /// When SvgIcon is non-null it wins over both bitmap paths, whatever the theme.
        /// </summary>
        public static readonly DependencyProperty SvgIconProperty = DependencyProperty.Register(nameof(SvgIcon), typeof(DrawingImage), typeof(TextField), new PropertyMetadata(null, SvgIconPropertyChangedCallback));

        public DrawingImage SvgIcon
        {
            get { return (DrawingImage)GetValue(SvgIconProperty); }
            set { SetValue(SvgIconProperty, value); }
        }

        public static void SvgIconPropertyChangedCallback(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            try
            {
                if (obj is not TextField textField)
                {
                    return;
                }

                textField.OnIconChanged();
            }
            catch (Exception)
            {
                // Ignored
            }
        }

        /// <summary>
        /// Used for the Light theme, and for HighContrast when the high-contrast background is
        /// light.
        /// </summary>
        public static readonly DependencyProperty LightBitmapIconProperty = DependencyProperty.Register(nameof(LightBitmapIcon), typeof(string), typeof(TextField), new PropertyMetadata(string.Empty, LightBitmapIconPropertyChangedCallback));

        public string LightBitmapIcon
        {
            get { return (string)GetValue(LightBitmapIconProperty); }
            set { SetValue(LightBitmapIconProperty, value); }
        }

        public static void LightBitmapIconPropertyChangedCallback(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            try
            {
                if (obj is not TextField textField)
                {
                    return;
                }

                textField.OnIconChanged();
            }
            catch (Exception)
            {
                // Ignored
            }
        }

        /// <summary>
        /// Used for the Dark theme, and for HighContrast when the high-contrast background is not
        /// light.
        /// </summary>
        public static readonly DependencyProperty DarkBitmapIconProperty = DependencyProperty.Register(nameof(DarkBitmapIcon), typeof(string), typeof(TextField), new PropertyMetadata(string.Empty, DarkBitmapIconPropertyChangedCallback));

        public string DarkBitmapIcon
        {
            get { return (string)GetValue(DarkBitmapIconProperty); }
            set { SetValue(DarkBitmapIconProperty, value); }
        }

        public static void DarkBitmapIconPropertyChangedCallback(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            try
            {
                if (obj is not TextField textField)
                {
                    return;
                }

                textField.OnIconChanged();
            }
            catch (Exception)
            {
                // Ignored
            }
        }

        /// <summary>
        /// Defaults to the wide margin and is changed only by UpdateTextFieldMargin, and only while
        /// Type is SingleList.
        /// </summary>
        public static readonly DependencyProperty TextFieldMarginProperty = DependencyProperty.Register(nameof(TextFieldMargin), typeof(Thickness), typeof(TextField), new PropertyMetadata(_wideTextFieldMargin));

        public Thickness TextFieldMargin
        {
            get { return (Thickness)GetValue(TextFieldMarginProperty); }
            set { SetValue(TextFieldMarginProperty, value); }
        }

        /// <summary>
        /// Icon right margins: 18 wide and 9 narrow. Unlike TextFieldMargin, these are applied for
        /// every Type.
        /// </summary>
        private static readonly Thickness _wideIconRightMargin = new Thickness(0, 0, 18, 0);
        private static readonly Thickness _narrowIconRightMargin = new Thickness(0, 0, 9, 0);
        internal static readonly DependencyProperty IconRightMarginProperty = DependencyProperty.Register(nameof(IconRightMargin), typeof(Thickness), typeof(TextField), new PropertyMetadata(_wideIconRightMargin));

        internal Thickness IconRightMargin
        {
            get { return (Thickness)GetValue(IconRightMarginProperty); }
            set { SetValue(IconRightMarginProperty, value); }
        }
        #endregion

        #region TextField members
        private TextFieldAutomationPeer? _textFieldAutomationPeer;
        /// <summary>
        /// Set by OnTypeChanged and consumed by the next ErrorMessageTextBlock_IsVisibleChanged,
        /// which then returns without animating.
        /// </summary>
        private bool _isTypeChanged = false;

        private TextBlock? _headerTextBlock;
        private TextBlock? _errorMessageTextBlock;
        private Border? _bottomBorder;

        /// <summary>
        /// The window whose breakpoint changes this control follows while it is loaded.
        /// </summary>
        private IWindowBreakpointRangeTypeProvider? _windowBreakpointRangeTypeProvider;

        /// <summary>
        /// Bound to the template's content host when the template is applied and on each Loaded,
        /// and released on Unloaded.
        /// </summary>
        private TextScaler<ScrollViewer> _textScaler = new TextScaler<ScrollViewer>();

        public TextField()
        { }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            AttachIsVisibleChangedEventHandler();

            // FindName returns null when the template has no element with that name or it is not a
            // TextBlock or Border, leaving the field null.
            _headerTextBlock = Template.FindName("HeaderTextBlock", this) as TextBlock;
            _errorMessageTextBlock = Template.FindName("ErrorMessageTextBlock", this) as TextBlock;
            _bottomBorder = Template.FindName("bottomBorder", this) as Border;

            // GetTargetElement can pass null here when the template has no ScrollViewer named
            // PART_ContentHost.
            _textScaler.Initialize(GetTargetElement());

            AddEventHandlers();
        }

        /// <summary>
        /// The peer is created on the first request and the same instance is returned afterwards.
        /// </summary>
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            if (_textFieldAutomationPeer == null)
            {
                _textFieldAutomationPeer = new TextFieldAutomationPeer(this);
            }

            return _textFieldAutomationPeer;
        }

        private void AddEventHandlers()
        {
            // Theme updates arrive at ReceiveEvent(AppThemeUpdatedEventArgs); UISettingsWrapper
            // delivers the text-scale ReceiveEvent overload.
            AppThemeProvider.Instance.AddListener(this);
            Loaded += TextField_Loaded;
            Unloaded += TextField_Unloaded;

            UISettingsWrapper.Instance.AddListener(this);
        }

        /// <summary>
        /// Loaded and Unloaded stay attached, so a control that is loaded again adds its listeners
        /// again.
        /// </summary>
        private void RemoveEventHandlers()
        {
            AppThemeProvider.Instance.RemoveListener(this);

            UISettingsWrapper.Instance.RemoveListener(this);
        }

        /// <summary>
        /// Looks the error block up directly rather than through _errorMessageTextBlock, because
        /// OnApplyTemplate calls this before that field is assigned.
        /// </summary>
        private void AttachIsVisibleChangedEventHandler()
        {
            if (Template.FindName("ErrorMessageTextBlock", this) is TextBlock errorMessageTextBlock)
            {
                errorMessageTextBlock.IsVisibleChanged += ErrorMessageTextBlock_IsVisibleChanged;
            }
        }

        private void OnTypeChanged()
        {
            // Read and cleared in ErrorMessageTextBlock_IsVisibleChanged. Before the template is
            // applied there is no error block whose change could be skipped, so a Type set at
            // initialization sets nothing.
            _isTypeChanged = _errorMessageTextBlock != null;
        }

        /// <summary>
        /// Resolution order: SvgIcon first, then the bitmap path for the current theme. For
        /// example, with SvgIcon null, the Dark theme and DarkBitmapIcon "icons/search.png", Icon
        /// becomes a BitmapImage of that relative Uri. An empty path, or a theme that matches none
        /// of the cases, sets Icon to null.
        /// </summary>
        private void OnIconChanged()
        {
            if (SvgIcon != null)
            {
                Icon = SvgIcon;
                return;
            }

            var theme = AppThemeProvider.Instance.AppTheme;

            string uri = string.Empty;
            switch (theme)
            {
                case AppThemes.Light:
                    uri = LightBitmapIcon;
                    break;

                case AppThemes.Dark:
                    uri = DarkBitmapIcon;
                    break;

                case AppThemes.HighContrast:
                    uri = HighContrastHelper.IsHighContrastLightBackground() ? LightBitmapIcon : DarkBitmapIcon;
                    break;
            }

            if (string.IsNullOrEmpty(uri))
            {
                Icon = null;
            }
            else
            {
                // RelativeOrAbsolute accepts both relative paths and absolute URIs. A malformed
                // string throws here; when the call comes from a property callback, that callback
                // swallows the exception.
                Uri imageUri = new Uri(uri, UriKind.RelativeOrAbsolute);
                Icon = new System.Windows.Media.Imaging.BitmapImage(imageUri);
            }
        }

        /// <summary>
        /// Small selects the narrow margins; every other breakpoint selects the wide ones. A Normal
        /// field keeps its TextFieldMargin and only has its icon margin adjusted.
        /// </summary>
        private void UpdateTextFieldMargin(WindowBreakpointRangeType windowBreakpointRange)
        {
            if (Type == TextFieldType.SingleList)
            {
                TextFieldMargin = windowBreakpointRange == WindowBreakpointRangeType.Small ? _narrowTextFieldMargin : _wideTextFieldMargin;
            }

            IconRightMargin = windowBreakpointRange == WindowBreakpointRangeType.Small ? _narrowIconRightMargin : _wideIconRightMargin;
        }

        /// <summary>
        /// The bottom border grows over 0.4s to the error block's height plus its vertical margins.
        /// For example, with margins 4 and 4, a measured height of 16 and a font scale of 1.25, the
        /// target is 8 + 16 × 1.25 = 28. Opacity then fades to 1 over 0.2s.
        /// </summary>
        private Storyboard CreateShowErrorMessageStoryboard(bool isAnimationEnabled)
        {
            Storyboard errorMessageStoryboard = new Storyboard { AutoReverse = false };
            DoubleAnimationUsingKeyFrames bottomBorderDoubleAnimationUsingKeyFrames = new DoubleAnimationUsingKeyFrames();

            // The height is measured at the control's current ActualWidth, so wrapping follows the
            // field's width. The null-forgiving operator assumes the template supplied the error
            // block.
            double errorMessageTextBlockHeight = _errorMessageTextBlock!.MeasureHeight(_errorMessageTextBlock.Text, ActualWidth);
            SplineDoubleKeyFrame bottomBorderSplineDoubleKeyFrame = new SplineDoubleKeyFrame
            {
                KeyTime = isAnimationEnabled ? TimeSpan.FromSeconds(0.4) : TimeSpan.Zero,
                Value = _errorMessageTextBlock.Margin.Top + _errorMessageTextBlock.Margin.Bottom + errorMessageTextBlockHeight * TextScaleCalculator.CalculateFontScale(_errorMessageTextBlock.FontSize, UISettingsWrapper.Instance.TextScaleFactor),
                KeySpline = new KeySpline(0.4, 0.6, 0, 1)
            };

            bottomBorderDoubleAnimationUsingKeyFrames.KeyFrames.Add(bottomBorderSplineDoubleKeyFrame);
            Storyboard.SetTarget(bottomBorderDoubleAnimationUsingKeyFrames, _bottomBorder);
            Storyboard.SetTargetProperty(bottomBorderDoubleAnimationUsingKeyFrames, new PropertyPath(HeightProperty));
            errorMessageStoryboard.Children.Add(bottomBorderDoubleAnimationUsingKeyFrames);

            DoubleAnimationUsingKeyFrames errorMessageDoubleAnimationUsingKeyFrames = new DoubleAnimationUsingKeyFrames();
            SplineDoubleKeyFrame errorMessageSplineDoubleKeyFrames = new SplineDoubleKeyFrame
            {
                KeyTime = isAnimationEnabled ? TimeSpan.FromSeconds(0.2) : TimeSpan.Zero,
                Value = 1,
                KeySpline = new KeySpline(0, 0, 1, 1)
            };

            // Opacity starts 0.1s after the border begins to grow. This delay is kept even when
            // animations are disabled, where only the key times drop to zero.
            errorMessageDoubleAnimationUsingKeyFrames.BeginTime = TimeSpan.FromSeconds(0.1);
            errorMessageDoubleAnimationUsingKeyFrames.KeyFrames.Add(errorMessageSplineDoubleKeyFrames);
            Storyboard.SetTarget(errorMessageDoubleAnimationUsingKeyFrames, _errorMessageTextBlock);
            Storyboard.SetTargetProperty(errorMessageDoubleAnimationUsingKeyFrames, new PropertyPath(OpacityProperty));
            errorMessageStoryboard.Children.Add(errorMessageDoubleAnimationUsingKeyFrames);

            return errorMessageStoryboard;
        }

        /// <summary>
        /// Reverses the show storyboard. The border returns to the supplied height over 0.4s while
        /// opacity falls to 0 over 0.1s, starting at once.
        /// </summary>
        private Storyboard CreateHideErrorMessageStoryboard(double bottomBorderHeight, bool isAnimationEnabled)
        {
            Storyboard errorMessageStoryboard = new Storyboard { AutoReverse = false };
            DoubleAnimationUsingKeyFrames bottomBorderDoubleAnimationUsingKeyFrames = new DoubleAnimationUsingKeyFrames();

            SplineDoubleKeyFrame bottomBorderSplineDoubleKeyFrame = new SplineDoubleKeyFrame
            {
                KeyTime = isAnimationEnabled ? TimeSpan.FromSeconds(0.4) : TimeSpan.Zero,
                Value = bottomBorderHeight,
                KeySpline = new KeySpline(0.4, 0.6, 0, 1)
            };

            bottomBorderDoubleAnimationUsingKeyFrames.KeyFrames.Add(bottomBorderSplineDoubleKeyFrame);
            Storyboard.SetTarget(bottomBorderDoubleAnimationUsingKeyFrames, _bottomBorder);
            Storyboard.SetTargetProperty(bottomBorderDoubleAnimationUsingKeyFrames, new PropertyPath(HeightProperty));
            errorMessageStoryboard.Children.Add(bottomBorderDoubleAnimationUsingKeyFrames);

            DoubleAnimationUsingKeyFrames errorMessageDoubleAnimationUsingKeyFrames = new DoubleAnimationUsingKeyFrames();
            SplineDoubleKeyFrame errorMessageSplineDoubleKeyFrames = new SplineDoubleKeyFrame
            {
                KeyTime = isAnimationEnabled ? TimeSpan.FromSeconds(0.1) : TimeSpan.Zero,
                Value = 0,
                KeySpline = new KeySpline(0, 0, 1, 1)
            };

            errorMessageDoubleAnimationUsingKeyFrames.BeginTime = TimeSpan.FromSeconds(0);
            errorMessageDoubleAnimationUsingKeyFrames.KeyFrames.Add(errorMessageSplineDoubleKeyFrames);
            Storyboard.SetTarget(errorMessageDoubleAnimationUsingKeyFrames, _errorMessageTextBlock);
            Storyboard.SetTargetProperty(errorMessageDoubleAnimationUsingKeyFrames, new PropertyPath(OpacityProperty));
            errorMessageStoryboard.Children.Add(errorMessageDoubleAnimationUsingKeyFrames);

            return errorMessageStoryboard;
        }

        private ScrollViewer? GetTargetElement()
        {
            if (Template.FindName("PART_ContentHost", this) is not ScrollViewer textBoxContentHost)
            {
                return null;
            }

            return textBoxContentHost;
        }

        /// <summary>
        /// Recomputes the icon on the control's dispatcher at Render priority so that OnIconChanged
        /// reads the new theme. Because the method is async void, the notifier cannot observe any
        /// failure from it.
        /// </summary>
        public async void ReceiveEvent(AppThemeUpdatedEventArgs args)
        {
            await Dispatcher?.InvokeAsync(OnIconChanged, System.Windows.Threading.DispatcherPriority.Render)!;
        }

        /// <summary>
        /// Only acts while the error is visible. It repeats the show storyboard's height
        /// calculation with the new scale factor and sets the border height immediately, without
        /// animation.
        /// </summary>
        public async void ReceiveEvent(TextScaleFactorChangedEventArgs args)
        {
            if (_errorMessageTextBlock == null || !_errorMessageTextBlock.IsVisible)
            {
                return;
            }

            await Dispatcher.InvokeAsync(() =>
            {
                double errorMessageTextBlockHeight = _errorMessageTextBlock.MeasureHeight(_errorMessageTextBlock.Text, ActualWidth);
                double originalVisibleErrorMessageHeight = _errorMessageTextBlock.Margin.Top + _errorMessageTextBlock.Margin.Bottom + errorMessageTextBlockHeight * TextScaleCalculator.CalculateFontScale(_errorMessageTextBlock.FontSize, UISettingsWrapper.Instance.TextScaleFactor);
                // SetCurrentValue changes the height without replacing the property's value
                // source.
                _bottomBorder?.SetCurrentValue(HeightProperty, originalVisibleErrorMessageHeight);
            });
        }
        #endregion

        #region TextField events
        private void TextField_Loaded(object sender, RoutedEventArgs e)
        {
            // Unloaded removed these listeners; adding a listener that is already there keeps one.
            AppThemeProvider.Instance.AddListener(this);
            UISettingsWrapper.Instance.AddListener(this);

            // Only windows that implement the provider interface get breakpoint tracking; in any
            // other window the margins keep their current values.
            if (Window.GetWindow(this) is IWindowBreakpointRangeTypeProvider windowBreakpointRangeTypeProvider)
            {
                UpdateTextFieldMargin(WindowUtil.GetWindowBreakpointRangeType(this));
                windowBreakpointRangeTypeProvider.WindowBreakpointRangeTypeChanged += Window_WindowBreakpointRangeTypeChanged;
                _windowBreakpointRangeTypeProvider = windowBreakpointRangeTypeProvider;
            }

            // Unloaded called Cleanup, so the scaler is bound again each time the control is
            // loaded.
            _textScaler.Initialize(GetTargetElement());
        }

        private void TextField_Unloaded(object sender, RoutedEventArgs e)
        {
            RemoveEventHandlers();

            // The window's event would keep this control alive; Loaded subscribes again.
            if (_windowBreakpointRangeTypeProvider != null)
            {
                _windowBreakpointRangeTypeProvider.WindowBreakpointRangeTypeChanged -= Window_WindowBreakpointRangeTypeChanged;
                _windowBreakpointRangeTypeProvider = null;
            }

            _textScaler.Cleanup();
        }

        private void Window_WindowBreakpointRangeTypeChanged(object sender, WindowBreackpointRangeTypeChangedEventArgs e)
        {
            UpdateTextFieldMargin(e.WindowBreakpointRangeType);
        }

        /// <summary>
        /// Runs every time the error block's visibility flips, whether it was shown or hidden, and
        /// picks a show or hide storyboard from its new IsVisible.
        /// </summary>
        private void ErrorMessageTextBlock_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (_isTypeChanged)
            {
                _isTypeChanged = false;

                return;
            }

            Storyboard? errorMessageStoryboard = null;
            bool isAnimationEnabled = UISettingsWrapper.Instance.AnimationsEnabled;
            // The collapsed border height depends on Type and the header: Normal uses 0 with a
            // visible header or 8 without; SingleList uses 8 or 17. Any other Type leaves the
            // storyboard null, so nothing animates.
            switch (Type)
            {
                case TextFieldType.Normal:
                    errorMessageStoryboard = _errorMessageTextBlock!.IsVisible ? CreateShowErrorMessageStoryboard(isAnimationEnabled) : CreateHideErrorMessageStoryboard(_headerTextBlock!.IsVisible ? 0 : 8, isAnimationEnabled);
                    break;

                case TextFieldType.SingleList:
                    errorMessageStoryboard = _errorMessageTextBlock!.IsVisible ? CreateShowErrorMessageStoryboard(isAnimationEnabled) : CreateHideErrorMessageStoryboard( _headerTextBlock !.IsVisible ?8 : 17, isAnimationEnabled);
                    break;
            }

            // Begin(this) starts the storyboard with this control as its containing object.
            errorMessageStoryboard?.Begin(this);
        }
        #endregion
    }
}
