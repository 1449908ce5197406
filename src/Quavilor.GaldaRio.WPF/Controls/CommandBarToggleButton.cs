using Quavilor.GaldaRio.WPF.AppTheme;
using Quavilor.GaldaRio.WPF.AttachedProperties;
using Quavilor.GaldaRio.WPF.Controls.Enums;
using Quavilor.GaldaRio.WPF.Interfaces;
using Quavilor.GaldaRio.WPF.Util;
using Quavilor.GaldaRio.WPF.WeakEvent;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;

namespace Quavilor.GaldaRio.WPF.Controls
{
    /// <summary>
    /// Common toggle button with icon and label for command bar
    /// </summary>
    public class CommandBarToggleButton : ToggleButtonBase, ICommandBarButtonBase, IWeakEventListener<AppThemeUpdatedEventArgs>
    {
        #region Private Variables
        //Provider
        private CommandBarButtonActualWidthByStatusProvider _commandBarButtonActualWidthByStatusProvider;

        //Automation peer
        private CommandBarToggleButtonAutomationPeer _commandBarToggleButtonAutomationPeer;

        /// <summary>
        /// Last status passed to SetStatus; defaults to the enum's zero value until the command bar
        /// assigns one.
        /// </summary>
        private CommandBarButtonStatusTypes _curnCommandBarButtonStatus;

        #endregion

        /// <summary>
        /// Initialize <see cref="CommandBarToggleButton"/> class
        /// </summary>
        public CommandBarToggleButton()
        {
            string resourcePath = $"/Quavilor.GaldaRio.WPF;component/Controls/CommandBarToggleButtonResources.xaml";
            string iconBorderStyleKey = $"CommandBarToggleButtonIconBorderStyle";
            string labelStyleKey = $"CommandBarToggleButtonLabelStyle";
            string marginIncludingIconAndLabelKey = $"CommandBarToggleButtonMarginIncludingIconAndLabel";
            string marginIncludingIconKey = $"CommandBarToggleButtonMarginIncludingIcon";

            // The provider measures the button's width for each status from the named styles and
            // margins in this resource dictionary, so these keys must exist there.
            _commandBarButtonActualWidthByStatusProvider = new CommandBarButtonActualWidthByStatusProvider(resourcePath,
                iconBorderStyleKey,
                labelStyleKey,
                marginIncludingIconAndLabelKey,
                marginIncludingIconKey);


            Loaded += CommandBarToggleButton_Loaded;

            // The theme is read once here; later changes arrive through ReceiveEvent after
            // AddListener registers this instance.
            bool isHighContrast = AppThemeProvider.Instance.AppTheme == AppThemes.HighContrast;

            HighContrastProperties.SetIsHighContrast(this, isHighContrast);

            // Registration is removed only in the finalizer, so the listener mechanism must not
            // keep this control alive or the finalizer never runs.
            AppThemeProvider.Instance.AddListener(this);
        }

        /// <summary>
        /// Destructor
        /// </summary>
        ~CommandBarToggleButton()
        {
            AppThemeProvider.Instance.RemoveListener(this);
        }

        #region Dependency properties and its callbacks

        /// <summary>
        /// Dependency property for Icon object
        /// </summary>
        public static readonly DependencyProperty IconProperty = DependencyProperty.Register(
            nameof(Icon),
            typeof(ImageSource),
            typeof(CommandBarToggleButton),
            new PropertyMetadata(null, IconPropertyChangedCallback)
        );

        /// <summary>
        /// Property changed callback method for Icon property
        /// </summary>
        /// <param name="obj">Current CommandBarToggleButton object which has changed its' Icon property</param>
        /// <param name="args">Event args</param>
        public static void IconPropertyChangedCallback(DependencyObject obj,
           DependencyPropertyChangedEventArgs args)
        {
            // Callbacks for any other object type are ignored.
            if (!(obj is CommandBarToggleButton commandBarToggleButton))
            {
                return;
            }

            commandBarToggleButton.OnIconChanged();
        }


        /// <summary>
        /// Dependency property for Label object
        /// </summary>
        public static readonly DependencyProperty LabelProperty = DependencyProperty.Register(
            nameof(Label),
            typeof(string),
            typeof(CommandBarToggleButton),
            new PropertyMetadata(string.Empty, LabelPropertyChangedCallback)
        );

        /// <summary>
        /// Property changed callback method for Label property
        /// </summary>
        /// <param name="obj">Current CommandBarToggleButton object which has changed its' Label property</param>
        /// <param name="args">Event args</param>
        public static void LabelPropertyChangedCallback(DependencyObject obj,
           DependencyPropertyChangedEventArgs args)
        {
            if (!(obj is CommandBarToggleButton commandBarToggleButton))
            {
                return;
            }

            commandBarToggleButton.OnLabelChanged();
        }

        /// <summary>
        /// Dependency property for IsLabelVisible object
        /// </summary>
        public static readonly DependencyProperty IsLabelVisibleProperty = DependencyProperty.Register(
            nameof(IsLabelVisible),
            typeof(bool),
            typeof(CommandBarToggleButton),
            new PropertyMetadata(false)
        );

        #endregion

        #region Public variables

        /// <summary>
        /// Gets or sets icon
        /// </summary>
        public ImageSource Icon
        {
            get { return (ImageSource)GetValue(IconProperty); }
            set { SetValue(IconProperty, value); }
        }

