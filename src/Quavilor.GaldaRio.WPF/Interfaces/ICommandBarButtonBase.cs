/*
 * Contract for a command bar button. A command bar uses it to read the button's label, check
 * state, command and visibility, to get its width for a given display status, and to switch that
 * status.
 */
using Quavilor.GaldaRio.WPF.Controls.Enums;
using System.Windows;
using System.Windows.Input;

namespace Quavilor.GaldaRio.WPF.Interfaces
{
    public interface ICommandBarButtonBase
    {
        string Label { get; }
        bool IsCheckable { get; }
        bool? IsChecked { get; }
        ICommand Command { get; }
        object CommandParameter { get; }
        bool IsVisible { get; }
        Visibility Visibility { get; }
        event DependencyPropertyChangedEventHandler IsVisibleChanged;
        double GetActualWidthByStatus(CommandBarButtonStatusTypes commandBarButtonStatus, bool refreshActualWidth = false);
        void SetStatus(CommandBarButtonStatusTypes commandBarButtonStatus);
    }
}
