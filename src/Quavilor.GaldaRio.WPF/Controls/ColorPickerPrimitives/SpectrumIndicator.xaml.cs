using System.Windows.Controls;

namespace Quavilor.GaldaRio.WPF.Controls.ColorPickerPrimitives;

/// <summary>
/// Interaction logic for SpectrumIndicator.xaml
/// </summary>
public partial class SpectrumIndicator : UserControl
{
    public SpectrumIndicator()
    {
        // InitializeComponent loads the XAML, creating InvisibleTextBlock and Indicator fields.
        InitializeComponent();
    }
}
