/*
 * Code-behind for a WPF user control that shows one image and can mark itself as a finished step
 * by showing a check-circle overlay and fading the whole control.
 */
using System.Windows.Controls;

namespace VelleNia.Views
{
    /// <summary>
    /// Interaction logic for DevConn.xaml
    /// </summary>
    public partial class DevConn : UserControl
    {
        public DevConn()
        {
            this.InitializeComponent();
        }
        #region variables

        private System.Windows.Media.ImageSource _imageSource = null;
        #endregion variables

        /// <summary>
        /// Sets the Image source of this component
        /// </summary>
        public System.Windows.Media.ImageSource ImageSource
        {
            set
            {
                _imageSource = value;
                // Pushes the value straight to the named image element; the getter returns only
                // the last value assigned here, not whatever the element currently shows.
                this.image_conn.Source = _imageSource;
            }
            get
            {
                return _imageSource;
            }
        }




        private bool _stepComplete = false;

        /// <summary>
        /// Toggles the step complete (gray)
        /// </summary>
        public bool StepComplete
        {
            get
            {
                return _stepComplete;
            }
            set
            {
                _stepComplete = value;
                if (_stepComplete)
                {
                    // Add check mark overlay

                    // Then fade
                    this.svg_checkCircle.Visibility = System.Windows.Visibility.Visible;
                    // Opacity on the control itself fades every child, the overlay included, to
                    // 35%.
                    this.Opacity = 0.35;
                }
                else
                {
                    // Hidden, unlike Collapsed, still reserves the overlay's layout space.
                    this.svg_checkCircle.Visibility = System.Windows.Visibility.Hidden;
                    this.Opacity = 1;
                }
            }
        }
    }
}
