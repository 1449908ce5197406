/*
 * Lists every command bar button and tests whether a given one is present.
 */
using System.Collections.Generic;

namespace Quavilor.GaldaRio.WPF.Interfaces
{
    internal interface ICommandBarMoreOptions
    {
        List<ICommandBarButtonBase> GetAllCommandBarButtons();
        bool IsCommandBarButtonExist(ICommandBarButtonBase commandBarButton);
    }
}
