/*
 * Describes a command-bar element whose width can be asked for under a given status, whose status
 * can be set, and whose visibility and its changes can be observed.
 */
using System.Windows;
using Quavilor.GaldaRio.WPF.Controls.Enums;

namespace Quavilor.GaldaRio.WPF.Interfaces
{
    internal interface ICommandBarButtonStatus
    {
        event DependencyPropertyChangedEventHandler IsVisibleChanged;

        bool IsVisible { get; }

        double GetActualWidthByStatus(CommandBarButtonStatusTypes commandBarButtonStatus);

        void SetStatus(CommandBarButtonStatusTypes commandBarButtonStatus);

        Visibility Visibility { get; }
    }
}
