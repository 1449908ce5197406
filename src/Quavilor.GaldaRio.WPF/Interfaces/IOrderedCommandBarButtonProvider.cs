/*
 * Supplies the command bar buttons as an ordered list.
 */
using System.Collections.Generic;

namespace Quavilor.GaldaRio.WPF.Interfaces
{
    internal interface IOrderedCommandBarButtonProvider
    {
        List<ICommandBarButtonBase> GetOrderedCommandBarButtons();
    }
}
