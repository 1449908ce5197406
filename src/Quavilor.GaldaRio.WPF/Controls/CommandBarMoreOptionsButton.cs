using Quavilor.GaldaRio.WPF.Interfaces;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;

namespace Quavilor.GaldaRio.WPF.Controls
{
    /// <summary>
    /// More options button for GaldaRio command bar
    /// </summary>
    internal class CommandBarMoreOptionsButton : CommandBarButton, ICommandBarMoreOptions
    {
        #region Private Variables

        /// <summary>
        /// Maps each overflowed command bar button to the menu item built for it, so a button is
        /// added at most once and removal can find the exact item to take out of MoreOptionsItems.
        /// </summary>
        private Dictionary<ICommandBarButtonBase, MenuFlyoutItem> _commandBarButtonsInMoreOptions =
            new Dictionary<ICommandBarButtonBase, MenuFlyoutItem>();

        #endregion

        #region Public APIs

        /// <summary>
        /// Initialize CommandBarMoreOptionsButton class
        /// </summary>
        public CommandBarMoreOptionsButton()
        {
            // The handler opens ContextMenu; if no ContextMenu is set, a click does nothing.
            Click += CommandBarMoreOptionsButton_Click;

            // Each button gets its own collection. As a current value, it gives way to a collection
            // that is set or bound.
            SetCurrentValue(MoreOptionsItemsProperty, new ObservableCollection<MenuFlyoutItem>());
        }

        #region Dependency properties
        /// <summary>
        /// Dependency property for MoreOptionsItemsProperty object
        /// </summary>
        public static readonly DependencyProperty MoreOptionsItemsProperty = DependencyProperty.Register(
            nameof(MoreOptionsItems),
            typeof(ObservableCollection<MenuFlyoutItem>),
            typeof(CommandBarMoreOptionsButton),
            new PropertyMetadata(new ObservableCollection<MenuFlyoutItem>())
        );

        /// <summary>
        /// Dependency property for MoreOptionsBadge object
        /// </summary>
        public static readonly DependencyProperty MoreOptionsBadgeProperty = DependencyProperty.Register(
           nameof(MoreOptionsBadge),
           typeof(BadgeBase),
           typeof(CommandBarMoreOptionsButton),
           new PropertyMetadata(null)
       );

        #endregion


        /// <summary>
        /// Get or set collection of more option items
        /// </summary>
        public ObservableCollection<MenuFlyoutItem> MoreOptionsItems
        {
            get { return (ObservableCollection<MenuFlyoutItem>)GetValue(MoreOptionsItemsProperty); }
            set { SetValue(MoreOptionsItemsProperty, value); }
        }

        /// <summary>
        /// Gets or sets the more options badge
        /// </summary>
        public BadgeBase MoreOptionsBadge
        {
            get { return (BadgeBase)GetValue(MoreOptionsBadgeProperty); }
            set { SetValue(MoreOptionsBadgeProperty, value); }
        }


        /// <summary>
        /// Add <see cref="ICommandBarButtonBase"/> to more options
        /// </summary>
        /// <param name="commandBarButton"><see cref="ICommandBarButtonBase"/> object to be added to more options items</param>
        public void AddCommandBarButton(ICommandBarButtonBase commandBarButton)
        {
            try
            {
                // A button already in the overflow is ignored, so repeated calls during layout
                // passes never create duplicate menu items.
                if (_commandBarButtonsInMoreOptions.ContainsKey(commandBarButton))
                {
                    return;
                }

                // The menu item copies the button's values once; later changes to the button's
                // label, check state or command are not reflected until it is removed and added
                // again.
                MenuFlyoutItem menuItem = new MenuFlyoutItem()
                {
                    Header = commandBarButton.Label,
                    IsCheckable = commandBarButton.IsCheckable,
                    IsChecked = commandBarButton.IsChecked ?? false,
                    Command = commandBarButton.Command,
                    CommandParameter = commandBarButton.CommandParameter
                };

                // The map is updated before the collection, so if adding to MoreOptionsItems
                // throws, the button still counts as present and a retry returns early.
                _commandBarButtonsInMoreOptions[commandBarButton] = menuItem;
                MoreOptionsItems.Add(menuItem);
            }
            catch { }
        }

        /// <summary>
        /// Remove <see cref="ICommandBarButtonBase"/> from more options
        /// </summary>
        /// <param name="commandBarButton"><see cref="ICommandBarButtonBase"/> object to be removed from more options items</param>
        public void RemoveCommandBarButton(ICommandBarButtonBase commandBarButton)
        {
            try
            {
                if (!_commandBarButtonsInMoreOptions.ContainsKey(commandBarButton))
                {
                    return;
                }

                MenuFlyoutItem menuItem = _commandBarButtonsInMoreOptions[commandBarButton];
                // The item is taken out of the visible collection before the map entry is dropped;
                // any exception is swallowed by the catch below.
                MoreOptionsItems.Remove(menuItem);
                _commandBarButtonsInMoreOptions.Remove(commandBarButton);
            }
            catch { }
        }

        /// <summary>
        /// Get all command bar buttons data
        /// </summary>
        /// <returns></returns>
        public List<ICommandBarButtonBase> GetAllCommandBarButtons()
        {
            List<ICommandBarButtonBase> commandBarButtons = new List<ICommandBarButtonBase>();
            try
            {
                // Order follows the dictionary's enumeration, which is not guaranteed to match the
                // order buttons were added.
                foreach (var pair in _commandBarButtonsInMoreOptions)
                {
                    commandBarButtons.Add(pair.Key);
                }
            }
            catch { }

            // Returns an empty list when nothing is in the overflow or enumeration failed.
            return commandBarButtons;
        }

        /// <summary>
        /// Check whether command bar button item exist or not
        /// </summary>
        /// <param name="commandBarButton"><see cref="ICommandBarButtonBase"/> object to be chekced</param>
        /// <returns>Whether exist or not</returns>
        public bool IsCommandBarButtonExist(ICommandBarButtonBase commandBarButton)
        {
            bool isExist = false;


            try
            {
                // A null button makes ContainsKey throw; the catch then leaves the result false.
                isExist = _commandBarButtonsInMoreOptions.ContainsKey(commandBarButton);

            }
            catch { }

            return isExist;

        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Show more option content menu
        /// </summary>
        /// <param name="sender"><see cref="CommandBarMoreOptionsButton"/> object</param>
        /// <param name="e">Event args</param>
        private void CommandBarMoreOptionsButton_Click(object sender, RoutedEventArgs e)
        {
            CommandBarMoreOptionsButton optionsButton = sender as CommandBarMoreOptionsButton;

            if (optionsButton == null || optionsButton.ContextMenu == null)
            {
                return;
            }
            // Custom placement relies on the ContextMenu's CustomPopupPlacementCallback to
            // position it relative to this button.
            optionsButton.ContextMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Custom;
            optionsButton.ContextMenu.PlacementTarget = optionsButton;
            optionsButton.ContextMenu.IsOpen = true;
        }

        #endregion
    }
}
