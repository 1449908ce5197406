/*
 * Decides which visible command bar buttons overflow the maximum width and should move into more
 * options, and which buttons already there fit back into the bar. It moves nothing itself. Instead
 * it raises CommandBarMoreOptionsChanged with an add list and a remove list. These lists are
 * computed from the order provider's list, the current contents of more options, the stored
 * maximum width, and the stored status used for measuring. Each public entry point stores its
 * inputs, returns early when nothing changed, and otherwise calls UpdateMoreOptions, which also
 * runs when a subscribed button changes visibility. A button is considered only once the order
 * provider has indexed it.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using Quavilor.GaldaRio.WPF.Controls.Enums;
using Quavilor.GaldaRio.WPF.EventHandlers;
using Quavilor.GaldaRio.WPF.Interfaces;

namespace Quavilor.GaldaRio.WPF.Util
{
    /**
     * This class manages the CommandBarButtons' availability within the CommandBarMoreOptions.
     * It serves two primary functions:
     *      1. Updating CommandBarButtons displayed in the CommandBar based on the maximum width and the 
     *         total width of the visible CommandBarButtons.
     *      2. Managing whether a specific CommandBarButton appears in the CommandBarMoreOptions.
     *         CommandBarButtons can be managed by a more specialized class -> CommandBarMoreOptions.
    */
    internal class CommandBarMoreOptionsHandler
    {
        /// <summary>
        /// Raised from a thread-pool task rather than on the caller's thread, so subscribers that
        /// touch UI elements have to switch to their dispatcher.
        /// </summary>
        public event CommandBarMoreOptionsChangedEventHandler CommandBarMoreOptionsChanged;
        private IOrderedCommandBarButtonProvider _orderedCommandBarButtonProvider;
        private ICommandBarMoreOptions _moreOptions;
        private double _maxWidth;
        /// <summary>
        /// The status whose button widths are measured. It holds the enum's default value until
        /// Initialize or OnCommandBarButtonStatusChanged sets it.
        /// </summary>
        private CommandBarButtonStatusTypes _curnCommandBarButtonStatus;

        public CommandBarMoreOptionsHandler(IOrderedCommandBarButtonProvider orderedCommandBarButtonProvider,
            ICommandBarMoreOptions moreOptions )
        {
            _orderedCommandBarButtonProvider = orderedCommandBarButtonProvider;
            _moreOptions = moreOptions;
        }

        public void Initialize(List<ICommandBarButtonBase> commandBarButtons, double maxWidth,
            CommandBarButtonStatusTypes commandBarButtonStatus)
        {
            try
            {
                UpdateCommandBarButtons(commandBarButtons, new List<ICommandBarButtonBase>());
                UpdateMaxWidth(maxWidth);
                UpdateCommandBarButtonStatus(commandBarButtonStatus);
                // Runs whether or not anything changed, but still does nothing while the width is
                // zero or less.
                UpdateMoreOptions();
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
                if (!UpdateCommandBarButtons(addedCommandBarButtons, removedCommandBarButtons))
                {
                    return;
                }
                UpdateMoreOptions();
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
                UpdateMoreOptions();
            }
            catch
            {
            }
        }

        public void OnCommandBarButtonStatusChanged(double maxWidth,
        CommandBarButtonStatusTypes commandBarButtonStatus)
        {
            try
            {
                // Both updates run before the check, so both new values are stored even when only
                // one of them differs.
                var maxWidthChanged = UpdateMaxWidth(maxWidth);
                var commandBarButtonStatusChanged = UpdateCommandBarButtonStatus(commandBarButtonStatus);

                if (!maxWidthChanged && !commandBarButtonStatusChanged)
                {
                    return;
                }
                UpdateMoreOptions();
            }
            catch
            {
            }
        }
        
        /// <summary>
        /// No list of buttons is kept here. The buttons considered come from the order provider;
        /// these lists only drive the IsVisibleChanged subscriptions.
        /// </summary>
        private bool UpdateCommandBarButtons(List<ICommandBarButtonBase> addedCommandBarButtons,
            List<ICommandBarButtonBase> removedCommandBarButtons)
        {
            if (addedCommandBarButtons.Count <= 0 && removedCommandBarButtons.Count <= 0)
            {
                return false;
            }

            AddCommandBarButtonEventHandlers(addedCommandBarButtons);
            RemoveCommandBarButtonEventHandlers(removedCommandBarButtons);

            return true;
        }

        private bool UpdateMaxWidth(double maxWidth)
        {
            if (_maxWidth == maxWidth)
            {
                return false;
            }

            _maxWidth = maxWidth;
            return true;
        }

        private bool UpdateCommandBarButtonStatus(CommandBarButtonStatusTypes commandBarButtonStatus)
        {
            if(_curnCommandBarButtonStatus == commandBarButtonStatus)
            {
                return false;
            }

            _curnCommandBarButtonStatus = commandBarButtonStatus;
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

        private void CommandBarButton_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            UpdateMoreOptions();
        }

        private async void UpdateMoreOptions()
        {
            // With a width of zero or less no overflow can be judged, so nothing is computed or
            // raised.
            if (_maxWidth <= 0)
            {
                return;
            }

            // Both lists are computed from the same contents of more options, since nothing moves
            // until subscribers handle the event.
            var toAddCommandBarButtons = AddCommandBarButtonsToMoreOptions();
            var toRemoveCommandBarButtons = RemoveCommandBarButtonFromMoreOptions();

            if (toAddCommandBarButtons.Count > 0 || toRemoveCommandBarButtons.Count > 0)
            {
                // No event is raised when both lists are empty.
                await Task.Run(() =>
                {
                    CommandBarMoreOptionsChanged?.Invoke(this,
                    new CommandBarMoreOptionsChangedEventArgs(toAddCommandBarButtons, toRemoveCommandBarButtons));
                }
                );
            }             
        }

        private List<ICommandBarButtonBase> AddCommandBarButtonsToMoreOptions()
        {
            var toAddCommandBarButtons = new List<ICommandBarButtonBase>();
            var buttonsByReversedPosition = new SortedDictionary<int, ICommandBarButtonBase>(); // key: reversed position, value: CommandBarButtonBase

            var orderedCommandBarButtons = GetCommandBarButtonsToAddMoreOptions();

            foreach (var commandBarButton in orderedCommandBarButtons)
            {
                // Buttons already in more options are skipped and get no key.
                if (!_moreOptions.IsCommandBarButtonExist(commandBarButton))
                {
                    // The buttons are keyed by their position counted from the end of the list,
                    // so the last declared button comes first.
                    var index = orderedCommandBarButtons.Count - orderedCommandBarButtons.IndexOf(commandBarButton) - 1;
                    buttonsByReversedPosition[index] = commandBarButton;
                }
            }

            // Ascending keys give reverse declaration order. For an overflow list [C, D], C gets
            // key 2 - 0 - 1 = 1 and D gets key 0, so the result is [D, C].
            foreach (var keyValuePair in buttonsByReversedPosition)
            {
                toAddCommandBarButtons.Add(keyValuePair.Value);
            }

            return toAddCommandBarButtons;
        }

        private List<ICommandBarButtonBase> RemoveCommandBarButtonFromMoreOptions()
        {
            var toRemoveCommandBarButtons = new List<ICommandBarButtonBase>();
            var orderedCommandBarButtons = GetCommandBarButtonsToRemoveMoreOptions();

            foreach (var commandBarButton in orderedCommandBarButtons)
            {
                if (_moreOptions.IsCommandBarButtonExist(commandBarButton))
                {
                    toRemoveCommandBarButtons.Add(commandBarButton);
                }
            }

            return toRemoveCommandBarButtons;
        }


        /*
         * Returns the visible commandBarButtons that don't fit within the maximum width
         * and should be moved in the MoreOptions, in the order of declaration.
        */
        private List<ICommandBarButtonBase> GetCommandBarButtonsToAddMoreOptions()
        {
            var commandBarButtons = new List<ICommandBarButtonBase>();
            var totalWidth = 0d;

            foreach (var commandBarButton in _orderedCommandBarButtonProvider.GetOrderedCommandBarButtons())
            {
                if (commandBarButton.Visibility == Visibility.Visible
                    && !_moreOptions.IsCommandBarButtonExist(commandBarButton))
                {
                    // Widths come from the stored status, so a switch to Icon narrows every button
                    // and may let more of them stay in the bar.
                    var width = commandBarButton.GetActualWidthByStatus(_curnCommandBarButtonStatus);
                    // A button overflows when the running total already exceeds the width or when
                    // this button would push it past. The total keeps growing, so once one button
                    // overflows, every later visible one does too. Example: a maximum of 250 with
                    // widths 100, 100, 80, 40 gives totals 100, 200, 280, 320, so the last two are
                    // returned.
                    if (totalWidth > _maxWidth || (totalWidth + width) > _maxWidth)
                    {
                        commandBarButtons.Add(commandBarButton);
                    }
                    totalWidth += width;
                }
            }
            return commandBarButtons;
        }

        /*
         * Returns the commandBarButtons to be removed from the MoreOptions,
         * as long as they fit into the remaining width of the CommandBar.
        */
        private List<ICommandBarButtonBase> GetCommandBarButtonsToRemoveMoreOptions()
        {
            var commandBarButtons = new List<ICommandBarButtonBase>();
            // Room left in the bar after the buttons it currently shows. If this is negative, no
            // visible button with a positive width fits.
            var deltaWidth = _maxWidth - GetCommandBarButtonsTotalWidth();
            var reversedAllCommandBarButtons = _moreOptions.GetAllCommandBarButtons();
            // Reversed so that the last button in more options is offered back to the bar first.
            reversedAllCommandBarButtons.Reverse();

            foreach (var commandBarButton in reversedAllCommandBarButtons)
            {
                // Hidden buttons are skipped without using any of the room.
                if (commandBarButton.Visibility == Visibility.Visible)
                {
                    var width = commandBarButton.GetActualWidthByStatus(_curnCommandBarButtonStatus);
                    // An exact fit is allowed, but the scan stops at the first visible button that
                    // does not fit, so smaller ones behind it are not tried. Example: with 80 left
                    // and widths 50 then 40, only the first is returned, leaving 30.
                    if ((deltaWidth - width) < 0)
                    {
                        break;
                    }
                    commandBarButtons.Add(commandBarButton);
                    deltaWidth -= width;
                }
            }
            return commandBarButtons;
        }

        private double GetCommandBarButtonsTotalWidth()
        {
            var totalWidth = 0d;

            foreach (var commandBarButton in _orderedCommandBarButtonProvider.GetOrderedCommandBarButtons())
            {
                // Same filter as the overflow scan: only visible buttons outside more options
                // count, measured with the stored status.
                if (commandBarButton.Visibility == Visibility.Visible
                    && !_moreOptions.IsCommandBarButtonExist(commandBarButton))
                {
                    totalWidth += commandBarButton.GetActualWidthByStatus(_curnCommandBarButtonStatus);
                }
            }
            return totalWidth;
        }
    }
}
