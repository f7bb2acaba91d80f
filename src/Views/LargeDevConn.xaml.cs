/*
 * Shows a connection image and marks a step done by revealing a check circle and fading the
 * control; both properties write straight into named XAML elements.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace VelleNia.Views
{
    /// <summary>
    /// Interaction logic for LargeDevConn.xaml
    /// </summary>
    public partial class LargeDevConn : UserControl
    {
        private ImageSource _imageSource;
        private bool _stepComplete;

        public LargeDevConn()
        {
            InitializeComponent();
        }

        /// <summary>
        /// This is a plain property, not a dependency property, so the setter is the only path that
        /// updates image_conn.
        /// </summary>
        public ImageSource ImageSource
        {
            get => _imageSource;
            set
            {
                _imageSource = value;
                this.image_conn.Source = _imageSource;
            }
        }

        public bool StepComplete
        {
            get => _stepComplete;
            set
            {
                _stepComplete = value;
                if (_stepComplete)
                {
                    this.svg_checkCircle.Visibility = Visibility.Visible;
                    this.Opacity = 0.35;
                }
                else
                {
                    // Hidden rather than Collapsed keeps the check's layout space, so toggling
                    // doesn't resize the control.
                    this.svg_checkCircle.Visibility = Visibility.Hidden;
                    this.Opacity = 1.0d;
                }
            }
        }
    }
}
