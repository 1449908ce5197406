/*
 * Reports which command bar buttons entered and which left the "more options" area in one change.
 * Each list is copied on construction, so a handler's view does not shift if the sender later
 * edits its own lists.
 */
using System.Collections.Generic;
using Quavilor.GaldaRio.WPF.Interfaces;

namespace Quavilor.GaldaRio.WPF.EventHandlers
{
    internal class CommandBarMoreOptionsChangedEventArgs
    {
        public CommandBarMoreOptionsChangedEventArgs(List<ICommandBarButtonBase> addedCommandBarButtons, 
            List<ICommandBarButtonBase> removedCommandBarButtons)
        {
            // A null list throws ArgumentNullException from the List constructor; the copies are
            // shallow, so the button objects are still shared.
            AddedCommandBarButtonsInMoreOptions = new List<ICommandBarButtonBase>(addedCommandBarButtons);
            RemovedCommandBarButtonsFromMoreOptions = new List<ICommandBarButtonBase>(removedCommandBarButtons);
        }

        public List<ICommandBarButtonBase> AddedCommandBarButtonsInMoreOptions { get; private set; }

        public List<ICommandBarButtonBase> RemovedCommandBarButtonsFromMoreOptions { get; private set; }
    }
}
