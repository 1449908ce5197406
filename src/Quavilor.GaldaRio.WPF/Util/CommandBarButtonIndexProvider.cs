/*
 * Caches, for each button, the index that the injected indexer reports, and turns that cache into
 * an ordered button list. Initialize fills the cache and OnCommandBarButtonsChanged keeps it in
 * step with added and removed buttons. GetIndex and GetOrderedCommandBarButtons only read the
 * cache and return -1 or an empty list rather than throwing. A removed button keeps its entry
 * while the more-options object still reports holding it, so it stays in the ordered list.
 */
using System.Collections.Generic;
using Quavilor.GaldaRio.WPF.Interfaces;

namespace Quavilor.GaldaRio.WPF.Util
{
    /**
     * This class provides the index of the CommandBarButtons based on 
     * the declaration order of the CommandBarButtons.
     * For example:
     *    <controls:CommandBar.CommandBarButtons>
     *      <controls:CommandBarButton Icon="{StaticResource menu01}" Label="Menu 01"/>
     *      <controls:CommandBarButton Icon="{StaticResource menu02}" Label="Menu 02"/>
     *    </controls:CommandBar.CommandBarButtons>
     * In this case, Menu 01 will have a index of 0.
     * Menu 02 will have a index of 1.
    */
    internal class CommandBarButtonIndexProvider : IOrderedCommandBarButtonProvider
    {
        /// <summary>
        /// Maps each known button to its cached index. Entries are written only by Initialize and
        /// the added-buttons path, and deleted only by the removed-buttons path.
        /// </summary>
        private Dictionary<ICommandBarButtonBase, int> _commandBarButtonIndexes = new Dictionary<ICommandBarButtonBase, int>();
        private ICommandBarButtonIndexer _commandBarButtonIndexer;
        private ICommandBarMoreOptions _moreOptions;

        public CommandBarButtonIndexProvider(ICommandBarButtonIndexer commandBarButtonIndexer,
            ICommandBarMoreOptions moreOptions)
        {
            _commandBarButtonIndexer = commandBarButtonIndexer;
            _moreOptions = moreOptions;
        }

        public void Initialize(List<ICommandBarButtonBase> commandBarButtons)
        {
            try
            {
                foreach (var commandBarButton in commandBarButtons)
                {
                    // The indexer assignment overwrites existing entries, so a second Initialize
                    // refreshes every listed index. An exception from the indexer ends the loop
                    // and leaves the buttons after it without an index.
                    _commandBarButtonIndexes[commandBarButton] = _commandBarButtonIndexer.GetIndex(commandBarButton);
                }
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
                // Additions are applied before removals, so a button in both lists is indexed
                // first and then dropped, unless more options still holds it.
                HandleAddedCommandBarButtons(addedCommandBarButtons);
                HandleRemovedCommandBarButtons(removedCommandBarButtons);
            }
            catch
            {
            }
        }

        public int GetIndex(ICommandBarButtonBase commandBarButton)
        {
            // Unknown buttons and any exception both yield -1.
            var index = -1;

            try
            {
                if (_commandBarButtonIndexes.ContainsKey(commandBarButton))
                {
                    index = _commandBarButtonIndexes[commandBarButton];
                }
            }
            catch
            {
            }
            
            return index;
        }
        private void HandleAddedCommandBarButtons(List<ICommandBarButtonBase> addedCommandBarButtons)
        {
            foreach (var commandBarButton in addedCommandBarButtons)
            {
                // Buttons already cached keep their first index; the indexer is asked only about
                // new ones.
                if (!_commandBarButtonIndexes.ContainsKey(commandBarButton))
                {
                    _commandBarButtonIndexes[commandBarButton] = _commandBarButtonIndexer.GetIndex(commandBarButton);
                }
            }
        }

        private void HandleRemovedCommandBarButtons(List<ICommandBarButtonBase> removedCommandBarButtons)
        {
            foreach (var commandBarButton in removedCommandBarButtons)
            {
                // A button still held by more options keeps its entry and so stays in the ordered
                // list.
                if (!_commandBarButtonIndexes.ContainsKey(commandBarButton) ||
                    _moreOptions.IsCommandBarButtonExist(commandBarButton))
                {
                    continue;
                }

                _commandBarButtonIndexes.Remove(commandBarButton);
            }
        }

        public List<ICommandBarButtonBase> GetOrderedCommandBarButtons()
        {
            var commandBarButtons = new List<ICommandBarButtonBase>();

            try
            {
                // Keyed by index, so enumeration yields buttons in ascending index. If two buttons
                // share an index, the one enumerated later replaces the other. Example: indexes
                // {A:2, B:0, C:1} give [B, C, A].
                var ordered = new SortedDictionary<int, ICommandBarButtonBase>();

                foreach (var commandBarButtonIndex in _commandBarButtonIndexes)
                {
                    ordered[commandBarButtonIndex.Value] = commandBarButtonIndex.Key;
                }

                commandBarButtons.AddRange(ordered.Values);
            }
            catch
            {
            }

            return commandBarButtons;
        }
    }
}
