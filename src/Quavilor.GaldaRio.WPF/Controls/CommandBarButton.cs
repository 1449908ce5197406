/*
 * Measures, labels and themes a bar button and keeps these in step. Loaded and any change to Icon
 * or Label remeasure the per-status widths and re-evaluate the label for the stored status. A bar
 * asks for widths through GetActualWidthByStatus and applies a layout through SetStatus, which
 * updates the label and tooltip on the dispatcher. The high-contrast attached property is set from
 * the current theme at construction and updated each time the theme provider calls ReceiveEvent.
 */
using Quavilor.GaldaRio.WPF.AppTheme;
using Quavilor.GaldaRio.WPF.AttachedProperties;
using Quavilor.GaldaRio.WPF.Controls.Enums;
using Quavilor.GaldaRio.WPF.Interfaces;
using Quavilor.GaldaRio.WPF.Util;
using Quavilor.GaldaRio.WPF.WeakEvent;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Windows.Automation;
using System.Windows.Automation.Peers;

namespace Quavilor.GaldaRio.WPF.Controls
{
    /// <summary>
    /// A bar button that can measure its own width for each status, shows its label only in the
    /// IconLabel status, and follows the app's high-contrast setting.
    /// </summary>
    public class CommandBarButton : ButtonBase, ICommandBarButtonBase, IWeakEventListener<AppThemeUpdatedEventArgs>
    {
        public static readonly DependencyProperty IconProperty =
            DependencyProperty.Register("Icon", typeof(ImageSource), typeof(CommandBarButton), new PropertyMetadata(null, new PropertyChangedCallback(IconPropertyChangedCallback)));
        public ImageSource Icon
        {
            get => (ImageSource)GetValue(IconProperty);
            set => SetValue(IconProperty, value);
        }

        public static readonly DependencyProperty LabelProperty =
            DependencyProperty.Register("Label", typeof(string), typeof(CommandBarButton), new PropertyMetadata(string.Empty, new PropertyChangedCallback(LabelPropertyChangedCallback)));
        public string Label
        {
            get => (string)GetValue(LabelProperty);
            set => SetValue(LabelProperty, value);
        }

        public static readonly DependencyProperty IsLabelVisibleProperty =
            DependencyProperty.Register("IsLabelVisible", typeof(bool), typeof(CommandBarButton), new PropertyMetadata(false));
        public bool IsLabelVisible
        {
            get => (bool)GetValue(IsLabelVisibleProperty);
            set => SetValue(IsLabelVisibleProperty, value);
        }

        /// <summary>
        /// Both change callbacks run Initialize, so a new icon or label remeasures the widths and
        /// re-evaluates label visibility.
        /// </summary>
        public static void IconPropertyChangedCallback(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            var commandBarButton = obj as CommandBarButton;
            if (commandBarButton == null) return;

            commandBarButton.OnIconChanged();
        }

        public static void LabelPropertyChangedCallback(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            var commandBarButton = obj as CommandBarButton;
            if (commandBarButton == null) return;

            commandBarButton.OnLabelChanged();
        }

        private CommandBarButtonActualWidthByStatusProvider _commandBarButtonActualWidthByStatusProvider;
        private CommandBarButtonAutomationPeer _commandBarButtonAutomationPeer;
        /// <summary>
        /// Status last passed to SetStatus; until then it holds the enum's default value.
        /// </summary>
        private CommandBarButtonStatusTypes _curnCommandBarButtonStatus;

        /// <summary>
        /// The resource path and keys tell the width provider which styles and margins to measure
        /// with.
        /// </summary>
        public CommandBarButton()
        {
            string resourceDictionaryPath = "/Quavilor.GaldaRio.WPF;component/Controls/CommandBarButtonResources.xaml";
            string commandBarButtonIconBorderStyleKey = "CommandBarButtonIconBorderStyle";
            string commandBarButtonLabelStyleKey = "CommandBarButtonLabelStyle";
            string commandBarButtonMarginIncludingIconAndLabelKey = "CommandBarButtonMarginIncludingIconAndLabel";
            string commandBarButtonMarginIncludingIconKey = "CommandBarButtonMarginIncludingIcon";

            _commandBarButtonActualWidthByStatusProvider = new CommandBarButtonActualWidthByStatusProvider(
                resourceDictionaryPath
                , commandBarButtonIconBorderStyleKey
                , commandBarButtonLabelStyleKey
                , commandBarButtonMarginIncludingIconAndLabelKey
                , commandBarButtonMarginIncludingIconKey
            );

            Loaded += CommandBarButton_Loaded;

            // High contrast is set from the current theme immediately, and the registered listener
            // keeps it updated; the finalizer unregisters the listener.
            HighContrastProperties.SetIsHighContrast(this, AppThemeProvider.Instance.AppTheme == AppThemes.HighContrast);
            AppThemeProvider.Instance.AddListener(this);
        }

