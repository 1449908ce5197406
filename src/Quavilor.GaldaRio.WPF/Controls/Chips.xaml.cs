using System.Windows.Controls;

namespace Quavilor.GaldaRio.WPF.Controls
{
    /// <summary>
    /// Interaction logic for Chips.xaml
    /// </summary>
    internal partial class Chips : UserControl
    {
        public Chips()
        {
            // Loads the XAML markup; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
