/*
 * A clickable device tile that shows a product name and image and turns a left mouse press or the
 * Return key into a bubbling routed Click event. Hover and focus swap the background SVG to a
 * highlighted one and back. Both properties write straight into child elements created by
 * InitializeComponent, so they only work after construction.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace VelleNia.Views
{
    public partial class DevClickCtrl : UserControl
    {
        /// <summary>
        /// Bubble routing lets any ancestor element subscribe to Click once for every tile inside
        /// it.
        /// </summary>
        public static readonly RoutedEvent ClickEvent =
           EventManager.RegisterRoutedEvent("Click", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(DevClickCtrl));

        private string _devProductName;
        private ImageSource _devImageSource;

        public DevClickCtrl()
        {
            InitializeComponent();
        }

        public event RoutedEventHandler Click
        {
            add { AddHandler(ClickEvent, value); }
            remove { RemoveHandler(ClickEvent, value); }
        }

        void Click_RaiseEvent()
        {
            //RaiseEventを呼び出してイベントを発生させる
            RoutedEventArgs newEventArgs = new RoutedEventArgs(DevClickCtrl.ClickEvent);
            RaiseEvent(newEventArgs);
        }

        protected override void OnMouseLeftButtonUp(System.Windows.Input.MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
        }

        /// <summary>
        /// Click fires on press, not on release; the release override only defers to the base
        /// class.
        /// </summary>
        protected override void OnMouseLeftButtonDown(System.Windows.Input.MouseButtonEventArgs e)
        {
            Click_RaiseEvent();
            base.OnMouseLeftButtonDown(e);
        }

        public string DevProductName
        {
            get
            {
                return _devProductName;
            }

            set
            {
                _devProductName = value;
                this.label_devname.Text = _devProductName;
            }
        }

        public ImageSource DevImageSource
        {
            get
            {
                return _devImageSource;
            }

            set
            {
                _devImageSource = value;
                this.image_dev.Source = _devImageSource;
                // Each assignment halves the current Height, so assigning twice quarters it; for
                // example, 100 becomes 50, then 25.
                this.image_dev.Height = this.image_dev.Height / 2;
            }
        }

        private void UserControl_MouseEnter(object sender, MouseEventArgs e)
        {
            Cursor = Cursors.Hand;
        }

        private void UserControl_MouseLeave(object sender, MouseEventArgs e)
        {
            Cursor = Cursors.Arrow;
        }

        /// <summary>
        /// Return raises the same Click as a mouse press, so the tile can be activated from the
        /// keyboard once it has focus.
        /// </summary>
        private void UserControl_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                Click_RaiseEvent();
            }
        }

        /// <summary>
        /// Focus and hover share the same two images, so a mouse leave restores the plain
        /// background even while keyboard focus remains.
        /// </summary>
        protected override void OnGotFocus(RoutedEventArgs e)
        {
            svg_backSvg.Source = new Uri("/Images/DevBackgroundFocused.svg", UriKind.Relative);
            base.OnGotFocus(e);
        }

        protected override void OnLostFocus(RoutedEventArgs e)
        {
            svg_backSvg.Source = new Uri("/Images/DevBackground.svg", UriKind.Relative);
            base.OnLostFocus(e);
        }

        protected override void OnMouseEnter(MouseEventArgs e)
        {
            svg_backSvg.Source = new Uri("/Images/DevBackgroundFocused.svg", UriKind.Relative);
            base.OnMouseEnter(e);
        }
        protected override void OnMouseLeave(MouseEventArgs e)
        {
            svg_backSvg.Source = new Uri("/Images/DevBackground.svg", UriKind.Relative);
            base.OnMouseLeave(e);
        }
    }
}
