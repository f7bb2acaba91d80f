/*
 * Shows update progress: each Percentage assignment stores the value and updates both the label
 * and the progress bar, so setting 42 shows "42%" and moves the bar to 42.
 */
using System.Windows.Controls;

namespace VelleNia.Views
{
    public partial class UC_DevUpdate : UserControl
    {
        private int _percentage;

        public UC_DevUpdate()
        {
            InitializeComponent();
        }
        public int Percentage
        {
            get
            {
                return _percentage;
            }

            set
            {
                _percentage = value;
                label_percentage.Content = string.Format("{0}%", _percentage);
                pb_percentage.Value = _percentage;
            }
        }
    }
}