        /// <summary>
        /// Gets or sets label
        /// </summary>
        public string Label
        {
            get { return (string)GetValue(LabelProperty); }
            set { SetValue(LabelProperty, value); }
        }

        /// <summary>
        /// Gets whether label visible or not
        /// </summary>
        public bool IsLabelVisible
        {
            get { return (bool)GetValue(IsLabelVisibleProperty); }
            set { SetValue(IsLabelVisibleProperty, value); }
        }
        #endregion

        /// <summary>
        /// Occurs when <see cref="CommandBarToggleButtonAutomationPeer"/> to provide <see cref="CommandBarToggleButton"/>
        /// </summary>
        /// <returns><see cref="CommandBarToggleButtonAutomationPeer"/> object</returns>
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            if (_commandBarToggleButtonAutomationPeer == null)
            {
                // The name and help text are captured when the peer is first created and cached;
                // later changes to the automation properties are not picked up by this peer.
                _commandBarToggleButtonAutomationPeer = new CommandBarToggleButtonAutomationPeer(
                    this,
                    System.Windows.Automation.AutomationProperties.GetName(this),
                    System.Windows.Automation.AutomationProperties.GetHelpText(this));
            }

            return _commandBarToggleButtonAutomationPeer;
        }

        /// <summary>
        /// Occurs when Icon value changed
        /// </summary>
        private void OnIconChanged()
        {
            Initialize();
        }

        /// <summary>
        /// Occurs when Label value changed
        /// </summary>
        private void OnLabelChanged()
        {
            Initialize();
        }

        /// <summary>
        /// Initialize command bar toggle button
        /// </summary>
        private void Initialize()
        {
            // Widths are remeasured before label visibility is decided, since both depend on the
            // current Icon and Label.
            _commandBarButtonActualWidthByStatusProvider.UpdateActualWidthByStatus(Icon, Label);

            UpdateIsLabelVisible(_curnCommandBarButtonStatus, Label);
        }

        /// <summary>
        /// Update IsLabelVisible
        /// </summary>
        /// <param name="commandBarButtonStatus">Command bar button status for which label visibility should be visible</param>
        /// <param name="label">Label content</param>
        private void UpdateIsLabelVisible(CommandBarButtonStatusTypes commandBarButtonStatus, string label)
        {
            // The label shows only when the status is IconLabel and there is text;
            // otherwise the tooltip stays enabled to stand in for the hidden label.
            if ((commandBarButtonStatus == CommandBarButtonStatusTypes.IconLabel) && !string.IsNullOrEmpty(label))
            {
                IsLabelVisible = true;
                // The tooltip is turned off while the label is visible, so the same text is not
                // shown twice.
                ToolTipService.SetIsEnabled(this, false);
            }
            else
            {
                IsLabelVisible = false;
                ToolTipService.SetIsEnabled(this, true);
            }
        }

        /// <summary>
        /// Occurs when CommandBarToggleButton control is Loaded
        /// </summary>
        /// <param name="sender">CommandBarToggleButton object</param>
        /// <param name="e">Event args</param>
        private void CommandBarToggleButton_Loaded(object sender, RoutedEventArgs e)
        {
            Initialize();
        }

        #region Implementation for ICommandBarButtonBase

        /// <summary>
        /// Get whether checkable or not
        /// </summary>
        public bool IsCheckable { get { return true; } }

        /// <inheritdoc/>
        public double GetActualWidthByStatus(CommandBarButtonStatusTypes commandBarButtonStatus, bool refreshActualWidth)
        {
            double actualWidth = 0;

            //Refresh actual widths
            if (refreshActualWidth)
            {
                // Callers pass true after Icon or Label may have changed, so the cached width is
                // not stale.
                _commandBarButtonActualWidthByStatusProvider.UpdateActualWidthByStatus(Icon, Label);
            }

            actualWidth = _commandBarButtonActualWidthByStatusProvider.GetActualWidth(commandBarButtonStatus);

            // A zero width usually means the measurement ran before resources or layout were
            // ready, so it is measured once more; the result can still be 0.
            if (actualWidth <= 0)
            {
                //Force to update actual width when actual width is 0
                _commandBarButtonActualWidthByStatusProvider.UpdateActualWidthByStatus(Icon, Label);
                actualWidth = _commandBarButtonActualWidthByStatusProvider.GetActualWidth(commandBarButtonStatus);
            }

            return actualWidth;
        }

        /// <inheritdoc/>
        public async void SetStatus(CommandBarButtonStatusTypes commandBarButtonStatus)
        {
            // The status is stored before the dispatch, so if several calls arrive quickly the
            // queued update uses the latest status, not the one from its own call.
            _curnCommandBarButtonStatus = commandBarButtonStatus;

            // Deferred to Render priority so label visibility changes after the current layout
            // work instead of inside it.
            await Dispatcher.InvokeAsync(() =>
            {
                UpdateIsLabelVisible(_curnCommandBarButtonStatus, Label);
            }, DispatcherPriority.Render);
        }
        #endregion

        /// <summary>
        /// Invoke when theme is changed
        /// </summary>
        /// <param name="args"><see cref="AppThemeUpdatedEventArgs"/> containing <see cref="AppThemes"/> info</param>
        public void ReceiveEvent(AppThemeUpdatedEventArgs args)
        {
            HighContrastProperties.SetIsHighContrast(this, args.AppTheme == AppThemes.HighContrast);
        }
    }
}
