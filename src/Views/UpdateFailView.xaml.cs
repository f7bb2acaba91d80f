/*
 * Window shown after a device update fails. It keeps the device name and the dongle's VidPid so
 * that Retry can open a new GenericDongleUpgrade for the same target, while Back returns to a
 * PairingWindow. Each button shows the next window before closing this one.
 */
using VelleNia.Utility;
using System;
using System.Windows;
using System.Windows.Input;

namespace VelleNia.Views
{
    public partial class UpdateFailView : Window
    {
        private string _productName;
        private VidPid _dongleVidPid;

        public UpdateFailView(string devName, VidPid dongle_vidpid)
        {
            // The component setup and field assignments run on the application's UI thread through
            // its Dispatcher, and Invoke waits for them before the constructor returns.
            Application.Current.Dispatcher.Invoke(() =>
            {
                InitializeComponent();

                this.lb_CurrentTitle.Content = devName;
                this._productName = devName;
                this._dongleVidPid = dongle_vidpid;
            });
        }

        private void Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.Close();
        }

        private void Image_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                this.Close();
            }
        }

        /// <summary>
        /// A press anywhere on the window drags it; DragMove throws if the left button is not down,
        /// and that exception is discarded.
        /// </summary>
        protected override void OnMouseLeftButtonDown(System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                DragMove();
            }
            catch (Exception)
            {
            }
        }

        protected override void OnMouseLeftButtonUp(System.Windows.Input.MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
        }

        private void Btn_Retry_Click(object sender, RoutedEventArgs e)
        {
            GenericDongleUpgrade upgradeWindow = new GenericDongleUpgrade(_productName, _dongleVidPid);
            upgradeWindow.Show();
            this.Close();
        }

        private void Btn_Back_Click(object sender, RoutedEventArgs e)
        {
            // The shared flag is cleared before the PairingWindow is created, so the new window
            // already sees it as false.
            Common._is_replug_dongle_page = false;
            PairingWindow pairingWindow = new PairingWindow(this._productName);
            pairingWindow.Show();
            this.Close();
        }
    }
}
