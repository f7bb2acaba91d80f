/*
 * Shows the outcome of a pairing attempt for one device and sends the user on from there. The
 * constructor sets the title from the device name, picks a product image by comparing that name
 * with StrResource strings, stores the success flag and then calls UpdateUI. UpdateUI sets the
 * button texts, widths, message and status colour for success or failure, and attaches SizeChanged
 * handlers that keep elements centred in a 1193-unit-wide layout. After success, Back opens a new
 * MainWindow and the second button just closes. After failure, Back closes and the second button,
 * now labelled retry, opens PairingWindow again for the same name.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;

using VelleNia.Resx;

using VelleNia.Views;
using VelleNia.Utility;

namespace VelleNia.Views {
    /// <summary>
    /// Interaction logic for Congratulation.xaml
    /// </summary>
    public partial class Congratulation : Window {
        /// <summary>
        /// The plain device name as passed in. It later selects the failure message and is handed
        /// to PairingWindow on retry, so it must not carry the display suffix.
        /// </summary>
        string _productName = "";
        /// <summary>
        /// Chooses the UpdateUI branch and what Btn_Close_Click does.
        /// </summary>
        bool _hadSuccess = false;

        public Congratulation(string devName, bool hadSuccess) {
            InitializeComponent();

            lb_CurrentTitle.Content = devName;
            // When Common.is_dummy is set, Common.Dummy is appended only to the displayed title.
            // _productName below keeps the unsuffixed name, so the string comparisons still match.
            if (Common.is_dummy) {
                lb_CurrentTitle.Content = devName + Common.Dummy;
            }
            _productName = devName;

            // Exact, case-sensitive string comparisons where the first match wins. A name matching
            // none of them falls through to the final else and gets the default image. Several
            // names share one file: the three names on the next branch all map to the same
            // picture.
            if (_productName == StrResource.barracudaX) {
                this.image_dev.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"/Images/IXTELIN_BARRACUDA_X_V01@2x.png", UriKind.Relative));
            } else if ( _productName == StrResource.blacksharkv2pro || _productName == StrResource.blacksharkv2props || _productName == StrResource.blacksharkv2proxbox) {
                this.image_dev.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"/Images/Ixtelin BlackShark V2 Pro [2020] v02.png", UriKind.Relative));
            } else if (_productName == StrResource.kairaforps) {
                this.image_dev.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"/Images/Warranty-Kaira-PS-210618.png", UriKind.Relative));
            } else if (_productName == StrResource.kairaproforps) {
                this.image_dev.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"/Images/Warranty-KairaPro-PS-210618.png", UriKind.Relative));
            } else if (_productName == StrResource.krakenv3pro) {
                this.image_dev.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"/Images/Warranty-KrystalT1-210823.png", UriKind.Relative));
            } else if (_productName == StrResource.barracudapro) {
                this.image_dev.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"/Images/barracudapro.png", UriKind.Relative));
            } else if (_productName == StrResource.barracuda) {
                this.image_dev.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"/Images/barracuda.png", UriKind.Relative));
            } else if (_productName == StrResource.hammerheadhs_ps5) {
                this.image_dev.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"/Images/Amelia T2 V2 (Hammerhead HyperSpeed For PS)@2x.png", UriKind.Relative));
            } else if (_productName == StrResource.hammerheadhs_xbox) {
                this.image_dev.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"/Images/Amelia T2 V2 (Hammerhead HyperSpeed For Xbox)@2x.png", UriKind.Relative));
            } else if (_productName == StrResource.hammerheadhsmeta) {
                this.image_dev.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"/Images/Hammerhead True Wireless Meta [2023] Render 01@2x.png", UriKind.Relative));
            } else if (_productName == StrResource.kairaprohyperspeed) {
                this.image_dev.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"/Images/Warranty-KairaPro-PS-210618.png", UriKind.Relative));
            } else if(_productName == StrResource.hammerhead_pro_hs) {
                this.image_dev.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"/Images/Hammerhead Pro HyperSpeed [2022] Render 01@2x.png", UriKind.Relative));
            } else if (_productName == StrResource.blacksharkv2hyperspeed) {
                this.image_dev.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"/Images/sound-odessa-t2-wireless-3x@2x.png", UriKind.Relative));
            } else if (_productName == StrResource.kaira_hs_xbox) {
                this.image_dev.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"/Images/Warranty-KairaPro-PS-210618.png", UriKind.Relative));
            } else if (_productName == StrResource.krakenv4pro) {
                this.image_dev.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"/Images/dashboard-billie-t1-3x@2x.png", UriKind.Relative));
            } else if (_productName == StrResource.krakenv4) {
                this.image_dev.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"/Images/dashboard-billie-t2-3x@2x.png", UriKind.Relative));
            } else if (_productName == StrResource.barracudachromaX) {
                this.image_dev.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"/Images/Barracuda X Chroma [2024] Render04.png", UriKind.Relative));
            } else if (_productName == StrResource.blacksharkv3pro) {
                this.image_dev.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"/Images/BlackShark V3 Pro.png", UriKind.Relative));
            } else if (_productName == StrResource.blacksharkv3) {
                this.image_dev.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"/Images/BlackShark V3.png", UriKind.Relative));
            } else if (_productName == StrResource.blacksharkv3x) {
                this.image_dev.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"/Images/BlackShark V3 X.png", UriKind.Relative));
            } else if (_productName == StrResource.blacksharkv3pro_ps) {
                this.image_dev.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"/Images/BlackShark V3 Pro For PS.png", UriKind.Relative));
            } else if (_productName == StrResource.blacksharkv3_ps) {
                this.image_dev.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"/Images/BlackShark V3 For PS.png", UriKind.Relative));
            } else if (_productName == StrResource.blacksharkv3x_ps) {
                this.image_dev.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"/Images/BlackShark V3 X For PS.png", UriKind.Relative));
            } else if (_productName == StrResource.blacksharkv3pro_xbox) {
                this.image_dev.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"/Images/BlackShark V3 Pro For Xbox.png", UriKind.Relative));
            } else if (_productName == StrResource.blacksharkv3_xbox) {
                this.image_dev.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"/Images/BlackShark V3 For Xbox.png", UriKind.Relative));
            } else if (_productName == StrResource.blacksharkv3x_xbox) {
                this.image_dev.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"/Images/BlackShark V3 X For Xbox.png", UriKind.Relative));
            } else if (_productName == StrResource.krakenkittyv3pro) {
                this.image_dev.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"/Images/KrakenKittyV3Pro@2x.png", UriKind.Relative));
            } else if (_productName == StrResource.hammerheadv3hyperspeed) {
                this.image_dev.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"/Images/Hammerhead V3 Hyperspeed [2025] Render 01@2x.png", UriKind.Relative));
            } else {
                this.image_dev.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"/Images/sound-odessa-t2-wireless-3x@2x.png", UriKind.Relative));
            }

            // Stored before UpdateUI because UpdateUI reads it. UpdateUI itself runs after
            // InitializeComponent because it touches the named controls.
            _hadSuccess = hadSuccess;
            
            UpdateUI();
        }

        void UpdateUI() {
            // On success, btn_Close keeps whatever content the XAML gives it. Only the failure
            // branch relabels it.
            if (_hadSuccess) {
                this.btn_Back.Content = StrResource.startagain;
                this.btn_Back.Width = 120;
                this.lb_success.Content = StrResource.success;
                this.lb_message.Content = StrResource.congratulationmessage;
                // Green (68, 214, 44) marks success; the failure branch uses orange-red (239, 106,
                // 56).
                this.lb_success.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(68, 214, 44));
            }
            else
            {
                this.btn_Back.Content = StrResource.close;
                this.btn_Back.Width = 90;
                this.lb_success.Content = StrResource.pairfail;
                this.lb_success.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(239, 106, 56));
                // Only this one product name gets the replug-the-case message. Every other name
                // gets the generic retry text.
                if (_productName == StrResource.hammerheadv3hyperspeed) {
                    this.lb_message.Content = StrResource.replugcasebeforeretry;
                }
                else { 
                    this.lb_message.Content = StrResource.strretry; 
                }
                // This text is only a label: Btn_Close_Click decides from _hadSuccess, not from
                // the content.
                this.btn_Close.Content = StrResource.retry;
            }
            
            // Centres horizontally by setting the left margin to half the free space. For example,
            // an image 593 wide gives (1193 - 593) / 2 = 300. The handlers are added on each
            // UpdateUI call, which here happens once, from the constructor.
            this.image_dev.SizeChanged += (s, e) => {
                this.image_dev.Margin = new Thickness((1193 - this.image_dev.ActualWidth) / 2, 0, 0, 0);
            };

            this.lb_success.SizeChanged += (s, e) => {
                this.lb_success.Margin = new Thickness((1193 - this.lb_success.ActualWidth) / 2, 0, 0, 0);
            };

            this.lb_message.SizeChanged += (s, e) => {
                this.lb_message.Margin = new Thickness((1193 - this.lb_message.ActualWidth) / 2, 0, 0, 0);
            };

            // Centres the button row: both button widths plus a 30-unit gap. With Back at 120 and
            // Close at 90 the margin is (1193 - 120 - 30 - 90) / 2 = 476.5. Both buttons carry the
            // same handler because a width change in either one shifts the whole row.
            this.btn_Back.SizeChanged += (s, e) => {
                this.grid_row5.Margin = new Thickness((1193 - this.btn_Back.ActualWidth - 30 - this.btn_Close.ActualWidth) / 2, 0, 0, 0);
            };

            this.btn_Close.SizeChanged += (s, e) => {
                this.grid_row5.Margin = new Thickness((1193 - this.btn_Back.ActualWidth - 30 - this.btn_Close.ActualWidth) / 2, 0, 0, 0);
            };
        }

        /// <summary>
        /// Any left click on this label closes the window without opening another.
        /// </summary>
        private void Label_MouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
            this.Close();
        }

        /// <summary>
        /// DragMove throws when the left button is not actually pressed. The empty catch lets such
        /// a click pass without effect.
        /// </summary>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e) {
            try {
                this.DragMove();
            }
            catch (Exception) {
            }
        }

        /// <summary>
        /// Only forwards to the base class and adds no behaviour.
        /// </summary>
        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e) {
            base.OnMouseLeftButtonUp(e);
        }

        private void Btn_Back_Click(object sender, RoutedEventArgs e) {
            // The path is chosen by comparing the button text with StrResource.close, which
            // UpdateUI sets only on failure. Changing that label in UpdateUI would also change
            // which branch runs here.
            if (btn_Back.Content.ToString() == StrResource.close) {
                this.Close();
                return;
            }

            // After success, a fresh MainWindow is shown before this window closes, so another
            // window is already open when this one goes.
            MainWindow win_main = new MainWindow();
            win_main.Show();

            this.Close();
        }

        private void Btn_Close_Click(object sender, RoutedEventArgs e) {
            // After success this button carries no retry meaning and just closes.
            if(_hadSuccess) {
                this.Close();
                return;
            }

            // Retry reopens pairing with the plain stored name, not the title text that may carry
            // the dummy suffix.
            PairingWindow win_pair = new PairingWindow(_productName);
            win_pair.Show();

            this.Close();
        }

        private void Image_KeyDown(object sender, KeyEventArgs e) {
            // Only the Return key closes the window; other keys are ignored.
            if (e.Key == Key.Return) {
                this.Close();
            }
        }

        /// <summary>
        /// A left click on the image closes the window with no follow-up window.
        /// </summary>
        private void Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
            this.Close();
        }
    }
}
