using System.Windows.Controls;

namespace VelleNia.Views
{
    public partial class UC_PlugDongle : UserControl
    {
        public UC_PlugDongle()
        {
            // Loads the control's XAML; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
