/*
 * Hosts a bar made of a back button, a row of command buttons and a more-options button, all taken
 * from the control template by name. Setup waits until the control is templated, loaded and
 * visible. It then caps the row at 60% of the bar's width and creates an index provider, a status
 * handler and a more-options handler, which share the button list and the more-options button.
 * Resizes, list edits and status changes flow to those helpers, and the moves they report shift
 * buttons between CommandBarButtons and the more-options button. Hiding or unloading discards the
 * helpers, and the next setup rebuilds them.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Input;
using Quavilor.GaldaRio.WPF.EventHandlers;
using Quavilor.GaldaRio.WPF.Interfaces;
using Quavilor.GaldaRio.WPF.Util;

namespace Quavilor.GaldaRio.WPF.Controls
{
    public class CommandBar : UserControl, ICommandBarButtonIndexer
    {
        #region RoutedEvent
        /// <summary>
        /// Raised from this control when the template's back button is clicked; it bubbles, and its
        /// Source is that inner button rather than the CommandBar.
        /// </summary>
        public static readonly RoutedEvent BackButtonClickEvent
            = EventManager.RegisterRoutedEvent("BackButtonClick", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(CommandBar));
        public event RoutedEventHandler BackButtonClick
        {
            add => AddHandler(BackButtonClickEvent, value);
            remove => RemoveHandler(BackButtonClickEvent, value);
        }
        /// <summary>
        /// Raised the same way as BackButtonClick, but for clicks on the template's more-options
        /// button.
        /// </summary>
        public static readonly RoutedEvent MoreOptionsButtonClickEvent
            = EventManager.RegisterRoutedEvent("MoreOptionsButtonClick", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(CommandBar));
        public event RoutedEventHandler MoreOptionsButtonClick
        {
            add => AddHandler(MoreOptionsButtonClickEvent, value);
            remove => RemoveHandler(MoreOptionsButtonClickEvent, value);
        }
        #endregion

        #region Dependency Property
        public static readonly DependencyProperty IsBackButtonVisibleProperty =
            DependencyProperty.Register("IsBackButtonVisible", typeof(bool), typeof(CommandBar), new PropertyMetadata(false));
        public bool IsBackButtonVisible
        {
            get => (bool)GetValue(IsBackButtonVisibleProperty);
            set => SetValue(IsBackButtonVisibleProperty, value);
        }

        public static readonly DependencyProperty BackButtonCommandProperty =
            DependencyProperty.Register("BackButtonCommand", typeof(ICommand), typeof(CommandBar), new PropertyMetadata(null));
        public ICommand BackButtonCommand
        {
            get => (ICommand)GetValue(BackButtonCommandProperty);
            set => SetValue(BackButtonCommandProperty, value);
        }

        /// <summary>
        /// The change callback moves the CollectionChanged subscription from the old collection to
        /// the new one, so replacing the whole collection keeps edits flowing to the helpers. The
        /// constructor's first assignment is what makes the initial subscription.
        /// </summary>
        public static readonly DependencyProperty CommandBarButtonsProperty =
            DependencyProperty.Register("CommandBarButtons", typeof(ObservableCollection<ICommandBarButtonBase>), typeof(CommandBar), new PropertyMetadata(null, new PropertyChangedCallback(CommandBarButtonsPropertyChangedCallback)));
        public ObservableCollection<ICommandBarButtonBase> CommandBarButtons
        {
            get => (ObservableCollection<ICommandBarButtonBase>)GetValue(CommandBarButtonsProperty);
            set => SetValue(CommandBarButtonsProperty, value);
        }

        public static readonly DependencyProperty MoreOptionsItemsProperty =
            DependencyProperty.Register("MoreOptionsItems", typeof(ObservableCollection<MenuFlyoutItem>), typeof(CommandBar), new PropertyMetadata(null));
        public ObservableCollection<MenuFlyoutItem> MoreOptionsItems
        {
            get => (ObservableCollection<MenuFlyoutItem>)GetValue(MoreOptionsItemsProperty);
            set => SetValue(MoreOptionsItemsProperty, value);
        }

        public static readonly DependencyProperty MoreOptionsBadgeProperty =
            DependencyProperty.Register("MoreOptionsBadge", typeof(BadgeBase), typeof(CommandBar), new PropertyMetadata(null));
        public BadgeBase MoreOptionsBadge
        {
            get => (BadgeBase)GetValue(MoreOptionsBadgeProperty);
            set => SetValue(MoreOptionsBadgeProperty, value);
        }
        #endregion

        #region PropertyChanged Callback
        /// <summary>
        /// Public and static so the property metadata can reference it; any exception thrown while
        /// resubscribing is caught here and not rethrown.
        /// </summary>
        public static void CommandBarButtonsPropertyChangedCallback(DependencyObject obj
                                                                  , DependencyPropertyChangedEventArgs args)
        {
            try
            {
                var commandBar = obj as CommandBar;
                if (commandBar == null) return;

                commandBar.OnCommandBarButtonsChanged(args.OldValue as ObservableCollection<ICommandBarButtonBase>
                                                    , args.NewValue as ObservableCollection<ICommandBarButtonBase>);
            }
            catch (Exception)
            { 
            }
        }
        #endregion

        #region ICommandBarButtonIndexer
        /// <summary>
        /// Returns the button's position in CommandBarButtons, or -1 when the button or the list is
        /// null or the button is not in the list, since IndexOf gives -1 for absent items. This
        /// control is handed to the index provider during setup.
        /// </summary>
        public int GetIndex(ICommandBarButtonBase commandBarButton)
        {
            if (commandBarButton == null || CommandBarButtons == null)
                return -1;

            return CommandBarButtons.IndexOf(commandBarButton);
        }
        #endregion

        /// <summary>
        /// The three helpers below are created in InitializeCommandBar and set back to null in
        /// UninitializeCommandBar, so they are non-null only while _isInitialized is true.
        /// </summary>
        private CommandBarButtonIndexProvider _commandBarButtonIndexProvider;
        private CommandBarButtonStatusHandler _commandBarButtonStatusHandler;
        private CommandBarMoreOptionsHandler _commandBarMoreOptionsHandler;
        /// <summary>
        /// Template parts looked up in InitializeControls; OnApplyTemplate throws if any of them is
        /// missing.
        /// </summary>
        private CommandBarButton _commandBarBackButton;
        private ItemsControl _commandBarButtonsPresenter;
        private CommandBarMoreOptionsButton _commandBarMoreOptionsButton;
        /// <summary>
        /// Cached, so the peer is created once, together with the name and help text it captured at
        /// that moment.
        /// </summary>
        private CommandBarAutomationPeer _commandBarAutomationPeer;
        /// <summary>
        /// _isInitialized stops setup from running twice; _isLoaded is true between Loaded and
        /// Unloaded and is one of the conditions InitializeCommandBar checks.
        /// </summary>
        private bool _isInitialized;
        private bool _isLoaded;

        /// <summary>
        /// Assigning CommandBarButtons here raises the property change callback (null to the new
        /// collection), which subscribes to CollectionChanged. Loaded and Unloaded drive setup and
        /// teardown.
        /// </summary>
        public CommandBar()
        {
            CommandBarButtons = new ObservableCollection<ICommandBarButtonBase>();
            MoreOptionsItems = new ObservableCollection<MenuFlyoutItem>();
            this.Loaded += CommandBar_Loaded;
            this.Unloaded += CommandBar_Unloaded;
        }

        /// <summary>
        /// The parts are found first because InitializeCommandBar needs the presenter and the
        /// more-options button. If the control is not yet loaded or visible, setup returns early
        /// and Loaded or IsVisibleChanged tries again.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            InitializeControls();

            InitializeCommandBar();
        }

        /// <summary>
        /// The name comes from GetAutomationPropertiesName, and the peer falls back to its
        /// localized control type when that name is empty.
        /// </summary>
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            if (_commandBarAutomationPeer == null)
            {
                _commandBarAutomationPeer = new CommandBarAutomationPeer(this, GetAutomationPropertiesName(), 
                                                                         AutomationProperties.GetHelpText(this));
            }

            return _commandBarAutomationPeer;
        }

        private void InitializeControls()
        {
            _commandBarBackButton = Template.FindName("part_CommandBarBackButton", this) as CommandBarButton;
            _commandBarButtonsPresenter = Template.FindName("PART_CommandBarButtonsPresenter", this) as ItemsControl;
            _commandBarMoreOptionsButton = Template.FindName("PART_CommandBarMoreOptionsButton", this) as CommandBarMoreOptionsButton;

            if (_commandBarBackButton == null)
            {
                throw new Exception("part_CommandBarBackButton is null.");
            }

            if (_commandBarButtonsPresenter == null)
            {
                throw new Exception("PART_CommandBarButtonsPresenter is null.");
            }

            if (_commandBarMoreOptionsButton == null)
            {
                throw new Exception("PART_CommandBarMoreOptionsButton is null.");
            }
        }

        private void InitializeCommandBar()
        {
            // Runs at most once until the next teardown, and only while loaded and visible; for
            // example, a bar that loads while hidden waits for IsVisibleChanged.
            if (_isInitialized) return;
            if (!_isLoaded || !IsVisible) return;

            // Covers calls from Loaded or IsVisibleChanged that arrive before OnApplyTemplate has
            // filled these fields.
            if (_commandBarButtonsPresenter == null ||
                _commandBarMoreOptionsButton == null) return;

            // Replacing a null list also goes through the change callback, so the new collection
            // gets the CollectionChanged subscription.
            if (CommandBarButtons == null) CommandBarButtons = new ObservableCollection<ICommandBarButtonBase>();
            if (MoreOptionsItems == null) MoreOptionsItems = new ObservableCollection<MenuFlyoutItem>();

            // Top-level Classes Creation
            _commandBarButtonIndexProvider = new CommandBarButtonIndexProvider(this, _commandBarMoreOptionsButton);
            // The status handler gets the Dispatcher. The more-options handler takes the index
            // provider, so the provider is created first.
            _commandBarButtonStatusHandler = new CommandBarButtonStatusHandler(Dispatcher, _commandBarMoreOptionsButton);
            _commandBarMoreOptionsHandler = new CommandBarMoreOptionsHandler(_commandBarButtonIndexProvider, _commandBarMoreOptionsButton);

            // MaxWidth must be set before the Initialize calls below, which receive it. The
            // helpers must exist before AddEventHandlers, because it skips null helpers.
            UpdateMaxWidth();

            AddEventHandlers();

            // The helpers get a new List holding the current buttons rather than the observable
            // collection; later edits reach them through CommandBarButtons_CollectionChanged.
            List<ICommandBarButtonBase> commandBarButtons = ConvertCommandBarButtons(CommandBarButtons);

            _commandBarButtonIndexProvider.Initialize(commandBarButtons);
            _commandBarButtonStatusHandler.Initialize(commandBarButtons, _commandBarButtonsPresenter.MaxWidth);
            // Takes the status handler's current status, so the status handler must be initialized
            // first.
            _commandBarMoreOptionsHandler.Initialize(commandBarButtons, _commandBarButtonsPresenter.MaxWidth,
                                                     _commandBarButtonStatusHandler.CurnCommandBarButtonStatus);

            // Set last so the CollectionChanged and SizeChanged handlers stay inert until every
            // helper is ready.
            _isInitialized = true;
        }

        private void UninitializeCommandBar()
        {
            if (!_isInitialized) return;

            // Unsubscribing happens while the helper fields still hold their instances; nulling
            // them first would leave the handlers attached.
            RemoveEventHandlers();

            // Top-levels will be refreshed when initialize, so just set them to null
            _commandBarButtonIndexProvider = null;
            _commandBarButtonStatusHandler = null;
            _commandBarMoreOptionsHandler = null;

            _isInitialized = false;
        }

        private void AddEventHandlers()
        {
            if(_commandBarBackButton != null)
                _commandBarBackButton.Click += CommandBarBackButton_Click;

            if (_commandBarMoreOptionsButton != null)
                _commandBarMoreOptionsButton.Click += CommandBarMoreOptionsButton_Click;

            if (_commandBarButtonStatusHandler != null)
                _commandBarButtonStatusHandler.CommandBarButtonStatusChanged += CommandBarButtonStatusHandler_CommandBarButtonStatusChanged;

            if (_commandBarMoreOptionsHandler != null)
                _commandBarMoreOptionsHandler.CommandBarMoreOptionsChanged += CommandBarMoreOptionsHandler_CommandBarMoreOptionsChanged;
        }

        private void RemoveEventHandlers()
        {
            if (_commandBarBackButton != null)
                _commandBarBackButton.Click -= CommandBarBackButton_Click;

            if (_commandBarMoreOptionsButton != null)
                _commandBarMoreOptionsButton.Click -= CommandBarMoreOptionsButton_Click;

            if (_commandBarButtonStatusHandler != null)
                _commandBarButtonStatusHandler.CommandBarButtonStatusChanged -= CommandBarButtonStatusHandler_CommandBarButtonStatusChanged;

            if (_commandBarMoreOptionsHandler != null)
                _commandBarMoreOptionsHandler.CommandBarMoreOptionsChanged -= CommandBarMoreOptionsHandler_CommandBarMoreOptionsChanged;
        }

        /// <summary>
        /// Caps the button row at 60% of the bar; for example, a 500 px wide bar gives a 300 px
        /// MaxWidth. Before layout ActualWidth is 0, so the presenter keeps its current MaxWidth.
        /// </summary>
        private void UpdateMaxWidth()
        {
            if (ActualWidth <= 0) return;

            _commandBarButtonsPresenter.MaxWidth = ActualWidth * 0.6;
        }

        /// <summary>
        /// Filters an untyped list down to ICommandBarButtonBase items, skipping nulls and other
        /// types. A null list, which CollectionChanged gives for a Reset, yields an empty list.
        /// </summary>
        private List<ICommandBarButtonBase> ConvertCommandBarButtons(System.Collections.IList items)
        {
            List<ICommandBarButtonBase> commandBarButtons = new List<ICommandBarButtonBase>();
            if (items == null || items.Count <= 0) return commandBarButtons;

            foreach (var item in items)
            {
                ICommandBarButtonBase commandBarButton = item as ICommandBarButtonBase;
                if (commandBarButton == null) continue;

                commandBarButtons.Add(commandBarButton);
            }

            return commandBarButtons;
        }

        /// <summary>
        /// Resize work is skipped while the bar is hidden or not set up, because the helpers are
        /// null then.
        /// </summary>
        private bool NeedToUpdate()
        {
            if(!_isInitialized || !IsVisible)
                return false;

            if (_commandBarButtonsPresenter == null)
                return false;

            return true;
        }

        /// <summary>
        /// Brings buttons back from the more-options button into the bar at the position the index
        /// provider reports. With 3 buttons in the bar, index 1 inserts between the first two,
        /// index 3 appends through Insert, and index 5 or -1 appends through Add. Each insertion
        /// raises CollectionChanged, which forwards the change to all three helpers.
        /// </summary>
        private void AddCommandBarButtons(List<ICommandBarButtonBase> commandBarButtons)
        {            
            foreach (var commandBarButton in commandBarButtons)
            {
                // Skips buttons already in the bar, so no button is listed twice.
                if (CommandBarButtons.Contains(commandBarButton)) continue;

                int index = _commandBarButtonIndexProvider.GetIndex(commandBarButton);

                if (index < 0 || CommandBarButtons.Count < index) CommandBarButtons.Add(commandBarButton);
                else CommandBarButtons.Insert(index, commandBarButton);

                _commandBarMoreOptionsButton.RemoveCommandBarButton(commandBarButton);
            }
        }

        /// <summary>
        /// Moves buttons out of the bar into the more-options button. Remove does nothing for a
        /// button that is not in the list, but that button is still added to more options.
        /// </summary>
        private void RemoveCommandBarButtons(List<ICommandBarButtonBase> commandBarButtons)
        {
            foreach (var commandBarButton in commandBarButtons)
            {
                CommandBarButtons.Remove(commandBarButton);
                _commandBarMoreOptionsButton.AddCommandBarButton(commandBarButton);
            }
        }

        /// <summary>
        /// Picks the accessible name: AutomationProperties.Name if set, else the text of TextBlock
        /// content, else the text of the TextBlock that VisualTreeUtil.GetChildByType returns from
        /// the content, else an empty string.
        /// </summary>
        private string GetAutomationPropertiesName()
        {
            string name = AutomationProperties.GetName(this);
            
            if (!string.IsNullOrEmpty(name))
                return name;

            // Content: TextBlock
            if (Content is TextBlock contentTextBlock &&
                !string.IsNullOrEmpty(contentTextBlock.Text))
                return contentTextBlock.Text;

            // Content ContentPresenter has Child: TextBlock
            TextBlock contentContentPresenterChildTextBlock = VisualTreeUtil.GetChildByType<TextBlock>(Content as DependencyObject);
            if (contentContentPresenterChildTextBlock != null &&
                !string.IsNullOrEmpty(contentContentPresenterChildTextBlock.Text))
                return contentContentPresenterChildTextBlock.Text;

            return string.Empty;
        }

        private void OnCommandBarButtonsChanged(ObservableCollection<ICommandBarButtonBase> oldCommandBarButtons
                                              , ObservableCollection<ICommandBarButtonBase> newCommandBarButtons)
        {
            if (oldCommandBarButtons != null)
                oldCommandBarButtons.CollectionChanged -= CommandBarButtons_CollectionChanged;

            if (newCommandBarButtons != null)
                newCommandBarButtons.CollectionChanged += CommandBarButtons_CollectionChanged;
        }

        /// <summary>
        /// The visibility and size subscriptions last only between Loaded and Unloaded, so a
        /// control that is reloaded does not stack duplicate handlers.
        /// </summary>
        private void CommandBar_Loaded(object sender, RoutedEventArgs e)
        {
            _isLoaded = true;

            IsVisibleChanged += CommandBar_IsVisibleChanged;

            SizeChanged += CommandBar_SizeChanged;

            InitializeCommandBar();
        }

        private void CommandBar_Unloaded(object sender, RoutedEventArgs e)
        {
            _isLoaded = false;

            IsVisibleChanged -= CommandBar_IsVisibleChanged;

            SizeChanged -= CommandBar_SizeChanged;

            UninitializeCommandBar();
        }

        /// <summary>
        /// Hiding tears the helpers down, and showing rebuilds them and hands them the current
        /// CommandBarButtons again.
        /// </summary>
        private void CommandBar_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (IsVisible)
            {
                InitializeCommandBar();
                return;
            }

            UninitializeCommandBar();
        }

        /// <summary>
        /// Recomputes the 60% cap and passes the new MaxWidth to the status and more-options
        /// handlers.
        /// </summary>
        private void CommandBar_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (!NeedToUpdate()) return;

            UpdateMaxWidth();

            _commandBarButtonStatusHandler.OnMaxWidthChanged(_commandBarButtonsPresenter.MaxWidth);
            _commandBarMoreOptionsHandler.OnMaxWidthChanged(_commandBarButtonsPresenter.MaxWidth);
        }

        private void CommandBarBackButton_Click(object sender, RoutedEventArgs e)
        {
            this.RaiseEvent(new RoutedEventArgs(BackButtonClickEvent, sender));
        }

        private void CommandBarMoreOptionsButton_Click(object sender, RoutedEventArgs e)
        {
            this.RaiseEvent(new RoutedEventArgs(MoreOptionsButtonClickEvent, sender));
        }

        /// <summary>
        /// Status changes from the status handler are relayed to the more-options handler together
        /// with the current width cap.
        /// </summary>
        private void CommandBarButtonStatusHandler_CommandBarButtonStatusChanged(object sender, CommandBarButtonStatusChangedEventArgs args)
        {
            _commandBarMoreOptionsHandler.OnCommandBarButtonStatusChanged(_commandBarButtonsPresenter.MaxWidth, args.CommandBarButtonStatus);
        }

        /// <summary>
        /// Performs the moves through this control's Dispatcher, because they edit
        /// CommandBarButtons and the more-options button. Buttons leaving more options are added to
        /// the bar before buttons entering more options are removed from it.
        /// </summary>
        private async void CommandBarMoreOptionsHandler_CommandBarMoreOptionsChanged(object sender, CommandBarMoreOptionsChangedEventArgs args)
        {
            await Dispatcher.InvokeAsync(() =>
            {
                AddCommandBarButtons(args.RemovedCommandBarButtonsFromMoreOptions);
                RemoveCommandBarButtons(args.AddedCommandBarButtonsInMoreOptions);
            });
        }

        /// <summary>
        /// Forwards each edit to the three helpers in a fixed order. A single Add gives one new
        /// button and an empty old list, while a Replace gives one of each. Edits made before setup
        /// are ignored, because setup reads the whole list.
        /// </summary>
        private void CommandBarButtons_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (_commandBarButtonsPresenter == null || !_isInitialized) return;

            var newCommandBarButtons = ConvertCommandBarButtons(e.NewItems);
            var oldCommandBarButtons = ConvertCommandBarButtons(e.OldItems);

            _commandBarButtonIndexProvider.OnCommandBarButtonsChanged(newCommandBarButtons, oldCommandBarButtons);
            _commandBarButtonStatusHandler.OnCommandBarButtonsChanged(newCommandBarButtons, oldCommandBarButtons);
            _commandBarMoreOptionsHandler.OnCommandBarButtonsChanged(newCommandBarButtons, oldCommandBarButtons);
        }
    }
}
