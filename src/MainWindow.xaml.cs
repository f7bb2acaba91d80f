/*
 * Main window that lists headsets as clickable tiles in a four-column grid, grouped by category.
 * The tiles can be filtered by category. Choosing one stops a set of Windows services and closes
 * related apps on a background worker, then opens a pairing window for that device. The tile lists
 * come from five fixed per-category dictionaries; OnHeadsetRegionRefresh rebuilds the grid from
 * whichever set _currentCategory selects. OnSourceInitialized and every category label handler set
 * the label colours and _currentCategory first, then call that refresh.
 */
using VelleNia.Resx;
using VelleNia.Utility;
using VelleNia.Views;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace VelleNia
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Foreground for the selected category label; every other label gets _gray.
        /// </summary>
        private readonly SolidColorBrush _green = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#44D62C"));
        private readonly SolidColorBrush _gray = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#CCCCCC"));
        /// <summary>
        /// Picks which dictionary OnHeadsetRegionRefresh draws; it must be set before that call.
        /// </summary>
        private Headset_Catogory _currentCategory;

        /// <summary>
        /// Each key sorts the tiles and keeps entries unique, and each value holds a tile's
        /// localized name and relative image path. Keys must stay unique across all five
        /// dictionaries, because the ALL view merges them with ToDictionary, and that throws
        /// ArgumentException on a repeated key.
        /// </summary>
        private Dictionary<string, UC_DevClickInfo> _barracudaNameDic = new Dictionary<string, UC_DevClickInfo> {
            { "BARRACUDA PRO", new UC_DevClickInfo(){Name = StrResource.barracudapro,ImageSource = "/Images/barracudapro@2x.png"}},
            { "BARRACUDA", new UC_DevClickInfo(){Name = StrResource.barracuda,ImageSource = "/Images/barracuda@2x.png"}},
            { "BARRACUDA X", new UC_DevClickInfo(){Name = StrResource.barracudaX,ImageSource = "/Images/IXTELIN_BARRACUDA_X_V01@2x.png"}},
            { "BARRACUDA CHROMA X", new UC_DevClickInfo(){Name = StrResource.barracudachromaX,ImageSource = "/Images/Barracuda X Chroma [2024] Render04.png"}},
        };

        private Dictionary<string, UC_DevClickInfo> _blacksharkNameDic = new Dictionary<string, UC_DevClickInfo> {
            { "BLACKSHARK V2 PRO", new UC_DevClickInfo(){Name = StrResource.blacksharkv2pro,ImageSource = "/Images/sound-odessa-t2-wireless-3x@2x.png"}},
            { "BLACKSHARK V2 PRO XBOX", new UC_DevClickInfo(){Name = StrResource.blacksharkv2proxbox,ImageSource = "/Images/Ixtelin BlackShark V2 Pro [2020] v02.png"}},
            { "BLACKSHARK V2 PRO PS", new UC_DevClickInfo(){Name = StrResource.blacksharkv2props,ImageSource = "/Images/BlackShark V2 Pro White Xbox [2023].png"}},
            { "BLACKSHARK V2 HS", new UC_DevClickInfo(){Name = StrResource.blacksharkv2hyperspeed,ImageSource = "/Images/sound-odessa-t2-wireless-3x@2x.png"}},

            { "BLACKSHARK V3 X", new UC_DevClickInfo(){Name = StrResource.blacksharkv3x,ImageSource = "/Images/BlackShark V3 X.png"}},
            { "BLACKSHARK V3 X FOR PS", new UC_DevClickInfo(){Name = StrResource.blacksharkv3x_ps,ImageSource = "/Images/BlackShark V3 X For PS.png"}},
            { "BLACKSHARK V3 X FOR XBOX", new UC_DevClickInfo(){Name = StrResource.blacksharkv3x_xbox,ImageSource = "/Images/BlackShark V3 X For Xbox.png"}},

            { "BLACKSHARK V3 PRO", new UC_DevClickInfo(){Name = StrResource.blacksharkv3pro,ImageSource = "/Images/BlackShark V3 Pro.png"}},
            { "BLACKSHARK V3 PRO FOR XBOX", new UC_DevClickInfo(){Name = StrResource.blacksharkv3pro_xbox,ImageSource = "/Images/BlackShark V3 Pro For Xbox.png"}},
            { "BLACKSHARK V3 PRO FOR PS", new UC_DevClickInfo(){Name = StrResource.blacksharkv3pro_ps,ImageSource = "/Images/BlackShark V3 Pro For PS.png"}},

            { "BLACKSHARK V3", new UC_DevClickInfo(){Name = StrResource.blacksharkv3,ImageSource = "/Images/BlackShark V3.png"}},
            { "BLACKSHARK V3 FOR XBOX", new UC_DevClickInfo(){Name = StrResource.blacksharkv3_xbox,ImageSource = "/Images/BlackShark V3 For Xbox.png"}},
            { "BLACKSHARK V3 FOR PS", new UC_DevClickInfo(){Name = StrResource.blacksharkv3_ps,ImageSource = "/Images/BlackShark V3 For PS.png"}},
        };

        private Dictionary<string, UC_DevClickInfo> _hammerheadNameDic = new Dictionary<string, UC_DevClickInfo> {
            { "HAMMERHEAD PRO HS", new UC_DevClickInfo(){Name = StrResource.hammerhead_pro_hs,ImageSource = "/Images/Hammerhead Pro HyperSpeed [2022] Render 01@2x.png"}},
            { "HAMMERHEAD XBOX", new UC_DevClickInfo(){Name = StrResource.hammerheadhs_xbox,ImageSource = "/Images/Amelia T2 V2 (Hammerhead HyperSpeed For Xbox)@2x.png"}},
            { "HAMMERHEAD PS", new UC_DevClickInfo(){Name = StrResource.hammerheadhs_ps5,ImageSource = "/Images/Amelia T2 V2 (Hammerhead HyperSpeed For PS)@2x.png"}},
            { "HAMMERHEAD META", new UC_DevClickInfo(){Name = StrResource.hammerheadhsmeta,ImageSource = "/Images/Hammerhead True Wireless Meta [2023] Render 01@2x.png"}},

            { "HAMMERHEAD V3 HYPERSPEED", new UC_DevClickInfo(){Name = StrResource.hammerheadv3hyperspeed,ImageSource = "/Images/Hammerhead V3 Hyperspeed [2025] Render 01@2x.png"}},
        };

        private Dictionary<string, UC_DevClickInfo> _kairaNameDic = new Dictionary<string, UC_DevClickInfo> {
            { "KAIRA PRO", new UC_DevClickInfo(){Name = StrResource.kairaprohyperspeed,ImageSource = "/Images/Kaira Pro HyperSpeed [2022] Render (2)@2x.png"}},
            { "KAIRA PRO FOR PS", new UC_DevClickInfo(){Name = StrResource.kairaproforps,ImageSource = "/Images/Warranty-KairaPro-PS-210618@2x.png"}},
            { "KAIRA FOR XBOX", new UC_DevClickInfo(){Name = StrResource.kaira_hs_xbox,ImageSource = "/Images/Simone T1 X_smaller@2x.png"}},
            { "KAIRA FOR PS", new UC_DevClickInfo(){Name = StrResource.kairaforps,ImageSource = "/Images/Warranty-Kaira-PS-210618@2x.png"}},
        };

        private Dictionary<string, UC_DevClickInfo> _krakenNameDic = new Dictionary<string, UC_DevClickInfo> {
            { "KRAKEN V4 PRO", new UC_DevClickInfo(){Name = StrResource.krakenv4pro,ImageSource = "/Images/dashboard-billie-t1-3x@2x.png"}},
            { "KRAKEN V4", new UC_DevClickInfo(){Name = StrResource.krakenv4,ImageSource = "/Images/dashboard-billie-t2-3x@2x.png"}},
            { "KRAKEN V3 PRO", new UC_DevClickInfo(){Name = StrResource.krakenv3pro,ImageSource = "/Images/Warranty-KrystalT1-210823@2x.png"}},
            { "KRAKEN KITTY V3 PRO", new UC_DevClickInfo(){Name = StrResource.krakenkittyv3pro,ImageSource = "/Images/KrakenKittyV3Pro@2x.png"}},
        };


        /// <summary>
        /// Holds the sorted pairs last drawn; it is always replaced, never edited, so the category
        /// dictionaries stay untouched.
        /// </summary>
        private Dictionary<string, UC_DevClickInfo> _currentHeadsetNameDic = new Dictionary<string, UC_DevClickInfo>();
        /// <summary>
        /// Localized display name of the last clicked tile, read later on the UI thread when the
        /// worker completes.
        /// </summary>
        private string _productName = "";
        /// <summary>
        /// Created on the UI thread and started from a click handler, so RunWorkerCompleted runs
        /// back on the UI thread and can open windows.
        /// </summary>
        private BackgroundWorker _closeIxtelinAppWorker = new BackgroundWorker();
        private DeviceInterface _device = new DeviceInterface();

        public MainWindow()
        {
            InitializeComponent();
            // Registered with handledEventsToo set to true, so the window can still be dragged
            // when a child control has already marked the mouse-down as handled.
            this.AddHandler(MouseLeftButtonDownEvent, new MouseButtonEventHandler(Win_MouseLeftButtonDown), true);
            // In dummy mode the title shows Common.Dummy appended to the normal title text.
            if (Common.is_dummy)
            {
                title.Content = StrResource.title + Common.Dummy;
            }
            // Both handlers are wired once here; UserControl_Click only starts the worker.
            _closeIxtelinAppWorker.DoWork += CloseIxtelinAppWorker_DoWork;
            _closeIxtelinAppWorker.RunWorkerCompleted += CloseIxtelinAppWorker_RunWorkerCompleted;
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            // The three resource strings are joined with single spaces into one wrapped
            // instruction line.
            tb_guidemsg.Text = StrResource.guidemessage +" " + StrResource.shutdownrazerapps + " " + StrResource.selectdevice;
            tb_guidemsg.TextWrapping = TextWrapping.Wrap;

            // Same initial state as lb_ALL_MouseLeftButtonDown: ALL highlighted and every headset
            // drawn.
            lb_ALL.Foreground = _green;
            lb_barracuda.Foreground = _gray;
            lb_blackshark.Foreground = _gray;
            lb_hammerhead.Foreground = _gray;
            lb_kaira.Foreground = _gray;
            lb_kraken.Foreground = _gray;
            _currentCategory = Headset_Catogory.ALL;
            OnHeadsetRegionRefresh();
        }

        private void OnHeadsetRegionRefresh()
        {
            #region 获取当前分类的UC字典
            // An enum value with no case leaves the previous dictionary in place, so the grid
            // redraws the last set.
            switch (_currentCategory)
            {
                case Headset_Catogory.ALL:
                    // Builds a new merged dictionary on each ALL refresh, so the five sources are
                    // never altered.
                    _currentHeadsetNameDic = _barracudaNameDic
                        .Concat(_blacksharkNameDic)
                        .Concat(_hammerheadNameDic)
                        .Concat(_kairaNameDic)
                        .Concat(_krakenNameDic)
                        .ToDictionary(x => x.Key, x => x.Value);
                    break;
                case Headset_Catogory.BARRACUDA: _currentHeadsetNameDic = _barracudaNameDic; break;
                case Headset_Catogory.BLACKSHARK: _currentHeadsetNameDic = _blacksharkNameDic; break;
                case Headset_Catogory.HAMMERHEAD: _currentHeadsetNameDic = _hammerheadNameDic; break;
                case Headset_Catogory.KAIRA: _currentHeadsetNameDic = _kairaNameDic; break;
                case Headset_Catogory.KRAKEN: _currentHeadsetNameDic = _krakenNameDic; break;
            }

            // Sorts by key with the default string comparer, so "BARRACUDA" comes before
            // "BARRACUDA CHROMA X", then "BARRACUDA PRO", then "BARRACUDA X". The tile order
            // relies on the new dictionary enumerating in the order the sorted pairs were added.
            _currentHeadsetNameDic = _currentHeadsetNameDic.OrderBy(x => x.Key).ToDictionary(x => x.Key, x => x.Value);
            #endregion
            // Rows and children are both cleared, so a refresh with fewer items leaves no empty
            // rows from a previous view.
            grid_DeviceRegion.Children.Clear();
            grid_DeviceRegion.RowDefinitions.Clear();
            //生成设备UC
            int index = 0;
            // Index 0 always satisfies index % 4 == 0, so this first panel is replaced before any
            // tile is added.
            StackPanel stackPanel = new StackPanel();
            foreach (var item in _currentHeadsetNameDic)
            {
                var uc = new DevClickCtrl();
                uc.Height = 200;
                uc.Width = 290;
                var uiClickInfo = item.Value;
                // A null entry still yields a clickable tile, but with no name or image.
                if (uiClickInfo != null)
                {
                    uc.DevProductName = uiClickInfo.Name;
                    // A relative Uri, resolved by WPF against the application's own resources.
                    uc.DevImageSource = new BitmapImage(new Uri(uiClickInfo.ImageSource, UriKind.Relative));
                }
                uc.Click += UserControl_Click;

                // Four tiles per row. For example, the 13 BLACKSHARK entries fill rows 0 to 3, and
                // the last row holds one tile. Index 5 gives 5 % 4 = 1, so that tile is added to
                // row 5 / 4 = 1 with a left margin. Each row is 220 high for tiles 200 high, and a
                // full row is 4 × 290 + 3 × 20 = 1220 wide.
                if (index % 4 == 0)
                {
                    grid_DeviceRegion.RowDefinitions.Add(new RowDefinition { Height = new GridLength(220) });
                    stackPanel = new StackPanel();
                    stackPanel.Orientation = Orientation.Horizontal;
                    Grid.SetRow(stackPanel, index / 4);
                    grid_DeviceRegion.Children.Add(stackPanel);
                }
                else
                {
                    // Only the first tile in a row has no left gap; the others get a 20-unit gap.
                    uc.Margin = new Thickness(20, 0, 0, 0);
                }

                stackPanel.Children.Add(uc);
                index++;
            }
        }

        private void UserControl_Click(object sender, RoutedEventArgs e)
        {
            DevClickCtrl s = sender as DevClickCtrl;
            // Stores the localized display name, not the dictionary key. This name is what
            // PairingWindow receives.
            _productName = s.DevProductName;

            // A click while the worker is running does not start a second run, but it still
            // overwrites _productName. For example, if tile A is clicked and then tile B before
            // the work ends, the pairing window opens for B.
            if (!_closeIxtelinAppWorker.IsBusy) { _closeIxtelinAppWorker.RunWorkerAsync(); }
        }

        /// <summary>
        /// Runs on a thread-pool thread, so it must not touch any UI element. The services are
        /// stopped in this fixed order, and then Common.CloseIxtelinApps runs.
        /// </summary>
        private void CloseIxtelinAppWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            _device.StopSvc("RzActionSvc");
            _device.StopSvc("Ixtelin Chroma SDK Server");
            _device.StopSvc("Ixtelin Chroma SDK Service");
            _device.StopSvc("Ixtelin Game Manager Service");
            _device.StopSvc("Ixtelin Synapse Service");
            Common.CloseIxtelinApps();
        }

        private void CloseIxtelinAppWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // The new window is shown before this one closes, so an application window stays open
            // throughout the switch.
            PairingWindow pairingWindow = new PairingWindow(_productName);
            pairingWindow.Show();
            this.Close();
        }

        /// <summary>
        /// DragMove throws InvalidOperationException when the left button is not pressed, for
        /// example if the click has already been released. The empty catch drops that exception.
        /// </summary>
        private void Win_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                this.DragMove();
            }
            catch (Exception){}
        }

        /// <summary>
        /// The override also handles the same left click, in addition to the handler registered in
        /// the constructor; each wraps DragMove the same way.
        /// </summary>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            try
            {
                this.DragMove();
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Only forwards to the base implementation.
        /// </summary>
        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
        }

        /// <summary>
        /// A left click on this image closes the window without running the worker.
        /// </summary>
        private void Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.Close();
        }

        private void Image_KeyDown(object sender, KeyEventArgs e)
        {
            // Only the Return key closes the window; all other keys are ignored.
            if (e.Key == Key.Return) { this.Close(); }
        }

        /// <summary>
        /// Each category handler highlights exactly one label in _green, sets the rest to _gray,
        /// then redraws the grid. A new category needs a label, an enum case, a dictionary and a
        /// handler that follows this pattern.
        /// </summary>
        private void lb_ALL_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            lb_ALL.Foreground = _green;
            lb_barracuda.Foreground = _gray;
            lb_blackshark.Foreground = _gray;
            lb_hammerhead.Foreground = _gray;
            lb_kaira.Foreground = _gray;
            lb_kraken.Foreground = _gray;
            _currentCategory = Headset_Catogory.ALL;
            OnHeadsetRegionRefresh();
        }

        /// <summary>
        /// Shows only the BARRACUDA dictionary, sorted by key.
        /// </summary>
        private void lb_barracuda_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            lb_ALL.Foreground = _gray;
            lb_barracuda.Foreground = _green;
            lb_blackshark.Foreground = _gray;
            lb_hammerhead.Foreground = _gray;
            lb_kaira.Foreground = _gray;
            lb_kraken.Foreground = _gray;
            _currentCategory = Headset_Catogory.BARRACUDA;
            OnHeadsetRegionRefresh();
        }

        /// <summary>
        /// Shows only the BLACKSHARK dictionary; its 13 entries need four rows.
        /// </summary>
        private void lb_blackshark_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            lb_ALL.Foreground = _gray;
            lb_barracuda.Foreground = _gray;
            lb_blackshark.Foreground = _green;
            lb_hammerhead.Foreground = _gray;
            lb_kaira.Foreground = _gray;
            lb_kraken.Foreground = _gray;
            _currentCategory = Headset_Catogory.BLACKSHARK;
            OnHeadsetRegionRefresh();
        }

        /// <summary>
        /// Shows only the HAMMERHEAD dictionary, whose five entries fill one full row plus one
        /// tile.
        /// </summary>
        private void lb_hammerhead_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            lb_ALL.Foreground = _gray;
            lb_barracuda.Foreground = _gray;
            lb_blackshark.Foreground = _gray;
            lb_hammerhead.Foreground = _green;
            lb_kaira.Foreground = _gray;
            lb_kraken.Foreground = _gray;
            _currentCategory = Headset_Catogory.HAMMERHEAD;
            OnHeadsetRegionRefresh();
        }

        /// <summary>
        /// Shows only the KAIRA dictionary; its four entries fit exactly one row.
        /// </summary>
        private void lb_kaira_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            lb_ALL.Foreground = _gray;
            lb_barracuda.Foreground = _gray;
            lb_blackshark.Foreground = _gray;
            lb_hammerhead.Foreground = _gray;
            lb_kaira.Foreground = _green;
            lb_kraken.Foreground = _gray;
            _currentCategory = Headset_Catogory.KAIRA;
            OnHeadsetRegionRefresh();
        }

        /// <summary>
        /// Shows only the KRAKEN dictionary, whose four entries form a single row.
        /// </summary>
        private void lb_kraken_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            lb_ALL.Foreground = _gray;
            lb_barracuda.Foreground = _gray;
            lb_blackshark.Foreground = _gray;
            lb_hammerhead.Foreground = _gray;
            lb_kaira.Foreground = _gray;
            lb_kraken.Foreground = _green;
            _currentCategory = Headset_Catogory.KRAKEN;
            OnHeadsetRegionRefresh();
        }
    }
}
