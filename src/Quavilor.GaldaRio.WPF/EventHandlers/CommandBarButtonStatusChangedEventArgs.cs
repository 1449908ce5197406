/*
 * Carries a command bar button's new status to handlers. The status is fixed by the constructor
 * and cannot be changed outside the class.
 */
using Quavilor.GaldaRio.WPF.Controls.Enums;

namespace Quavilor.GaldaRio.WPF.EventHandlers
{
    internal class CommandBarButtonStatusChangedEventArgs
    {
        public CommandBarButtonStatusChangedEventArgs(CommandBarButtonStatusTypes commandBarButtonStatus)
        {
            CommandBarButtonStatus = commandBarButtonStatus;
        }

        public CommandBarButtonStatusTypes CommandBarButtonStatus { get; private set; }
    }
}
