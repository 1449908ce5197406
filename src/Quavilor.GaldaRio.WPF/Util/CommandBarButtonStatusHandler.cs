/*
 * Chooses one display status, IconLabel or Icon, for a whole set of command bar buttons and
 * applies it to all of them. The handler keeps its own list of buttons, subscribes to each one's
 * IsVisibleChanged, and stores the latest maximum width. A change to the buttons, the width, a
 * button's visibility or the system text scale recomputes the total width of the visible buttons
 * that more options does not hold. CommandBarButtonStatusChanged is raised when the chosen status
 * differs from the previous one. Text-scale notifications come through the listener registered
 * with UISettingsWrapper and run on the given dispatcher.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Threading;
using Quavilor.GaldaRio.WPF.Controls.Enums;
using Quavilor.GaldaRio.WPF.EventHandlers;
using Quavilor.GaldaRio.WPF.Interfaces;
using Quavilor.GaldaRio.WPF.WeakEvent;

namespace Quavilor.GaldaRio.WPF.Util
{
    /**
     * This class handles CommandBarButton's status based on the maximum width and number of the CommandBarButtons.  
     * If total width of the CommandBarButtons' status is IconLabel is less then maximum width, than the CommandBarButtons' status would be IconLabel. 
     * The default status is IconLabel. 
     * If total width of the CommandBarButtons' status is IconLabel is greater then maximum width, the CommandBarButtons' status would be Icon. 
    */
    internal class CommandBarButtonStatusHandler : IWeakEventListener<TextScaleFactorChangedEventArgs>
    {
        /// <summary>
        /// Raised from the CurnCommandBarButtonStatus setter only when the value actually changes,
        /// carrying the new status.
        /// </summary>
        internal event CommandBarButtonStatusChangedEventHandler CommandBarButtonStatusChanged;
        public CommandBarButtonStatusTypes CurnCommandBarButtonStatus
        {
            get => _curnCommandBarButtonStatus;
            set
            {
                if (_curnCommandBarButtonStatus != value)
                {
                    _curnCommandBarButtonStatus = value;
                    CommandBarButtonStatusChanged?.Invoke(this, new CommandBarButtonStatusChangedEventArgs(value));
                }
            }
        }

        /// <summary>
        /// Buttons whose widths are summed. They are appended and removed together with their
        /// IsVisibleChanged subscription.
        /// </summary>
        private List<ICommandBarButtonBase> _commandBarButtons = new List<ICommandBarButtonBase>();
        private double _maxWidth;
        private CommandBarButtonStatusTypes _curnCommandBarButtonStatus;
        private Dispatcher _dispatcher;
        private ICommandBarMoreOptions _moreOptions;

        public CommandBarButtonStatusHandler(Dispatcher dispatcher, ICommandBarMoreOptions moreOptions)
        {
            _dispatcher = dispatcher;
            _moreOptions = moreOptions;
            // Registers this instance for text-scale change events, which arrive in ReceiveEvent.
            UISettingsWrapper.Instance.AddListener(this);
        }

        public void Initialize(List<ICommandBarButtonBase> commandBarButtons, double maxWidth)
        {
            try
            {
                UpdateCommandBarButtons(commandBarButtons, new List<ICommandBarButtonBase>());
                UpdateMaxWidth(maxWidth);
                // Runs even when the button list and width were unchanged, so a status is computed
                // and pushed to the buttons once at start.
                UpdateCommandBarButtonStatus();
            }
            catch
            {
            }
        }

        public void OnCommandBarButtonsChanged(List<ICommandBarButtonBase> addedCommandBarButtons,
            List<ICommandBarButtonBase> removedCommandBarButtons)
        {
            try
            {
                // An empty change leaves the status as it is and skips measuring.
                if (!UpdateCommandBarButtons(addedCommandBarButtons, removedCommandBarButtons))
                {
                    return;
                }
                UpdateCommandBarButtonStatus();
            }
            catch
            {
            }
        }

        public void OnMaxWidthChanged(double maxWidth)
        {
            try
            {
                if (!UpdateMaxWidth(maxWidth))
                {
                    return;
                }
                UpdateCommandBarButtonStatus();
            }

            catch
            {
            }
        }

        private bool UpdateCommandBarButtons(List<ICommandBarButtonBase> addedCommandBarButtons,
            List<ICommandBarButtonBase> removedCommandBarButtons)
        {
            // Returns false only when both lists are empty, which lets callers skip recomputing
            // the status.
            if (addedCommandBarButtons.Count <= 0 && removedCommandBarButtons.Count <= 0)
            {
                return false;
            }

            AddCommandBarButtonEventHandlers(addedCommandBarButtons);

            foreach (var commandBarButton in addedCommandBarButtons)
            {
                _commandBarButtons.Add(commandBarButton);
            }

            RemoveCommandBarButtonEventHandlers(removedCommandBarButtons);

            foreach (var commandBarButton in removedCommandBarButtons)
            {
                // List.Remove drops only the first matching entry, so a button added twice has to
                // be removed twice.
                _commandBarButtons.Remove(commandBarButton);
            }

            return true;
        }

        private bool UpdateMaxWidth(double maxWidth)
        {
            // Exact double comparison: any different value, however small the difference, counts
            // as a change.
            if (_maxWidth == maxWidth)
            {
                return false;
            }

            _maxWidth = maxWidth;
            return true;
        }

        private void AddCommandBarButtonEventHandlers(List<ICommandBarButtonBase> commandBarButtons)
        {
            foreach (var commandBarButton in commandBarButtons)
            {
                commandBarButton.IsVisibleChanged += CommandBarButton_IsVisibleChanged;
            }
        }

        private void RemoveCommandBarButtonEventHandlers(List<ICommandBarButtonBase> commandBarButtons)
        {
            foreach (var commandBarButton in commandBarButtons)
            {
                commandBarButton.IsVisibleChanged -= CommandBarButton_IsVisibleChanged;
            }
        }

        private void UpdateCommandBarButtonStatus(bool refreshActualWidth = false)
        {
            var totalWidth = 0d;
            foreach (var commandBarButton in _commandBarButtons)
            {
                // Hidden buttons and buttons held by more options add no width.
                if (commandBarButton.Visibility == Visibility.Visible && !_moreOptions.IsCommandBarButtonExist(commandBarButton))
                {
                    // Widths are always taken for IconLabel, whatever the current status, so the
                    // choice depends only on how wide the buttons are with labels.
                    // refreshActualWidth is passed on to the button's measurement.
                    totalWidth += commandBarButton.GetActualWidthByStatus(CommandBarButtonStatusTypes.IconLabel, refreshActualWidth);
                }
            }
            // The fit test is inclusive. With maxWidth 300 and widths 120 + 100 + 80 = 300, the
            // status stays IconLabel. Needing any more width switches every button to Icon.
            CurnCommandBarButtonStatus = _maxWidth >= totalWidth
                ? CommandBarButtonStatusTypes.IconLabel
                : CommandBarButtonStatusTypes.Icon;

            // Every tracked button gets the status, including hidden ones and those in more
            // options, even when the status did not change.
            foreach (var commandBarButton in _commandBarButtons)
            {
                commandBarButton.SetStatus(CurnCommandBarButtonStatus);
            }
        }

        private void CommandBarButton_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // A visibility change alters which buttons count toward the total.
            UpdateCommandBarButtonStatus();
        }
        public async void ReceiveEvent(TextScaleFactorChangedEventArgs args)
        {
            // Moves the recomputation onto the handler's dispatcher and asks for refreshed widths,
            // since a new text scale changes how wide the labels are.
            await _dispatcher?.InvokeAsync(() =>
            {
                UpdateCommandBarButtonStatus(true);
            });
        }
    }
}
