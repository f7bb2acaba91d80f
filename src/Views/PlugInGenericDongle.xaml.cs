/*
 * A prompt window whose only behaviour is dismissal: clicking its image, or pressing Return while
 * the image has focus, closes it.
 */
using System.Windows;

namespace VelleNia.Views
{
    public partial class PlugInGenericDongle : Window
    {
        public PlugInGenericDongle()
        {
            InitializeComponent();
        }

        private void Image_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Return)
            {
                this.Close();
            }
        }

        private void Image_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            this.Close();
        }
    }
}