        ~CommandBarButton()
        {
            AppThemeProvider.Instance.RemoveListener(this);
        }

        /// <summary>
        /// The peer is created once, so it keeps the AutomationProperties name and help text
        /// present at that moment; an empty name falls back to the localized control type.
        /// </summary>
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            if (_commandBarButtonAutomationPeer == null)
            {                
                _commandBarButtonAutomationPeer = new CommandBarButtonAutomationPeer(this, 
                                                                                     AutomationProperties.GetName(this), AutomationProperties.GetHelpText(this));
            }

            return _commandBarButtonAutomationPeer;
        }

        private void OnIconChanged()
        {
            Initialize();
        }

        private void OnLabelChanged()
        {
            Initialize();
        }

        private void Initialize()
        {
            // Initialize ActualWidth by Icon and Label
            _commandBarButtonActualWidthByStatusProvider.UpdateActualWidthByStatus(Icon, Label);

            // Initialize IsLabelVisible by CommandBarButtonStatusTypes(default: IconLabel)
            UpdateIsLabelVisible(_curnCommandBarButtonStatus, Label);
        }

        /// <summary>
        /// The label shows only in the IconLabel status with a non-empty label, and the tooltip is
        /// disabled only while the label is visible. For example, an IconLabel button with an empty
        /// label shows no label but keeps its tooltip.
        /// </summary>
        private void UpdateIsLabelVisible(CommandBarButtonStatusTypes commandBarButtonStatus, string label)
        {
            if (commandBarButtonStatus == CommandBarButtonStatusTypes.IconLabel &&
                !string.IsNullOrEmpty(label))
            {
                IsLabelVisible = true;
                ToolTipService.SetIsEnabled(this, false);
            }
            else
            {
                IsLabelVisible = false;
                ToolTipService.SetIsEnabled(this, true);
            }
        }

        private void CommandBarButton_Loaded(object sender, RoutedEventArgs e)
        {
            Initialize();
        }

        #region ICommandBarButtonBase
        /// <summary>
        /// These explicit implementations forward to the inherited element members, so the
        /// interface's IsVisibleChanged is the element's own event.
        /// </summary>
        event DependencyPropertyChangedEventHandler ICommandBarButtonBase.IsVisibleChanged
        {
            add => IsVisibleChanged += value;
            remove => IsVisibleChanged -= value;
        }

        bool ICommandBarButtonBase.IsVisible => this.IsVisible;
        Visibility ICommandBarButtonBase.Visibility => this.Visibility;
        /// <summary>
        /// This button does not toggle: it is never checkable and has no checked state.
        /// </summary>
        public bool IsCheckable => false;
        public bool? IsChecked => null;

        /// <summary>
        /// Returns the width measured for the given status, remeasuring first when a refresh is
        /// requested. A non-positive result triggers one more measurement, and that second value is
        /// returned as is, so a caller can still get 0 or less.
        /// </summary>
        public double GetActualWidthByStatus(CommandBarButtonStatusTypes commandBarButtonStatus, bool refreshActualWidth)
        {
            double width = 0;

            if (refreshActualWidth) _commandBarButtonActualWidthByStatusProvider.UpdateActualWidthByStatus(Icon, Label);

            width = _commandBarButtonActualWidthByStatusProvider.GetActualWidth(commandBarButtonStatus);

            if (width <= 0)
            {
                _commandBarButtonActualWidthByStatusProvider.UpdateActualWidthByStatus(Icon, Label);
                width = _commandBarButtonActualWidthByStatusProvider.GetActualWidth(commandBarButtonStatus);
            }

            return width;   
        }

        /// <summary>
        /// The status field is set at once, but the label update is queued at Render priority. The
        /// queued work reads the field, so two quick calls both apply the latest status.
        /// </summary>
        public async void SetStatus(CommandBarButtonStatusTypes commandBarButtonStatus)
        {
            _curnCommandBarButtonStatus = commandBarButtonStatus;

            await Dispatcher.InvokeAsync(() =>
            {
                UpdateIsLabelVisible(_curnCommandBarButtonStatus, Label);
            }, DispatcherPriority.Render);
        }
        #endregion ICommandBarButtonBase

        #region IWeakEventListener
        /// <summary>
        /// Called by the theme provider when the theme changes; it turns high contrast on for
        /// HighContrast and off for any other theme.
        /// </summary>
        public void ReceiveEvent(AppThemeUpdatedEventArgs args)
        {
            HighContrastProperties.SetIsHighContrast(this, args.AppTheme == AppThemes.HighContrast);
        }
        #endregion
    }
}
