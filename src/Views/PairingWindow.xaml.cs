/*
 * Runs a wizard window that pairs a USB dongle with a headset for the product whose name is passed
 * to the constructor, choosing a device back-end (DeviceSolution) per product and sometimes per
 * detected dongle. ConfigureSTEP1Page lays out page one and starts CheckDevWorker to probe and
 * open devices, while HandleDeviceListenerEvent reacts to plug and unplug events from
 * DeviceListener. Both write shared flags (_connDongle, _connHeadset, bStep1–bStep7,
 * _is_dongle_updated), which UpdateUI turns into step ticks and the Pair/Next button state on the
 * dispatcher. Btn_Pair_Click moves the pages on through DoPage2, DoAirohaXboxPage3 and
 * AirohaPage3, or runs the back-end pairing on _pairingWorker or its own thread, and a pairing
 * result ends in a Congratulation window.
 */
using AWHID;
using GalnoRex;
using VelleNia.Utility;
using MelriZa;
using SharpVectors.Converters;
using System;
using System.ComponentModel;
using System.IO.Ports;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace VelleNia.Views
{
    /// <summary>
    /// PairingWindow.xaml 的交互逻辑
    /// </summary>
    public partial class PairingWindow : Window
    {
        /// <summary>
        /// Display name compared with Resx.StrResource strings in nearly every method. It selects
        /// the layout, the VID/PID entries and the pairing back-end, so it has to equal one of
        /// those resource strings exactly for any device work to happen.
        /// </summary>
        string _productName;

        /// <summary>
        /// Holds the VID/PID entries added with AddDevice and raises RaiseDeviceEvent for them. It
        /// is started with the window handle and is fed window messages through WindowProc.
        /// </summary>
        Utility.DeviceListener _devlistener = new Utility.DeviceListener();
        /// <summary>
        /// Expected dongle and headset identities. HandleDeviceListenerEvent compares each event's
        /// VidPid against them to decide which side to reopen or to mark as unplugged, and the open
        /// helpers parse their hex VID/PID strings.
        /// </summary>
        VidPid _currentDongle = null;
        VidPid _currentHeadset = null;
        /// <summary>
        /// Open results for dongle and headset. UpdateUI enables the button from them,
        /// AvneraPairing stops its loops when either turns false, and a removal event clears them
        /// for products that have no unplug step.
        /// </summary>
        bool _connDongle = false;
        bool _connHeadset = false;

        /// <summary>
        /// Starts as NULL and is set by ConfigureSTEP1Page, CheckDevWorker,
        /// OnRePlugDonglePageConfig or a device arrival. It selects the pairing routine in
        /// PairingWorker_DoWork, the UpdateUI branch and the cleanup in OnClosed.
        /// </summary>
        DeviceSolution _currentDevSolution = DeviceSolution.NULL;

        /// <summary>
        /// _needPage2 means page one is showing and Next leads to DoPage2. _onPage2 is set by
        /// DoPage2 and cleared when the wizard moves on or goes back.
        /// </summary>
        bool _needPage2;
        bool _onPage2;

        /// <summary>
        /// _needPage3 is raised by CheckAWPairingResult when a successful connection is followed by
        /// a third page, and _onPage3 marks that last page, where Pair closes with success. The
        /// airoha_xbox pair does the same for the extra headset page of the two _xbox Airoha names.
        /// </summary>
        bool _needPage3;
        bool _onPage3;
        bool _need_airoha_xbox_page3;
        bool _on_airoha_xbox_page3;
        public bool _is_generic;
        /// <summary>
        /// True when the dongle found is a generic entry, or a listed entry other than the one that
        /// matches _productName. Together with a generic model ID it sends Next to
        /// GenericDongleUpgrade, and it raises the step numbers shown on later pages.
        /// </summary>
        bool _is_dongle_updated;

        // Audiowise
        AW_HID_OTA _AW_HID_OTA = new AW_HID_OTA();
        /// <summary>
        /// Address of the first headset accepted by _dev_onHIDScanResult. Null means no headset has
        /// been found yet, and AWPairing connects only when it is set.
        /// </summary>
        byte[] _bd_addr;
        /// <summary>
        /// Guards the scan-result subscription, so that StartScanAWHeadset and StopScanAWHeadset
        /// each subscribe or unsubscribe only once per round.
        /// </summary>
        bool _hadAddEvent = false;

        // COM port
        SerialPort _sp = new SerialPort();
        /// <summary>
        /// Set from sp_DataReceived on the serial port's event thread and polled by COMPairing.
        /// </summary>
        bool _SetPairingCmdSuccess;
        bool _SetLinkStatusCheckCmdSuccess;
        /// <summary>
        /// Command frames written by COMPairing. sp_DataReceived matches a reply when its bytes 4
        /// and 5 equal the second and third bytes of a frame: 0x99, 0xFC for pairing and 0x9A, 0xFC
        /// for the link check.
        /// </summary>
        readonly byte[] _SetPairingCmd = new byte[] { 0x01, 0x99, 0xFC, 0x00 };
        readonly byte[] _SetLinkStatusCheckCmd = new byte[] { 0x01, 0x9A, 0xfc, 0x00 };

        /// <summary>
        /// Used for the presence checks in CheckDevWorker and for the Avnera calls. It keeps
        /// _AV_Dongle_Handle and _AV_Headset_Handle, which AvneraPairing uses after OpenAVDev.
        /// </summary>
        DeviceInterface _device = new DeviceInterface();

        /// <summary>
        /// _checkDevWorker runs the page-one probe. _pairingWorker runs the back-end pairing and
        /// hands back its bool through e.Result. _checkSimoneSeriesWorker polls for a connection on
        /// page three and supports cancellation.
        /// </summary>
        BackgroundWorker _checkDevWorker = new BackgroundWorker();
        BackgroundWorker _pairingWorker = new BackgroundWorker();
        BackgroundWorker _checkSimoneSeriesWorker = new BackgroundWorker();

        /// <summary>
        /// Restarts the AudioWise headset scan every two seconds while page two waits for a
        /// headset. It is stopped when a headset is accepted.
        /// </summary>
        DispatcherTimer _timer = new DispatcherTimer();

        // Airoha
        byte[] UUID;
        /// <summary>
        /// Single Airoha handle shared by dongle and headset. OpenAirohaDevice closes whatever it
        /// holds before opening the other side, so only one side is open at any time.
        /// </summary>
        IntPtr mAirohaHandle = IntPtr.Zero;

        /// <summary>
        /// The meaning of each step flag depends on the product. For the non-_xbox Airoha names: 1
        /// dongle key written, 2 dongle unplugged, 3 headset key written, 4 headset unplugged, 5
        /// dongle reopened, 6 link up. The two _xbox Airoha names shift every step after bStep1 by
        /// one, and other paths use bStep1–bStep3 for open states.
        /// </summary>
        bool bStep1, bStep2, bStep3, bStep4, bStep5, bStep6, bStep7;
        /// <summary>
        /// Read-back buffers filled by WriteSirkKeyToDevice. AirohaPage3 compares them with UUID
        /// (16 bytes from Guid.ToByteArray) again before the last page.
        /// </summary>
        byte[] dongle_key = new byte[16];
        byte[] headset_key = new byte[16];
        /// <summary>
        /// Set by CheckDeviceConnection after 120 seconds without a link. UpdateUI on page three
        /// then opens a failure window.
        /// </summary>
        bool isPairingTimeOut;

        // ACTIONS
        IntPtr mActDongleHandle = IntPtr.Zero;
        /// <summary>
        /// The Actions dongle and headset each have their own handle, so both can stay open
        /// together, as ActionsPairing needs.
        /// </summary>
        IntPtr mActHeadsetHandle = IntPtr.Zero;

        /// <summary>
        /// Start time for the 120-second limit in CheckDeviceConnection. It is reset each time the
        /// polling thread is started.
        /// </summary>
        DateTime dt_start = DateTime.Now;

        // Hammerhead V3 HyperSpeed
        bool _isHammerheadV3HSPairingStarted;
        /// <summary>
        /// _isHammerheadV3HSPairingStarted, declared above, makes HandleDeviceListenerEvent ignore
        /// events while OnHammerheadV3HyperSpeedPairing reopens devices. This field holds the
        /// wireless-link result that is checked on page two.
        /// </summary>
        bool _isHammerheadV3HSPairingSuccess;

        /// <summary>
        /// Sets the title, appending Common.Dummy when Common.is_dummy is true. It then wires the
        /// 2-second timer and the three workers and builds page one, which also starts the device
        /// probe.
        /// </summary>
        public PairingWindow(string devName)
        {
            this.InitializeComponent();

            this.lb_CurrentTitle.Content = devName;
            if (Common.is_dummy == true)
            {
                this.lb_CurrentTitle.Content = devName + Common.Dummy;
            }
            _productName = devName;

            // Audiowise
            _timer.Interval = new TimeSpan(0, 0, 2);
            _timer.Tick += Timer_Tick;

            _checkDevWorker.DoWork += new DoWorkEventHandler(CheckDevWorker_DoWork);
            _pairingWorker.DoWork += new DoWorkEventHandler(PairingWorker_DoWork);
            _pairingWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(PairingWorker_RunWorkerCompleted);

            // Cancellation lets Btn_Back_Click and OnClosed stop the page-three poll through
            // CancelAsync.
            _checkSimoneSeriesWorker.WorkerSupportsCancellation = true;
            _checkSimoneSeriesWorker.DoWork += new DoWorkEventHandler(CheckSimoneSeriesWorker_DoWork);

            // Runs before the window has a handle. The listener is started again in
            // OnSourceInitialized once the handle exists.
            ConfigureSTEP1Page();
        }

        #region<Device Operation>
        // Configure device connection device UI
        void ConfigureSTEP1Page()
        {
            // Builds page one and then starts CheckDevWorker. The replug page takes priority and
            // returns early, so in that case the listener reset, the UpdateUI call and the probe
            // below are skipped.
            if (Common._is_replug_dongle_page == true)
            {
                OnRePlugDonglePageConfig();
                return;
            }

            // The default layout is the two-step panelStep. Products whose page one has a single
            // step switch to panelStep3 in their branch below.
            panelStep.Visibility = Visibility.Visible;
            panelStep3.Visibility = Visibility.Collapsed;
            panelStep4.Visibility = Visibility.Collapsed;
            panelStep5.Visibility = Visibility.Collapsed;
            panelStep_replug.Visibility = Visibility.Collapsed;
            step1.Content = Resx.StrResource.step1;
            step2.Content = Resx.StrResource.step2;

            // Clears watched devices so that entries from an earlier visit, such as after Back, do
            // not linger. CheckDevWorker adds the entries for this product again.
            _devlistener.RemoveAll();
            // No back-end is set for this name here. CheckDevWorker picks Avnera or AudioWise from
            // whichever dongle is present or arrives first.
            if (_productName == Resx.StrResource.barracudaX)
            {
                _needPage2 = true;

                panelStep.Visibility = Visibility.Collapsed;
                panelStep3.Visibility = Visibility.Visible;
                panelStep4.Visibility = Visibility.Collapsed;
                panelStep5.Visibility = Visibility.Collapsed;
                panelStep_replug.Visibility = Visibility.Collapsed;
                step3.Content = Resx.StrResource.step1;
                uc_step3.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri("/Images/Step1 image.png", UriKind.Relative));
                tblock_step3Message.Text = Resx.StrResource.plugtypeCdongle;
            }
            else if (_productName == Resx.StrResource.blacksharkv2pro)
            {
                _needPage2 = true;

                panelStep.Visibility = Visibility.Collapsed;
                panelStep3.Visibility = Visibility.Visible;
                panelStep4.Visibility = Visibility.Collapsed;
                panelStep5.Visibility = Visibility.Collapsed;
                panelStep_replug.Visibility = Visibility.Collapsed;
                step3.Content = Resx.StrResource.step1;
                uc_step3.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri("/Images/bsv2pro1.png", UriKind.Relative));
                tblock_step3Message.Text = Resx.StrResource.plugUSBdongle;
            }
            else if (_productName == Resx.StrResource.kairaforps)
            {
                _needPage2 = true;
                uc_step1.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri("/Images/kairapropsoutline1.png", UriKind.Relative));
                uc_step2.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri("/Images/kairapropsoutline2.png", UriKind.Relative));
                tblock_step1Message.Text = Resx.StrResource.plugtypeCdongle;
                tblock_step2Message.Text = Resx.StrResource.closeheadset;
                // This name is fixed to AudioWise here. CheckDevWorker may still replace the
                // dongle identity when it finds a generic or other listed dongle.
                _currentDevSolution = DeviceSolution.AudioWise;
            }
            else if (_productName == Resx.StrResource.kairaproforps)
            {
                _needPage2 = true;
                uc_step1.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri("/Images/kairapropsoutline1.png", UriKind.Relative));
                uc_step2.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri("/Images/kairapropsoutline2.png", UriKind.Relative));
                tblock_step1Message.Text = Resx.StrResource.plugtypeCdongle;
                tblock_step2Message.Text = Resx.StrResource.closeheadset;
                _currentDevSolution = DeviceSolution.AudioWise;
            }
            else if (_productName == Resx.StrResource.krakenv3pro)
            {
                uc_step1.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri("/Images/v3prooutline.png", UriKind.Relative));
                uc_step2.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri("/Images/v3prooutline2.png", UriKind.Relative));
                tblock_step1Message.Text = Resx.StrResource.plugUSBdongle;
                tblock_step2Message.Text = Resx.StrResource.poweronheadset;
                // The serial back-end is chosen here and _needPage2 stays false, so this product
                // pairs from page one using only the COM port.
                _currentDevSolution = DeviceSolution.SerialPort;
            }
            else if (_productName == Resx.StrResource.barracudapro)
            {
                _needPage2 = true;
                uc_step1.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri("/Images/barracudapro_Step1.png", UriKind.Relative));
                uc_step2.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri("/Images/barracudapro_Step2.png", UriKind.Relative));
                tblock_step1Message.Text = Resx.StrResource.plugtypeCdongle;
                tblock_step2Message.Text = Resx.StrResource.closeheadset;

                uc_step3.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri("/Images/barracudapro_Step2.png", UriKind.Relative));
                tblock_step3Message.Text = Resx.StrResource.enterpairmode;

                uc_step4.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri("/Images/barracudapro_Step4.png", UriKind.Relative));
                _currentDevSolution = DeviceSolution.AudioWise;
            }
            else if (_productName == Resx.StrResource.barracuda)
            {
                _needPage2 = true;
                uc_step1.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri("/Images/barracuda_Step1.png", UriKind.Relative));
                uc_step2.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri("/Images/barracuda_Step2.png", UriKind.Relative));
                tblock_step1Message.Text = Resx.StrResource.plugtypeCdongle;
                tblock_step2Message.Text = Resx.StrResource.closeheadset;

                uc_step3.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri("/Images/barracuda_Step2.png", UriKind.Relative));
                tblock_step3Message.Text = Resx.StrResource.enterpairmode;

                uc_step4.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri("/Images/barracuda_Step4.png", UriKind.Relative));
                _currentDevSolution = DeviceSolution.AudioWise;
            }
            else if (_productName == Resx.StrResource.hammerheadhs_ps5 || _productName == Resx.StrResource.hammerheadhsmeta)
            {
                _needPage2 = true;

                panelStep.Visibility = Visibility.Collapsed;
                panelStep3.Visibility = Visibility.Visible;
                panelStep4.Visibility = Visibility.Collapsed;
                panelStep5.Visibility = Visibility.Collapsed;
                panelStep_replug.Visibility = Visibility.Collapsed;
                step3.Content = Resx.StrResource.step1;
                uc_step3.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri("/Images/Step1 image.png", UriKind.Relative));
                tblock_step3Message.Text = Resx.StrResource.plugtypeCdongle;

                uc_step4.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri("/Images/hammerheadhs_step4.png", UriKind.Relative));
                tblock_step4Message.Text = Resx.StrResource.reopencharingcase;
            }
            else if (_productName == Resx.StrResource.hammerheadhs_xbox)
            {
                _needPage2 = true;

                uc_step1.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri("/Images/hammerheadhsxbox_step1.png", UriKind.Relative));
                uc_step2.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri("/Images/Step1 image.png", UriKind.Relative));
                tblock_step1Message.Text = Resx.StrResource.switchtousbmode;
                tblock_step2Message.Text = Resx.StrResource.plugtypeCdongle;
            }
            else if (_productName == Resx.StrResource.kairaprohyperspeed)
            {
                _needPage2 = true;

                panelStep.Visibility = Visibility.Collapsed;
                panelStep3.Visibility = Visibility.Visible;
                panelStep4.Visibility = Visibility.Collapsed;
                panelStep5.Visibility = Visibility.Collapsed;
                panelStep_replug.Visibility = Visibility.Collapsed;
                step3.Content = Resx.StrResource.step1;
                uc_step3.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri("/Images/Step1 image.png", UriKind.Relative));
                tblock_step3Message.Text = Resx.StrResource.plugtypeCdongle;
            }
            else if (_productName == Resx.StrResource.hammerhead_pro_hs)
            {
                _needPage2 = true;

                panelStep.Visibility = Visibility.Collapsed;
                panelStep3.Visibility = Visibility.Visible;
                panelStep4.Visibility = Visibility.Collapsed;
                panelStep5.Visibility = Visibility.Collapsed;
                panelStep_replug.Visibility = Visibility.Collapsed;
                step3.Content = Resx.StrResource.step1;
                uc_step3.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri("/Images/Step1 image.png", UriKind.Relative));
                tblock_step3Message.Text = Resx.StrResource.plugtypeCdongle;

                uc_step4.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri("/Images/hammerheadhs_step4.png", UriKind.Relative));
                tblock_step4Message.Text = Resx.StrResource.reopencharingcase;
            }
            else if (_productName == Resx.StrResource.blacksharkv2hyperspeed ||
                _productName == Resx.StrResource.blacksharkv3pro ||
                _productName == Resx.StrResource.blacksharkv3pro_ps ||
                _productName == Resx.StrResource.blacksharkv3 ||
                _productName == Resx.StrResource.blacksharkv3_ps)
            {
                _needPage2 = true;

                uc_step1.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri("/Images/blacksharkv2hs_step1.png", UriKind.Relative));
                uc_step2.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri("/Images/blacksharkv2hs_step2.png", UriKind.Relative));
                tblock_step1Message.Text = Resx.StrResource.pluginhsdongle;
                tblock_step2Message.Text = Resx.StrResource.unplughsdongle;
                // A fresh 16-byte key from Guid.ToByteArray is made on every visit to page one.
                // The same bytes are written to dongle and headset and read back from both for
                // comparison.
                UUID = Guid.NewGuid().ToByteArray();
            }
            else if (_productName == Resx.StrResource.krakenv4pro)
            {
                _needPage2 = true;
                uc_step1.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri("/Images/KrakenV4Pro_Step1.png", UriKind.Relative));
                uc_step2.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri("/Images/KrakenV4Pro_Step2.png", UriKind.Relative));
                tblock_step1Message.Text = Resx.StrResource.connectcontrolhub;
                tblock_step2Message.Text = Resx.StrResource.unplugcontrolhub;

                UUID = Guid.NewGuid().ToByteArray();
            }
            else if (_productName == Resx.StrResource.krakenv4 || _productName == Resx.StrResource.barracudachromaX || _productName == Resx.StrResource.krakenkittyv3pro)
            {
                _needPage2 = true;
                uc_step1.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri("/Images/KrakenV4_Step1.png", UriKind.Relative));
                uc_step2.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri("/Images/KrakenV4_Step2.png", UriKind.Relative));
                tblock_step1Message.Text = Resx.StrResource.pluginhsdongle;
                tblock_step2Message.Text = Resx.StrResource.unplughsdongle;

                UUID = Guid.NewGuid().ToByteArray();
            }
            else if (_productName == Resx.StrResource.blacksharkv2props)
            {
                _needPage2 = true;

                panelStep.Visibility = Visibility.Collapsed;
                panelStep3.Visibility = Visibility.Visible;
                panelStep4.Visibility = Visibility.Collapsed;
                panelStep5.Visibility = Visibility.Collapsed;
                panelStep_replug.Visibility = Visibility.Collapsed;
                step3.Content = Resx.StrResource.step1;
                uc_step3.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri("/Images/Step1 image.png", UriKind.Relative));
                tblock_step3Message.Text = Resx.StrResource.plugtypeCdongle;
            }
            else if (_productName == Resx.StrResource.blacksharkv2proxbox || _productName == Resx.StrResource.kaira_hs_xbox)
            {
                _needPage2 = true;

                uc_step1.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri("/Images/hammerheadhsxbox_step1.png", UriKind.Relative));
                uc_step2.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri("/Images/Step1 image.png", UriKind.Relative));
                tblock_step1Message.Text = Resx.StrResource.switchtousbmodeex;
                tblock_step2Message.Text = Resx.StrResource.plugtypeCdongle;
            }
            else if (_productName == Resx.StrResource.blacksharkv3x || _productName == Resx.StrResource.blacksharkv3x_ps)
            {
                // No second page: dongle and headset are both checked on page one, and Pair starts
                // ActionsPairing directly.
                _needPage2 = false;

                uc_step1.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri("/Images/krakenv4_step1.png", UriKind.Relative));
                uc_step2.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri("/Images/BSV3X_ConnectHeadset.png", UriKind.Relative));
                tblock_step1Message.Text = Resx.StrResource.pluginhsdongle;
                tblock_step2Message.Text = Resx.StrResource.plugintoheadset;

                btn_Pair.Content = Resx.StrResource.pair;
            }
            else if (_productName == Resx.StrResource.blacksharkv3x_xbox)
            {
                _needPage2 = true;

                uc_step1.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri("/Images/hammerheadhsxbox_step1.png", UriKind.Relative));
                uc_step2.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri("/Images/Step1 image.png", UriKind.Relative));
                tblock_step1Message.Text = Resx.StrResource.switchtousbmodeex;
                tblock_step2Message.Text = Resx.StrResource.plugtypeCdongle;
            }
            else if (_productName == Resx.StrResource.blacksharkv3pro_xbox || _productName == Resx.StrResource.blacksharkv3_xbox)
            {
                _needPage2 = true;

                panelStep.Visibility = Visibility.Collapsed;
                panelStep3.Visibility = Visibility.Visible;
                panelStep4.Visibility = Visibility.Collapsed;
                panelStep5.Visibility = Visibility.Collapsed;
                panelStep_replug.Visibility = Visibility.Collapsed;

                step3.Content = Resx.StrResource.step1;
                uc_step3.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri("/Images/XboxSwitchToUSB.png", UriKind.Relative));
                // The two _xbox Airoha names show a single instruction here. CheckDevWorker marks
                // it complete without touching the device, and their key is made later in DoPage2.
                tblock_step3Message.Text = Resx.StrResource.switchtousbmodeex;
            }
            else if (_productName == Resx.StrResource.hammerheadv3hyperspeed)
            {
                _needPage2 = true;

                uc_step1.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri("/Images/ConnectHyperSpeedDongle.png", UriKind.Relative));
                uc_step2.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri("/Images/ConnectChargingCase.png", UriKind.Relative));
                tblock_step1Message.Text = Resx.StrResource.plughyperspeeddongle;
                tblock_step2Message.Text = Resx.StrResource.connectchargingcasetopc;

                // Key that OnHammerheadV3HyperSpeedPairing writes first to the dongle and then to
                // the charging-case side, reading it back from the latter.
                UUID = Guid.NewGuid().ToByteArray();
            }

            // Shows the flags as they stand before the probe ends. CheckDevWorker calls UpdateUI
            // again when it finishes.
            UpdateUI();

            // The IsBusy check avoids the exception RunWorkerAsync throws while the worker is
            // still running, for example after a quick Back.
            if (!_checkDevWorker.IsBusy)
            {
                _checkDevWorker.RunWorkerAsync();
            }
        }

        /// <summary>
        /// Shows the replug panel and waits for one expected generic dongle per product, watching
        /// only that entry. The _is_mabel_generic_dongle cases are tested before the
        /// _is_2024_generic_dongle ones, so when both flags are set the first matching case wins.
        /// The step label number follows the product's page count.
        /// </summary>
        void OnRePlugDonglePageConfig()
        {
            panelStep.Visibility = Visibility.Collapsed;
            panelStep3.Visibility = Visibility.Collapsed;
            panelStep4.Visibility = Visibility.Collapsed;
            panelStep5.Visibility = Visibility.Collapsed;
            panelStep_replug.Visibility = Visibility.Visible;
            btn_Pair.Content = Resx.StrResource.next;
            // The replug page is always AudioWise. When _currentDongle arrives,
            // HandleDeviceListenerEvent reopens it through OpenAWDev.
            _currentDevSolution = DeviceSolution.AudioWise;

            if (_productName == Resx.StrResource.barracudaX && Common._is_mabel_generic_dongle == true)
            {
                step_replug.Content = Resx.StrResource.step2;
                _currentDongle = Common.BarracudaX_BT_Dongle_AW_VidPid;
                _devlistener.AddDevice(Common.BarracudaX_BT_Dongle_AW_VidPid);
            }
            else if (_productName == Resx.StrResource.barracudapro && Common._is_mabel_generic_dongle == true)
            {
                step_replug.Content = Resx.StrResource.step3;
                _currentDongle = Common.BarracudaPro_Dongle_AW_VidPid;
                _devlistener.AddDevice(Common.BarracudaPro_Dongle_AW_VidPid);
            }
            else if (_productName == Resx.StrResource.barracuda && Common._is_mabel_generic_dongle == true)
            {
                step_replug.Content = Resx.StrResource.step3;
                _currentDongle = Common.Barracuda_Dongle_AW_VidPid;
                _devlistener.AddDevice(Common.Barracuda_Dongle_AW_VidPid);
            }
            else if (_productName == Resx.StrResource.kairaforps)
            {
                // These names need no generic flag: the same expected dongle is used whichever
                // flag is set.
                step_replug.Content = Resx.StrResource.step3;
                _currentDongle = Common.KairaForPS_Dongle_AW_VidPid;
                _devlistener.AddDevice(Common.KairaForPS_Dongle_AW_VidPid);
            }
            else if (_productName == Resx.StrResource.kairaproforps)
            {
                step_replug.Content = Resx.StrResource.step3;
                _currentDongle = Common.KairaProForPS_Dongle_AW_VidPid;
                _devlistener.AddDevice(Common.KairaProForPS_Dongle_AW_VidPid);
            }
            else if (_productName == Resx.StrResource.kaira_hs_xbox)
            {
                step_replug.Content = Resx.StrResource.step3;
                _currentDongle = Common.Kaira_HS_XBOX_Dongle_AW_VidPid;
                _devlistener.AddDevice(Common.Kaira_HS_XBOX_Dongle_AW_VidPid);
            }
            else if (_productName == Resx.StrResource.blacksharkv2props)
            {
                step_replug.Content = Resx.StrResource.step2;
                _currentDongle = Common.BlackSharkV2Pro_PS_Dongle_AW_VidPid;
                _devlistener.AddDevice(Common.BlackSharkV2Pro_PS_Dongle_AW_VidPid);
            }
            else if (_productName == Resx.StrResource.blacksharkv2proxbox)
            {
                step_replug.Content = Resx.StrResource.step3;
                _currentDongle = Common.BlackSharkV2Pro_XBOX_Dongle_AW_VidPid;
                _devlistener.AddDevice(Common.BlackSharkV2Pro_XBOX_Dongle_AW_VidPid);
            }
            else if (_productName == Resx.StrResource.hammerheadhs_ps5)
            {
                step_replug.Content = Resx.StrResource.step2;
                _currentDongle = Common.Hammerhead_HS_PS5_Dongle_AW_VidPid;
                _devlistener.AddDevice(Common.Hammerhead_HS_PS5_Dongle_AW_VidPid);
            }
            else if (_productName == Resx.StrResource.hammerheadhs_xbox)
            {
                step_replug.Content = Resx.StrResource.step3;
                _currentDongle = Common.Hammerhead_HS_XBOX_Dongle_AW_VidPid;
                _devlistener.AddDevice(Common.Hammerhead_HS_XBOX_Dongle_AW_VidPid);
            }
            else if (_productName == Resx.StrResource.hammerheadhsmeta)
            {
                step_replug.Content = Resx.StrResource.step2;
                _currentDongle = Common.Hammerhead_HS_Meta_Dongle_AW_VidPid;
                _devlistener.AddDevice(Common.Hammerhead_HS_Meta_Dongle_AW_VidPid);
            }
            else if (_productName == Resx.StrResource.hammerhead_pro_hs)
            {
                step_replug.Content = Resx.StrResource.step2;
                _currentDongle = Common.Hammerhead_Pro_HS_Dongle_AW_VidPid;
                _devlistener.AddDevice(Common.Hammerhead_Pro_HS_Dongle_AW_VidPid);
            }
            else if (_productName == Resx.StrResource.barracudaX && Common._is_2024_generic_dongle)
            {
                step_replug.Content = Resx.StrResource.step2;
                _currentDongle = Common.BarracudaX_BT_Dongle_AW_RP_VidPid;
                _devlistener.AddDevice(Common.BarracudaX_BT_Dongle_AW_RP_VidPid);
            }
            else if (_productName == Resx.StrResource.barracudapro && Common._is_2024_generic_dongle)
            {
                step_replug.Content = Resx.StrResource.step3;
                _currentDongle = Common.BarracudaPro_2025_AW_Dongle_VidPid;
                _devlistener.AddDevice(Common.BarracudaPro_2025_AW_Dongle_VidPid);
            }
            else if (_productName == Resx.StrResource.barracuda && Common._is_2024_generic_dongle)
            {
                step_replug.Content = Resx.StrResource.step3;
                _currentDongle = Common.Barracuda_2025_AW_Dongle_VidPid;
                _devlistener.AddDevice(Common.Barracuda_2025_AW_Dongle_VidPid);
            }

            // Unsubscribing first keeps the handler from being attached twice when this page is
            // shown again.
            _devlistener.RaiseDeviceEvent -= HandleDeviceListenerEvent;
            _devlistener.RaiseDeviceEvent += HandleDeviceListenerEvent;
            // Called from the constructor, WindowInteropHelper.Handle is still zero because the
            // window is not created yet. OnSourceInitialized starts the listener again with the
            // real handle.
            _devlistener.Start(new WindowInteropHelper(this).Handle);
        }

        /// <summary>
        /// Runs on the worker thread. It probes the product's known VID/PIDs and opens the first
        /// one present with the matching back-end; otherwise it registers the candidates so that a
        /// later arrival reaches HandleDeviceListenerEvent. The generic and shared-dongle blocks
        /// run after the product block, and when they find a device they overwrite _currentDongle,
        /// the back-end and _is_dongle_updated.
        /// </summary>
        void CheckDevWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Reset before the checks because OpenAWDev reads it to decide whether the model ID
            // must also be readable.
            _is_dongle_updated = false;

            if (_productName == Resx.StrResource.barracudaX)
            {
                // VID and PID are hex strings that Convert.ToUInt32(s, 16) parses; for example
                // "0A1B" gives 2587.
                if (_device.IsExist(Convert.ToUInt32(Common.BarracudaX_Dongle_Avnera_VidPid.strVID, 16), Convert.ToUInt32(Common.BarracudaX_Dongle_Avnera_VidPid.strPID, 16)) == true)
                {
                    _currentDongle = Common.BarracudaX_Dongle_Avnera_VidPid;
                    _currentDevSolution = DeviceSolution.Avnera;
                    _devlistener.AddDevice(Common.BarracudaX_Dongle_Avnera_VidPid);
                    _connDongle = OpenAVDev(false);
                }
                else if (_device.IsExist(Convert.ToUInt32(Common.BarracudaX_Dongle_AW_VidPid.strVID, 16), Convert.ToUInt32(Common.BarracudaX_Dongle_AW_VidPid.strPID, 16)) == true)
                {
                    _currentDongle = Common.BarracudaX_Dongle_AW_VidPid;
                    _currentDevSolution = DeviceSolution.AudioWise;
                    _devlistener.AddDevice(Common.BarracudaX_Dongle_AW_VidPid);
                    _connDongle = OpenAWDev();
                }
                else
                {
                    // Nothing is present, so both candidates are watched. Whichever arrives first
                    // sets the back-end in HandleDeviceListenerEvent.
                    _devlistener.AddDevice(Common.BarracudaX_Dongle_Avnera_VidPid);
                    _devlistener.AddDevice(Common.BarracudaX_Dongle_AW_VidPid);
                }
            }
            else if (_productName == Resx.StrResource.blacksharkv2pro)
            {
                if (_device.IsExist(Convert.ToUInt32(Common.BlackSharkV2Pro_Dongle_Avnera_VidPid.strVID, 16), Convert.ToUInt32(Common.BlackSharkV2Pro_Dongle_Avnera_VidPid.strPID, 16)) == true)
                {
                    _currentDongle = Common.BlackSharkV2Pro_Dongle_Avnera_VidPid;
                    _devlistener.AddDevice(_currentDongle);
                    _connDongle = OpenAVDev(false);
                    _currentDevSolution = DeviceSolution.Avnera;
                }
                else if (_device.IsExist(Convert.ToUInt32(Common.BlackSharkV2Pro_Dongle_AW_VidPid.strVID, 16), Convert.ToUInt32(Common.BlackSharkV2Pro_Dongle_AW_VidPid.strPID, 16)) == true)
                {
                    _currentDongle = Common.BlackSharkV2Pro_Dongle_AW_VidPid;
                    _devlistener.AddDevice(_currentDongle);
                    _connDongle = OpenAWDev();
                    _currentDevSolution = DeviceSolution.AudioWise;
                }
                else
                {
                    _devlistener.AddDevice(Common.BlackSharkV2Pro_Dongle_Avnera_VidPid);
                    _devlistener.AddDevice(Common.BlackSharkV2Pro_Dongle_AW_VidPid);
                }
            }
            else if (_productName == Resx.StrResource.krakenv3pro)
            {
                // Only the dongle's COM port is opened. The headset identity is stored but not
                // opened on this path.
                _currentDongle = Common.KrakenV3Pro_Dongle_VidPid;
                _currentHeadset = Common.KrakenV3Pro_Headset_VidPid;
                _devlistener.AddDevice(_currentDongle);
                _connDongle = OpenCOMDev();
            }
            else if (_productName == Resx.StrResource.blacksharkv2hyperspeed)
            {
                _currentDongle = Common.BlackSharkV2_HS_Dongle_VidPid;
                _currentHeadset = Common.BlackSharkV2_HS_Headset_VidPid;
                _devlistener.AddDevice(_currentDongle);
                _devlistener.AddDevice(_currentHeadset);
                _currentDevSolution = DeviceSolution.Airoha;
                // The key is written only if the handle opened. Otherwise bStep1 stays false, and
                // Next stays disabled until the dongle arrives again and the write succeeds.
                if (OpenAirohaDevice(true))
                    bStep1 = WriteSirkKeyToDevice(true);
            }
            else if (_productName == Resx.StrResource.krakenv4pro)
            {
                _currentDongle = Common.KrakenV4Pro_Airoha_Dongle_VidPid;
                _currentHeadset = Common.KrakenV4Pro_Airoha_Headset_VidPid;
                _devlistener.AddDevice(_currentDongle);
                _devlistener.AddDevice(_currentHeadset);
                _currentDevSolution = DeviceSolution.Airoha;
                if (OpenAirohaDevice(true))
                    bStep1 = WriteSirkKeyToDevice(true);
            }
            else if (_productName == Resx.StrResource.krakenv4)
            {
                _currentDongle = Common.KrakenV4_Airoha_Dongle_VidPid;
                _currentHeadset = Common.KrakenV4_Airoha_Headset_VidPid;
                _devlistener.AddDevice(_currentDongle);
                _devlistener.AddDevice(_currentHeadset);
                _currentDevSolution = DeviceSolution.Airoha;
                if (OpenAirohaDevice(true))
                    bStep1 = WriteSirkKeyToDevice(true);
            }
            else if (_productName == Resx.StrResource.barracudachromaX)
            {
                _currentDongle = Common.BarracudaChromaX_Airoha_Dongle_VidPid;
                _currentHeadset = Common.BarracudaChromaX_Airoha_Headset_VidPid;
                _devlistener.AddDevice(_currentDongle);
                _devlistener.AddDevice(_currentHeadset);
                _currentDevSolution = DeviceSolution.Airoha;
                if (OpenAirohaDevice(true))
                    bStep1 = WriteSirkKeyToDevice(true);
            }
            else if (_productName == Resx.StrResource.kairaprohyperspeed)
            {
                _currentDevSolution = DeviceSolution.AudioWise;
                _currentDongle = Common.KairaPro_HS_Dongle_AW_VidPid;
                _devlistener.AddDevice(Common.KairaPro_HS_Dongle_AW_VidPid);
                _connDongle = OpenAWDev();
            }
            else if (_productName == Resx.StrResource.blacksharkv3x)
            {
                _currentDongle = Common.BlackSharkV3X_HS_Dongle_VidPid;
                _currentHeadset = Common.BlackSharkV3X_HS_Headset_VidPid;
                _devlistener.AddDevice(_currentDongle);
                _devlistener.AddDevice(_currentHeadset);
                _currentDevSolution = DeviceSolution.Actions;
                // Both handles are opened on page one, and each result serves as both the
                // connection flag and the step tick.
                bStep1 = _connDongle = OpenActionsDevice(true);
                bStep2 = _connHeadset = OpenActionsDevice(false);
            }
            else if (_productName == Resx.StrResource.blacksharkv3x_ps)
            {
                _currentDongle = Common.BlackSharkV3X_HS_PS_Dongle_VidPid;
                _currentHeadset = Common.BlackSharkV3X_HS_PS_Headset_VidPid;
                _devlistener.AddDevice(_currentDongle);
                _devlistener.AddDevice(_currentHeadset);
                _currentDevSolution = DeviceSolution.Actions;
                bStep1 = _connDongle = OpenActionsDevice(true);
                bStep2 = _connHeadset = OpenActionsDevice(false);
            }
            else if (_productName == Resx.StrResource.blacksharkv3x_xbox)
            {
                _currentDongle = Common.BlackSharkV3X_HS_XBOX_Dongle_VidPid;
                _currentHeadset = Common.BlackSharkV3X_HS_XBOX_Headset_VidPid;
                _devlistener.AddDevice(_currentDongle);
                _devlistener.AddDevice(_currentHeadset);
                _currentDevSolution = DeviceSolution.Actions;

                // For this _xbox Actions name, page one shows two steps that both depend on the
                // dongle, so one open result sets three flags.
                _connDongle = bStep1 = bStep2 = OpenActionsDevice(true);
            }
            else if (_productName == Resx.StrResource.blacksharkv3pro)
            {
                _currentDongle = Common.BlackSharkV3Pro_HS_Dongle_VidPid;
                _currentHeadset = Common.BlackSharkV3Pro_HS_Headset_VidPid;
                _devlistener.AddDevice(_currentDongle);
                _devlistener.AddDevice(_currentHeadset);
                _currentDevSolution = DeviceSolution.Airoha;
                if (OpenAirohaDevice(true))
                    bStep1 = WriteSirkKeyToDevice(true);
            }
            else if (_productName == Resx.StrResource.blacksharkv3pro_ps)
            {
                _currentDongle = Common.BlackSharkV3Pro_HS_PS_Dongle_VidPid;
                _currentHeadset = Common.BlackSharkV3Pro_HS_PS_Headset_VidPid;
                _devlistener.AddDevice(_currentDongle);
                _devlistener.AddDevice(_currentHeadset);
                _currentDevSolution = DeviceSolution.Airoha;
                if (OpenAirohaDevice(true))
                    bStep1 = WriteSirkKeyToDevice(true);
            }
            else if (_productName == Resx.StrResource.blacksharkv3pro_xbox)
            {
                _currentDongle = Common.BlackSharkV3Pro_HS_XBOX_Dongle_VidPid;
                _currentHeadset = Common.BlackSharkV3Pro_HS_XBOX_Headset_VidPid;
                _devlistener.AddDevice(_currentDongle);
                _devlistener.AddDevice(_currentHeadset);
                _currentDevSolution = DeviceSolution.Airoha;

                // Page one here only asks for a mode switch, so the step is marked done without
                // opening the device.
                bStep1 = true;
            }
            else if (_productName == Resx.StrResource.blacksharkv3)
            {
                _currentDongle = Common.BlackSharkV3_HS_Dongle_VidPid;
                _currentHeadset = Common.BlackSharkV3_HS_Headset_VidPid;
                _devlistener.AddDevice(_currentDongle);
                _devlistener.AddDevice(_currentHeadset);
                _currentDevSolution = DeviceSolution.Airoha;
                if (OpenAirohaDevice(true))
                    bStep1 = WriteSirkKeyToDevice(true);
            }
            else if (_productName == Resx.StrResource.blacksharkv3_ps)
            {
                _currentDongle = Common.BlackSharkV3_HS_PS_Dongle_VidPid;
                _currentHeadset = Common.BlackSharkV3_HS_PS_Headset_VidPid;
                _devlistener.AddDevice(_currentDongle);
                _devlistener.AddDevice(_currentHeadset);
                _currentDevSolution = DeviceSolution.Airoha;
                if (OpenAirohaDevice(true))
                    bStep1 = WriteSirkKeyToDevice(true);
            }
            else if (_productName == Resx.StrResource.blacksharkv3_xbox)
            {
                _currentDongle = Common.BlackSharkV3_HS_XBOX_Dongle_VidPid;
                _currentHeadset = Common.BlackSharkV3_HS_XBOX_Headset_VidPid;
                _devlistener.AddDevice(_currentDongle);
                _devlistener.AddDevice(_currentHeadset);
                _currentDevSolution = DeviceSolution.Airoha;

                bStep1 = true;
            }
            else if (_productName == Resx.StrResource.krakenkittyv3pro)
            {
                _currentDongle = Common.KrakenKittyV3Pro_Airoha_Dongle_VidPid;
                _currentHeadset = Common.KrakenKittyV3Pro_Airoha_Headset_VidPid;
                _devlistener.AddDevice(_currentDongle);
                _devlistener.AddDevice(_currentHeadset);
                _currentDevSolution = DeviceSolution.Airoha;
                if (OpenAirohaDevice(true))
                    bStep1 = WriteSirkKeyToDevice(true);
            }
            else if (_productName == Resx.StrResource.hammerheadv3hyperspeed)
            {
                _currentDongle = Common.HammerheadV3_HS_Dongle_VidPid;
                _currentHeadset = Common.HammerheadV3_HS_ChargeCase_VidPid;
                _devlistener.AddDevice(_currentDongle);
                _devlistener.AddDevice(_currentHeadset);
                // There is no DeviceSolution entry for this product, so it is handled by name.
                // OnOpenHammerheadV3HS only checks that each side can be opened and closes it
                // again at once.
                _currentDevSolution = DeviceSolution.NULL;

                _connDongle = bStep1 = OnOpenHammerheadV3HS(true);
                _connHeadset = bStep2 = OnOpenHammerheadV3HS(false);
            }

            // Any of these four dongles may be plugged in for any of the three barracuda names.
            // Example: barracuda with BarracudaPro_Dongle_AW_VidPid present gives
            // _is_dongle_updated true, and with Barracuda_Dongle_AW_VidPid it gives false. The
            // generic entry always counts as updated.
            if (_productName == Resx.StrResource.barracudapro ||
                _productName == Resx.StrResource.barracuda ||
                _productName == Resx.StrResource.barracudaX)
            {
                if (_device.IsExist(Convert.ToUInt32(Common.Barracuda_Generic_Dongle_AW_VidPid.strVID, 16), Convert.ToUInt32(Common.Barracuda_Generic_Dongle_AW_VidPid.strPID, 16)) == true)
                {
                    _is_dongle_updated = true;
                    _currentDevSolution = DeviceSolution.AudioWise;
                    _currentDongle = Common.Barracuda_Generic_Dongle_AW_VidPid;
                    _devlistener.AddDevice(Common.Barracuda_Generic_Dongle_AW_VidPid);
                    _connDongle = OpenAWDev();
                }
                else if (_device.IsExist(Convert.ToUInt32(Common.BarracudaPro_Dongle_AW_VidPid.strVID, 16), Convert.ToUInt32(Common.BarracudaPro_Dongle_AW_VidPid.strPID, 16)) == true)
                {
                    _is_dongle_updated = _productName != Resx.StrResource.barracudapro;
                    _currentDevSolution = DeviceSolution.AudioWise;
                    _currentDongle = Common.BarracudaPro_Dongle_AW_VidPid;
                    _devlistener.AddDevice(Common.BarracudaPro_Dongle_AW_VidPid);
                    _connDongle = OpenAWDev();
                }
                else if (_device.IsExist(Convert.ToUInt32(Common.Barracuda_Dongle_AW_VidPid.strVID, 16), Convert.ToUInt32(Common.Barracuda_Dongle_AW_VidPid.strPID, 16)) == true)
                {
                    _is_dongle_updated = _productName != Resx.StrResource.barracuda;
                    _currentDevSolution = DeviceSolution.AudioWise;
                    _currentDongle = Common.Barracuda_Dongle_AW_VidPid;
                    _devlistener.AddDevice(Common.Barracuda_Dongle_AW_VidPid);
                    _connDongle = OpenAWDev();
                }
                else if (_device.IsExist(Convert.ToUInt32(Common.BarracudaX_BT_Dongle_AW_VidPid.strVID, 16), Convert.ToUInt32(Common.BarracudaX_BT_Dongle_AW_VidPid.strPID, 16)) == true)
                {
                    _is_dongle_updated = _productName != Resx.StrResource.barracudaX;
                    _currentDevSolution = DeviceSolution.AudioWise;
                    _currentDongle = Common.BarracudaX_BT_Dongle_AW_VidPid;
                    _devlistener.AddDevice(Common.BarracudaX_BT_Dongle_AW_VidPid);
                    _connDongle = OpenAWDev();
                }
                else
                {
                    _devlistener.AddDevice(Common.Barracuda_Generic_Dongle_AW_VidPid);
                    _devlistener.AddDevice(Common.BarracudaPro_Dongle_AW_VidPid);
                    _devlistener.AddDevice(Common.Barracuda_Dongle_AW_VidPid);
                    _devlistener.AddDevice(Common.BarracudaX_BT_Dongle_AW_VidPid);
                }
            }

            // Generic and cross-product AudioWise dongles. The first present entry wins in the
            // order below. The two AW_2024 generic entries always count as updated, and the others
            // count as updated only when they are not the product's own.
            if (_productName == Resx.StrResource.kairaforps || _productName == Resx.StrResource.kairaproforps || _productName == Resx.StrResource.kaira_hs_xbox ||
                _productName == Resx.StrResource.blacksharkv2props || _productName == Resx.StrResource.blacksharkv2proxbox ||
                _productName == Resx.StrResource.hammerheadhs_ps5 || _productName == Resx.StrResource.hammerheadhs_xbox || _productName == Resx.StrResource.hammerhead_pro_hs ||
                _productName == Resx.StrResource.hammerheadhsmeta || _productName == Resx.StrResource.barracudaX || _productName == Resx.StrResource.barracudapro || _productName == Resx.StrResource.barracuda)
            {
                if (_device.IsExist(Convert.ToUInt32(Common.AW_2024_Generic_Dongle_VidPid.strVID, 16), Convert.ToUInt32(Common.AW_2024_Generic_Dongle_VidPid.strPID, 16)) == true)
                {
                    _is_dongle_updated = true;
                    _currentDevSolution = DeviceSolution.AudioWise;
                    _currentDongle = Common.AW_2024_Generic_Dongle_VidPid;
                    _devlistener.AddDevice(Common.AW_2024_Generic_Dongle_VidPid);
                    _connDongle = OpenAWDev();
                }
                else if (_device.IsExist(Convert.ToUInt32(Common.AW_2024_Generic_Dongle_VidPid_Correct.strVID, 16), Convert.ToUInt32(Common.AW_2024_Generic_Dongle_VidPid_Correct.strPID, 16)) == true)
                {
                    _is_dongle_updated = true;
                    _currentDevSolution = DeviceSolution.AudioWise;
                    _currentDongle = Common.AW_2024_Generic_Dongle_VidPid_Correct;
                    _devlistener.AddDevice(Common.AW_2024_Generic_Dongle_VidPid_Correct);
                    _connDongle = OpenAWDev();
                }
                else if (_device.IsExist(Convert.ToUInt32(Common.KairaForPS_Dongle_AW_VidPid.strVID, 16), Convert.ToUInt32(Common.KairaForPS_Dongle_AW_VidPid.strPID, 16)) == true)
                {
                    _is_dongle_updated = _productName != Resx.StrResource.kairaforps;
                    _currentDevSolution = DeviceSolution.AudioWise;
                    _currentDongle = Common.KairaForPS_Dongle_AW_VidPid;
                    _devlistener.AddDevice(Common.KairaForPS_Dongle_AW_VidPid);
                    _connDongle = OpenAWDev();
                }
                else if (_device.IsExist(Convert.ToUInt32(Common.KairaProForPS_Dongle_AW_VidPid.strVID, 16), Convert.ToUInt32(Common.KairaProForPS_Dongle_AW_VidPid.strPID, 16)) == true)
                {
                    _is_dongle_updated = _productName != Resx.StrResource.kairaproforps;
                    _currentDevSolution = DeviceSolution.AudioWise;
                    _currentDongle = Common.KairaProForPS_Dongle_AW_VidPid;
                    _devlistener.AddDevice(Common.KairaProForPS_Dongle_AW_VidPid);
                    _connDongle = OpenAWDev();
                }
                else if (_device.IsExist(Convert.ToUInt32(Common.Kaira_HS_XBOX_Dongle_AW_VidPid.strVID, 16), Convert.ToUInt32(Common.Kaira_HS_XBOX_Dongle_AW_VidPid.strPID, 16)) == true)
                {
                    _is_dongle_updated = _productName != Resx.StrResource.kaira_hs_xbox;
                    _currentDevSolution = DeviceSolution.AudioWise;
                    _currentDongle = Common.Kaira_HS_XBOX_Dongle_AW_VidPid;
                    _devlistener.AddDevice(Common.Kaira_HS_XBOX_Dongle_AW_VidPid);
                    _connDongle = OpenAWDev();
                }
                else if (_device.IsExist(Convert.ToUInt32(Common.BlackSharkV2Pro_PS_Dongle_AW_VidPid.strVID, 16), Convert.ToUInt32(Common.BlackSharkV2Pro_PS_Dongle_AW_VidPid.strPID, 16)) == true)
                {
                    _is_dongle_updated = _productName != Resx.StrResource.blacksharkv2props;
                    _currentDevSolution = DeviceSolution.AudioWise;
                    _currentDongle = Common.BlackSharkV2Pro_PS_Dongle_AW_VidPid;
                    _devlistener.AddDevice(Common.BlackSharkV2Pro_PS_Dongle_AW_VidPid);
                    _connDongle = OpenAWDev();
                }
                else if (_device.IsExist(Convert.ToUInt32(Common.BlackSharkV2Pro_XBOX_Dongle_AW_VidPid.strVID, 16), Convert.ToUInt32(Common.BlackSharkV2Pro_XBOX_Dongle_AW_VidPid.strPID, 16)) == true)
                {
                    _is_dongle_updated = _productName != Resx.StrResource.blacksharkv2proxbox;
                    _currentDevSolution = DeviceSolution.AudioWise;
                    _currentDongle = Common.BlackSharkV2Pro_XBOX_Dongle_AW_VidPid;
                    _devlistener.AddDevice(Common.BlackSharkV2Pro_XBOX_Dongle_AW_VidPid);
                    _connDongle = OpenAWDev();
                }
                else if (_device.IsExist(Convert.ToUInt32(Common.Hammerhead_HS_PS5_Dongle_AW_VidPid.strVID, 16), Convert.ToUInt32(Common.Hammerhead_HS_PS5_Dongle_AW_VidPid.strPID, 16)) == true)
                {
                    _is_dongle_updated = _productName != Resx.StrResource.hammerheadhs_ps5;
                    _currentDevSolution = DeviceSolution.AudioWise;
                    _currentDongle = Common.Hammerhead_HS_PS5_Dongle_AW_VidPid;
                    _devlistener.AddDevice(Common.Hammerhead_HS_PS5_Dongle_AW_VidPid);
                    _connDongle = OpenAWDev();
                }
                else if (_device.IsExist(Convert.ToUInt32(Common.Hammerhead_HS_XBOX_Dongle_AW_VidPid.strVID, 16), Convert.ToUInt32(Common.Hammerhead_HS_XBOX_Dongle_AW_VidPid.strPID, 16)) == true)
                {
                    _is_dongle_updated = _productName != Resx.StrResource.hammerheadhs_xbox;
                    _currentDevSolution = DeviceSolution.AudioWise;
                    _currentDongle = Common.Hammerhead_HS_XBOX_Dongle_AW_VidPid;
                    _devlistener.AddDevice(Common.Hammerhead_HS_XBOX_Dongle_AW_VidPid);
                    _connDongle = OpenAWDev();
                }
                else if (_device.IsExist(Convert.ToUInt32(Common.Hammerhead_Pro_HS_Dongle_AW_VidPid.strVID, 16), Convert.ToUInt32(Common.Hammerhead_Pro_HS_Dongle_AW_VidPid.strPID, 16)) == true)
                {
                    _is_dongle_updated = _productName != Resx.StrResource.hammerhead_pro_hs;
                    _currentDevSolution = DeviceSolution.AudioWise;
                    _currentDongle = Common.Hammerhead_Pro_HS_Dongle_AW_VidPid;
                    _devlistener.AddDevice(Common.Hammerhead_Pro_HS_Dongle_AW_VidPid);
                    _connDongle = OpenAWDev();
                }
                else if (_device.IsExist(Convert.ToUInt32(Common.Hammerhead_HS_Meta_Dongle_AW_VidPid.strVID, 16), Convert.ToUInt32(Common.Hammerhead_HS_Meta_Dongle_AW_VidPid.strPID, 16)) == true)
                {
                    _is_dongle_updated = _productName != Resx.StrResource.hammerheadhsmeta;
                    _currentDevSolution = DeviceSolution.AudioWise;
                    _currentDongle = Common.Hammerhead_HS_Meta_Dongle_AW_VidPid;
                    _devlistener.AddDevice(Common.Hammerhead_HS_Meta_Dongle_AW_VidPid);
                    _connDongle = OpenAWDev();
                }
                else if (_device.IsExist(Convert.ToUInt32(Common.BarracudaX_BT_Dongle_AW_RP_VidPid.strVID, 16), Convert.ToUInt32(Common.BarracudaX_BT_Dongle_AW_RP_VidPid.strPID, 16)) == true)
                {
                    _is_dongle_updated = _productName != Resx.StrResource.barracudaX;
                    _currentDongle = Common.BarracudaX_BT_Dongle_AW_RP_VidPid;
                    _currentDevSolution = DeviceSolution.AudioWise;
                    _devlistener.AddDevice(Common.BarracudaX_BT_Dongle_AW_RP_VidPid);
                    _connDongle = OpenAWDev();
                }
                else if (_device.IsExist(Convert.ToUInt32(Common.BarracudaPro_2025_AW_Dongle_VidPid.strVID, 16), Convert.ToUInt32(Common.BarracudaPro_2025_AW_Dongle_VidPid.strPID, 16)) == true)
                {
                    _is_dongle_updated = _productName != Resx.StrResource.barracudapro;
                    _currentDongle = Common.BarracudaPro_2025_AW_Dongle_VidPid;
                    _currentDevSolution = DeviceSolution.AudioWise;
                    _devlistener.AddDevice(Common.BarracudaPro_2025_AW_Dongle_VidPid);
                    _connDongle = OpenAWDev();
                }
                else if (_device.IsExist(Convert.ToUInt32(Common.Barracuda_2025_AW_Dongle_VidPid.strVID, 16), Convert.ToUInt32(Common.Barracuda_2025_AW_Dongle_VidPid.strPID, 16)) == true)
                {
                    _is_dongle_updated = _productName != Resx.StrResource.barracuda;
                    _currentDongle = Common.Barracuda_2025_AW_Dongle_VidPid;
                    _currentDevSolution = DeviceSolution.AudioWise;
                    _devlistener.AddDevice(Common.Barracuda_2025_AW_Dongle_VidPid);
                    _connDongle = OpenAWDev();
                }
                else
                {
                    // Nothing present: every candidate is watched so that the arrival decides the
                    // dongle and the updated flag.
                    _devlistener.AddDevice(Common.AW_2024_Generic_Dongle_VidPid);
                    _devlistener.AddDevice(Common.AW_2024_Generic_Dongle_VidPid_Correct);
                    _devlistener.AddDevice(Common.KairaForPS_Dongle_AW_VidPid);
                    _devlistener.AddDevice(Common.KairaProForPS_Dongle_AW_VidPid);
                    _devlistener.AddDevice(Common.Kaira_HS_XBOX_Dongle_AW_VidPid);
                    _devlistener.AddDevice(Common.BlackSharkV2Pro_PS_Dongle_AW_VidPid);
                    _devlistener.AddDevice(Common.BlackSharkV2Pro_XBOX_Dongle_AW_VidPid);
                    _devlistener.AddDevice(Common.Hammerhead_HS_PS5_Dongle_AW_VidPid);
                    _devlistener.AddDevice(Common.Hammerhead_HS_XBOX_Dongle_AW_VidPid);
                    _devlistener.AddDevice(Common.Hammerhead_Pro_HS_Dongle_AW_VidPid);
                    _devlistener.AddDevice(Common.Hammerhead_HS_Meta_Dongle_AW_VidPid);
                    _devlistener.AddDevice(Common.BarracudaX_BT_Dongle_AW_RP_VidPid);
                    _devlistener.AddDevice(Common.BarracudaPro_2025_AW_Dongle_VidPid);
                    _devlistener.AddDevice(Common.Barracuda_2025_AW_Dongle_VidPid);
                }
            }

            // Refreshes the page after the probe. UpdateUI posts to the dispatcher because this
            // method runs off the UI thread.
            UpdateUI();
        }

        /// <summary>
        /// Maps page flags and back-end flags to step ticks and the Pair/Next button, always
        /// posting to the dispatcher so that worker threads may call it. Branches are tested in
        /// order: page one (_needPage2), the Airoha _xbox headset page, the replug page, then by
        /// back-end for pages two and three. Only the first matching branch runs.
        /// </summary>
        void UpdateUI()
        {
            App.Current.Dispatcher.InvokeAsync(() =>
            {
                // On page one the button reads Next, unless a branch below changes it.
                if (_needPage2)
                {
                    btn_Pair.Content = Resx.StrResource.next;
                    if (_currentDevSolution == DeviceSolution.Airoha)
                    {
                        // For the two _xbox Airoha names page one is a single instruction, so Next
                        // is enabled at once.
                        if (_productName == Resx.StrResource.blacksharkv3pro_xbox || _productName == Resx.StrResource.blacksharkv3_xbox)
                        {
                            uc_step1.StepComplete = bStep1;
                            btn_Pair.IsEnabled = true;
                        }
                        else
                        {
                            uc_step1.StepComplete = bStep1;
                            uc_step2.StepComplete = bStep2;

                            // Next needs both the dongle key written (bStep1) and the dongle
                            // unplugged (bStep2).
                            btn_Pair.IsEnabled = bStep1 && bStep2;
                        }
                    }
                    else if (_currentDevSolution == DeviceSolution.Actions)
                    {
                        // Only the _xbox Actions name reaches here with _needPage2 set. Both ticks
                        // follow the dongle handle.
                        uc_step1.StepComplete = bStep1 = _connDongle;
                        uc_step2.StepComplete = bStep2 = _connDongle;

                        btn_Pair.IsEnabled = _connDongle;
                    }
                    else if (_currentDevSolution == DeviceSolution.NULL && _productName == Resx.StrResource.hammerheadv3hyperspeed)
                    {
                        // This product pairs from page one, so the label is Pair and both sides
                        // must have opened.
                        btn_Pair.Content = Resx.StrResource.pair;
                        uc_step1.StepComplete = bStep1 = _connDongle;
                        uc_step2.StepComplete = bStep2 = _connHeadset;

                        btn_Pair.IsEnabled = _connDongle && _connHeadset;
                    }
                    else
                    {
                        // Other back-ends need only the dongle on page one, because the headset is
                        // found on page two.
                        btn_Pair.IsEnabled = _connDongle;
                    }
                }
                else if (_on_airoha_xbox_page3)
                {
                    // Airoha headset page: for the _xbox pair the ticks are headset key written
                    // (bStep4) and headset unplugged (bStep5), and other Airoha names use bStep3
                    // and bStep4.
                    if (_currentDevSolution == DeviceSolution.Airoha)
                    {
                        if (_productName == Resx.StrResource.blacksharkv3pro_xbox || _productName == Resx.StrResource.blacksharkv3_xbox)
                        {
                            btn_Pair.Content = Resx.StrResource.next;
                            uc_step1.StepComplete = bStep4;
                            uc_step2.StepComplete = bStep5;

                            btn_Pair.IsEnabled = bStep4 && bStep5;
                        }
                        else
                        {
                            btn_Pair.Content = Resx.StrResource.pair;
                            uc_step1.StepComplete = bStep3;
                            uc_step2.StepComplete = bStep4;

                            btn_Pair.IsEnabled = bStep3 && bStep4;
                        }
                    }
                    else
                    {
                        // In the non-Airoha case bStep5 and bStep6 are refreshed from the open
                        // states, and Pair needs both devices.
                        btn_Pair.Content = Resx.StrResource.pair;
                        uc_step1.StepComplete = bStep5 = _connDongle;
                        uc_step2.StepComplete = bStep6 = _connHeadset;

                        btn_Pair.IsEnabled = _connDongle && _connHeadset;
                    }
                }
                else if (Common._is_replug_dongle_page == true)
                {
                    // The replug page waits only for the generic dongle to reopen.
                    btn_Pair.IsEnabled = _connDongle;
                }
                else if (_currentDevSolution == DeviceSolution.Avnera)
                {
                    // Pages two of Avnera and AudioWise need both sides. For AudioWise,
                    // _connHeadset comes from an accepted scan result, not from an opened handle.
                    btn_Pair.IsEnabled = _connDongle && _connHeadset;
                }
                else if (_currentDevSolution == DeviceSolution.AudioWise)
                {
                    btn_Pair.IsEnabled = _connDongle && _connHeadset;
                }
                else if (_currentDevSolution == DeviceSolution.SerialPort)
                {
                    // The serial back-end pairs from page one with only the COM port open.
                    btn_Pair.IsEnabled = _connDongle;
                }
                else if (_currentDevSolution == DeviceSolution.Airoha)
                {
                    // Airoha page two: headset key written and headset unplugged. For the _xbox
                    // pair it is the dongle key and dongle unplug instead (bStep2, bStep3).
                    if (_onPage2 == true)
                    {
                        if (_productName == Resx.StrResource.blacksharkv3pro_xbox || _productName == Resx.StrResource.blacksharkv3_xbox)
                        {
                            btn_Pair.Content = Resx.StrResource.next;
                            uc_step1.StepComplete = bStep2;
                            uc_step2.StepComplete = bStep3;

                            btn_Pair.IsEnabled = bStep2 && bStep3;
                        }
                        else
                        {
                            btn_Pair.Content = Resx.StrResource.pair;
                            uc_step1.StepComplete = bStep3;
                            uc_step2.StepComplete = bStep4;

                            btn_Pair.IsEnabled = bStep3 && bStep4;
                        }
                    }
                    else if (_onPage3 == true)
                    {
                        // A timeout from CheckDeviceConnection ends the wizard with a failure
                        // window. Otherwise the page waits for the reopen tick and the link tick.
                        if (isPairingTimeOut)
                        {
                            Congratulation win_content2 = new Congratulation(_productName, false);
                            win_content2.Show();
                            this.Close();
                        }
                        else if (_productName == Resx.StrResource.blacksharkv3pro_xbox || _productName == Resx.StrResource.blacksharkv3_xbox)
                        {
                            btn_Pair.Content = Resx.StrResource.next;
                            uc_step1.StepComplete = bStep6;
                            uc_step2.StepComplete = bStep7;

                            btn_Pair.IsEnabled = bStep6 && bStep7;
                        }
                        else
                        {
                            btn_Pair.Content = Resx.StrResource.next;
                            uc_step1.StepComplete = bStep5;
                            uc_step2.StepComplete = bStep6;

                            btn_Pair.IsEnabled = bStep5 && bStep6;
                        }
                    }
                }
                else if (_currentDevSolution == DeviceSolution.Actions)
                {
                    // Actions pages after page one. The _xbox name shows only the headset step on
                    // panelStep3, and the others show dongle and headset.
                    if (_productName == Resx.StrResource.blacksharkv3x_xbox)
                    {
                        btn_Pair.Content = Resx.StrResource.pair;
                        uc_step3.StepComplete = bStep3 = _connHeadset;

                        btn_Pair.IsEnabled = _connHeadset;
                    }
                    else
                    {
                        btn_Pair.Content = Resx.StrResource.pair;
                        uc_step1.StepComplete = bStep1 = _connDongle;
                        uc_step2.StepComplete = bStep2 = _connHeadset;

                        btn_Pair.IsEnabled = _connDongle && _connHeadset;
                    }
                }
                else if (_currentDevSolution == DeviceSolution.NULL && _productName == Resx.StrResource.hammerheadv3hyperspeed)
                {
                    // On this product's page two, Next waits for the wireless-link result stored
                    // in bStep3 by Page2CheckDev.
                    btn_Pair.Content = Resx.StrResource.next;
                    uc_step3.StepComplete = bStep3;

                    btn_Pair.IsEnabled = bStep3;
                }
            });
        }

        /// <summary>
        /// Stops device watching and the page-three poll, then releases what the current back-end
        /// holds: the AudioWise session, the serial port, the single Airoha handle, or both Actions
        /// handles.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);

            _devlistener.RemoveAll();
            _devlistener.RaiseDeviceEvent -= HandleDeviceListenerEvent;
            // CancelAsync only sets CancellationPending. The poll loop sees it at the start of its
            // next pass.
            _checkSimoneSeriesWorker.CancelAsync();
            if (_currentDevSolution == DeviceSolution.AudioWise)
            {
                CloseAWDev();
            }
            else if (_currentDevSolution == DeviceSolution.SerialPort)
            {
                CloseCOM();
            }
            else if (_currentDevSolution == DeviceSolution.Airoha && mAirohaHandle != IntPtr.Zero)
            {
                AirohaCommandLib.CloseDevice(mAirohaHandle);
            }
            else if (_currentDevSolution == DeviceSolution.Actions)
            {
                if (mActDongleHandle != IntPtr.Zero)
                    ActionsCommandLib.CloseDevice(mActDongleHandle);
                if (mActHeadsetHandle != IntPtr.Zero)
                    ActionsCommandLib.CloseDevice(mActHeadsetHandle);
            }
        }

        /// <summary>
        /// Once the handle exists, hooks WindowProc into the window's message stream and starts the
        /// listener with that handle.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);

            HwndSource source = PresentationSource.FromVisual(this) as HwndSource;
            if (source != null)
            {
                source.AddHook(new HwndSourceHook(WindowProc));
            }

            // Detaching before attaching prevents a second subscription when
            // OnRePlugDonglePageConfig has already attached the handler.
            _devlistener.RaiseDeviceEvent -= HandleDeviceListenerEvent;
            _devlistener.RaiseDeviceEvent += HandleDeviceListenerEvent;
            _devlistener.Start(new WindowInteropHelper(this).Handle);
        }

        /// <summary>
        /// Passes every message to the listener, which may set handled. The return value of zero is
        /// used only when handled ends up true.
        /// </summary>
        protected virtual IntPtr WindowProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            _devlistener.Process(hwnd, msg, wParam, lParam, ref handled);

            return IntPtr.Zero;
        }

        /// <summary>
        /// Reacts to plug and unplug events for watched devices. On arrival it classifies the
        /// VID/PID into a back-end, recomputes _is_dongle_updated, and reopens whichever of
        /// _currentDongle or _currentHeadset matches. On removal it turns unplug steps into ticks
        /// or clears the open flags. UpdateUI runs at the end in every case except the early
        /// return.
        /// </summary>
        void HandleDeviceListenerEvent(object sender, DeviceListenerEvent e)
        {
            // OnHammerheadV3HyperSpeedPairing reopens dongle and case itself, which fires events.
            // Those events are ignored until it clears the flag.
            if (_productName == Resx.StrResource.hammerheadv3hyperspeed && _isHammerheadV3HSPairingStarted == true)
                return;

            if (e.IsConnected() == true)
            {
                // Gives a newly plugged device one second before any open is attempted.
                Thread.Sleep(1000);
                // Only dongle VID/PIDs are classified here. A headset arrival or an unlisted entry
                // leaves the back-end as it was.
                if (e.GetVidPid() == Common.BarracudaX_Dongle_Avnera_VidPid)
                {
                    _currentDevSolution = DeviceSolution.Avnera;
                    _currentDongle = e.GetVidPid();
                }
                else if (e.GetVidPid() == Common.BarracudaX_Dongle_AW_VidPid ||
                    e.GetVidPid() == Common.BarracudaX_BT_Dongle_AW_VidPid ||

                    e.GetVidPid() == Common.Barracuda_Generic_Dongle_AW_VidPid ||
                    e.GetVidPid() == Common.BarracudaPro_Dongle_AW_VidPid ||
                    e.GetVidPid() == Common.Barracuda_Dongle_AW_VidPid ||
                    e.GetVidPid() == Common.Hammerhead_HS_PS5_Dongle_AW_VidPid ||
                    e.GetVidPid() == Common.Hammerhead_HS_XBOX_Dongle_AW_VidPid ||
                    e.GetVidPid() == Common.KairaPro_HS_Dongle_AW_VidPid ||
                    e.GetVidPid() == Common.Hammerhead_Pro_HS_Dongle_AW_VidPid ||
                    e.GetVidPid() == Common.BarracudaX_BT_Dongle_AW_RP_VidPid ||
                    e.GetVidPid() == Common.BlackSharkV2Pro_Dongle_AW_VidPid ||
                    e.GetVidPid() == Common.BlackSharkV2Pro_PS_Dongle_AW_VidPid ||
                    e.GetVidPid() == Common.BlackSharkV2Pro_XBOX_Dongle_AW_VidPid ||
                    e.GetVidPid() == Common.AW_2024_Generic_Dongle_VidPid ||
                    e.GetVidPid() == Common.Hammerhead_HS_Meta_Dongle_AW_VidPid ||
                    e.GetVidPid() == Common.Kaira_HS_XBOX_Dongle_AW_VidPid || 
                    e.GetVidPid() == Common.BarracudaPro_2025_AW_Dongle_VidPid ||
                    e.GetVidPid() == Common.Barracuda_2025_AW_Dongle_VidPid ||
                    e.GetVidPid() == Common.AW_2024_Generic_Dongle_VidPid_Correct)
                {
                    _currentDevSolution = DeviceSolution.AudioWise;
                    _currentDongle = e.GetVidPid();
                }
                else if (e.GetVidPid() == Common.BlackSharkV2Pro_Dongle_Avnera_VidPid)
                {
                    _currentDevSolution = DeviceSolution.Avnera;
                    _currentDongle = e.GetVidPid();
                }

                // Same updated-dongle rules as CheckDevWorker, so that a dongle plugged in later
                // gives the same flag as one present at start.
                if (_productName == Resx.StrResource.barracudapro ||
                    _productName == Resx.StrResource.barracuda ||
                    _productName == Resx.StrResource.barracudaX)
                {
                    if (e.GetVidPid() == Common.Barracuda_Generic_Dongle_AW_VidPid)
                    {
                        _is_dongle_updated = true;
                    }
                    else if (e.GetVidPid() == Common.BarracudaPro_Dongle_AW_VidPid)
                    {
                        _is_dongle_updated = _productName != Resx.StrResource.barracudapro;
                    }
                    else if (e.GetVidPid() == Common.Barracuda_Dongle_AW_VidPid)
                    {
                        _is_dongle_updated = _productName != Resx.StrResource.barracuda;
                    }
                    else if (e.GetVidPid() == Common.BarracudaX_BT_Dongle_AW_VidPid)
                    {
                        _is_dongle_updated = _productName != Resx.StrResource.barracudaX;
                    }
                }

                // Skipped on the replug page, where Btn_Pair_Click sets _is_dongle_updated itself
                // when leaving it.
                if (Common._is_replug_dongle_page == false)
                {
                    if (_productName == Resx.StrResource.kairaforps ||
                        _productName == Resx.StrResource.kairaproforps ||
                        _productName == Resx.StrResource.kaira_hs_xbox ||
                        _productName == Resx.StrResource.blacksharkv2props ||
                        _productName == Resx.StrResource.blacksharkv2proxbox ||
                        _productName == Resx.StrResource.hammerheadhs_ps5 ||
                        _productName == Resx.StrResource.hammerheadhs_xbox ||
                        _productName == Resx.StrResource.hammerhead_pro_hs ||
                        _productName == Resx.StrResource.hammerheadhsmeta ||
                        _productName == Resx.StrResource.barracudaX ||
                        _productName == Resx.StrResource.barracudapro ||
                        _productName == Resx.StrResource.barracuda)
                    {
                        if (e.GetVidPid() == Common.AW_2024_Generic_Dongle_VidPid || e.GetVidPid() == Common.AW_2024_Generic_Dongle_VidPid_Correct)
                        {
                            _is_dongle_updated = true;
                        }
                        else if (e.GetVidPid() == Common.KairaForPS_Dongle_AW_VidPid)
                        {
                            _is_dongle_updated = _productName != Resx.StrResource.kairaforps;
                        }
                        else if (e.GetVidPid() == Common.KairaProForPS_Dongle_AW_VidPid)
                        {
                            _is_dongle_updated = _productName != Resx.StrResource.kairaproforps;
                        }
                        else if (e.GetVidPid() == Common.Kaira_HS_XBOX_Dongle_AW_VidPid)
                        {
                            _is_dongle_updated = _productName != Resx.StrResource.kaira_hs_xbox;
                        }
                        else if (e.GetVidPid() == Common.BlackSharkV2Pro_PS_Dongle_AW_VidPid)
                        {
                            _is_dongle_updated = _productName != Resx.StrResource.blacksharkv2props;
                        }
                        else if (e.GetVidPid() == Common.BlackSharkV2Pro_XBOX_Dongle_AW_VidPid)
                        {
                            _is_dongle_updated = _productName != Resx.StrResource.blacksharkv2proxbox;
                        }
                        else if (e.GetVidPid() == Common.Hammerhead_HS_PS5_Dongle_AW_VidPid)
                        {
                            _is_dongle_updated = _productName != Resx.StrResource.hammerheadhs_ps5;
                        }
                        else if (e.GetVidPid() == Common.Hammerhead_HS_XBOX_Dongle_AW_VidPid)
                        {
                            _is_dongle_updated = _productName != Resx.StrResource.hammerheadhs_xbox;
                        }
                        else if (e.GetVidPid() == Common.Hammerhead_Pro_HS_Dongle_AW_VidPid)
                        {
                            _is_dongle_updated = _productName != Resx.StrResource.hammerhead_pro_hs;
                        }
                        else if (e.GetVidPid() == Common.Hammerhead_HS_Meta_Dongle_AW_VidPid)
                        {
                            _is_dongle_updated = _productName != Resx.StrResource.hammerheadhsmeta;
                        }
                        else if (e.GetVidPid() == Common.BarracudaX_BT_Dongle_AW_RP_VidPid)
                        {
                            _is_dongle_updated = _productName != Resx.StrResource.barracudaX;
                        }
                        else if (e.GetVidPid() == Common.BarracudaPro_2025_AW_Dongle_VidPid)
                        {
                            _is_dongle_updated = _productName != Resx.StrResource.barracudapro;
                        }
                        else if (e.GetVidPid() == Common.Barracuda_2025_AW_Dongle_VidPid)
                        {
                            _is_dongle_updated = _productName != Resx.StrResource.barracuda;
                        }
                    }
                }

                // Classified dongles were just made _currentDongle, so they match here. Other
                // events reopen a device only when they equal a stored identity.
                if (_currentDongle == e.GetVidPid())
                {
                    if (_currentDevSolution == DeviceSolution.Avnera)
                    {
                        _connDongle = OpenAVDev(false);
                    }
                    else if (_currentDevSolution == DeviceSolution.AudioWise)
                    {
                        _connDongle = OpenAWDev();
                    }
                    else if (_currentDevSolution == DeviceSolution.SerialPort)
                    {
                        _connDongle = OpenCOMDev();
                    }
                    else if (_currentDevSolution == DeviceSolution.Airoha)
                    {
                        if (_productName == Resx.StrResource.blacksharkv3pro_xbox || _productName == Resx.StrResource.blacksharkv3_xbox)
                        {
                            // For the _xbox Airoha pair the dongle key is written on page two. For
                            // the other Airoha names it is written only while page one is showing.
                            if (_onPage2 && OpenAirohaDevice(true))
                                bStep2 = WriteSirkKeyToDevice(true);
                        }
                        else if (_needPage2 && OpenAirohaDevice(true))
                            bStep1 = WriteSirkKeyToDevice(true);

                        // The dongle is back on the last page: tick the reopen step and start a
                        // fresh 120-second link poll on a new thread.
                        if (_onPage3 == true && OpenAirohaDevice(true))
                        {
                            if (_productName == Resx.StrResource.blacksharkv3pro_xbox || _productName == Resx.StrResource.blacksharkv3_xbox)
                                bStep6 = true;
                            else
                                bStep5 = true;

                            dt_start = DateTime.Now;
                            Thread thread = new Thread(() =>
                            {
                                CheckDeviceConnection();
                            });
                            thread.Start();
                        }
                    }
                    else if (_currentDevSolution == DeviceSolution.Actions)
                    {
                        _connDongle = OpenActionsDevice(true);
                    }
                    else if (_currentDevSolution == DeviceSolution.NULL && _productName == Resx.StrResource.hammerheadv3hyperspeed)
                    {
                        // Short pause before the probe open, which closes the handle again
                        // straight away.
                        Thread.Sleep(300);
                        _connDongle = OnOpenHammerheadV3HS(true);
                    }
                }
                else if (_currentHeadset == e.GetVidPid())
                {
                    if (_currentDevSolution == DeviceSolution.Avnera)
                    {
                        _connHeadset = OpenAVDev(true);
                    }
                    else if (_currentDevSolution == DeviceSolution.Airoha)
                    {
                        // A headset arrival writes the same UUID to it. The _xbox pair records the
                        // result one step later.
                        if (OpenAirohaDevice(false))
                        {
                            if (_productName == Resx.StrResource.blacksharkv3pro_xbox || _productName == Resx.StrResource.blacksharkv3_xbox)
                                bStep4 = WriteSirkKeyToDevice(false);
                            else
                                bStep3 = WriteSirkKeyToDevice(false);
                        }
                    }
                    else if (_currentDevSolution == DeviceSolution.Actions)
                    {
                        _connHeadset = OpenActionsDevice(false);
                    }
                    else if (_currentDevSolution == DeviceSolution.NULL && _productName == Resx.StrResource.hammerheadv3hyperspeed)
                    {
                        Thread.Sleep(300);
                        _connHeadset = OnOpenHammerheadV3HS(false);
                    }
                }
            }
            else
            {
                // Any removal clears the install prompt posted by CheckTheNewDongleOfMabelT1T2.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    textSynapse4Recommand.Content = string.Empty;
                }));

                // For the non-_xbox Airoha names an unplug counts as a step only after the
                // preceding key write succeeded. For example, a dongle removal with bStep1 true
                // sets bStep2, and a headset removal with bStep3 true sets bStep4.
                if (_productName == Resx.StrResource.blacksharkv2hyperspeed ||
                    _productName == Resx.StrResource.krakenv4pro ||
                    _productName == Resx.StrResource.krakenv4 ||
                    _productName == Resx.StrResource.barracudachromaX ||
                    _productName == Resx.StrResource.blacksharkv3pro ||
                    _productName == Resx.StrResource.blacksharkv3pro_ps ||
                    _productName == Resx.StrResource.blacksharkv3 ||
                    _productName == Resx.StrResource.blacksharkv3_ps ||
                    _productName == Resx.StrResource.krakenkittyv3pro)
                {
                    if (_currentDongle == e.GetVidPid())
                    {
                        if (_needPage2 && bStep1)
                        {
                            bStep2 = true;
                        }
                    }
                    else if (_currentHeadset == e.GetVidPid())
                    {
                        if (bStep3)
                        {
                            bStep4 = true;
                        }
                    }
                }
                else if (_productName == Resx.StrResource.blacksharkv3pro_xbox || _productName == Resx.StrResource.blacksharkv3_xbox)
                {
                    // For the _xbox Airoha pair a dongle unplug counts only on page two after
                    // bStep2, and a headset unplug only after bStep4.
                    if (_currentDongle == e.GetVidPid())
                    {
                        if (_onPage2 && bStep2)
                        {
                            bStep3 = true;
                        }
                    }
                    else if (_currentHeadset == e.GetVidPid())
                    {
                        if (bStep4)
                        {
                            bStep5 = true;
                        }
                    }
                }
                else if (_currentDongle == e.GetVidPid())
                {
                    // For other products a removal clears the open flag. This disables the button
                    // and ends AvneraPairing's loops.
                    _connDongle = false;
                }
                else if (_currentHeadset == e.GetVidPid())
                {
                    _connHeadset = false;
                }
            }

            UpdateUI();
        }

        /// <summary>
        /// Tries up to five times to open the Avnera dongle or headset through _device, waiting 500
        /// ms before each try, so about 2.5 s at most. It returns true on the first non-zero
        /// handle. _device keeps that handle for the later calls in AvneraPairing.
        /// </summary>
        bool OpenAVDev(bool isHeadset)
        {
            int tryCounter = 5;

            while (tryCounter > 0)
            {
                Thread.Sleep(500);
                tryCounter--;

                if (isHeadset)
                {
                    if (_device.OpenAVHeadsetDev(Convert.ToUInt32(_currentHeadset.strVID, 16), Convert.ToUInt32(_currentHeadset.strPID, 16)) != IntPtr.Zero)
                    {
                        return true;
                    }
                }
                else
                {
                    if (_device.OpenAVDongleDev(Convert.ToUInt32(_currentDongle.strVID, 16), Convert.ToUInt32(_currentDongle.strPID, 16)) != IntPtr.Zero)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Opens the AudioWise HID session for _currentDongle, with up to five tries 500 ms apart.
        /// When the dongle counts as updated, success also needs OnReadModelID to return true;
        /// otherwise any connection is enough. Exceptions are written to the console and the next
        /// try follows.
        /// </summary>
        bool OpenAWDev()
        {
            int tryCounter = 5;

            while (tryCounter > 0)
            {
                Thread.Sleep(500);
                tryCounter--;

                try
                {
                    // VID and PID are parsed as 32-bit hex and cast to 16 bits for the open call.
                    _AW_HID_OTA.open((UInt16)Convert.ToUInt32(_currentDongle.strVID, 16), (UInt16)Convert.ToUInt32(_currentDongle.strPID, 16));
                    if (_AW_HID_OTA.IS_HID_Connected == true)
                    {
                        // The install prompt check and the model ID read run on every successful
                        // open, so they also set the static generic flags when the dongle is not
                        // counted as updated.
                        CheckTheNewDongleOfMabelT1T2();
                        bool readModelId = OnReadModelID();
                        // Relies on _is_dongle_updated having been set before the open. Both
                        // CheckDevWorker and HandleDeviceListenerEvent set it first.
                        if (_is_dongle_updated == true)
                        {
                            return readModelId;
                        }
                        return true;
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Open Device:" + ex.Message);
                }
            }
            return false;
        }

        /// <summary>
        /// Reads the model ID after 10 ms. "80" sets Common._is_mabel_generic_dongle and "81" sets
        /// Common._is_2024_generic_dongle, and either one returns true. Any other value or an
        /// exception returns false. Nothing in this class sets those static flags back to false, so
        /// they carry into later windows.
        /// </summary>
        bool OnReadModelID()
        {
            try
            {
                Thread.Sleep(10);
                string modelId = _AW_HID_OTA.AW_READ_MODEL_ID(false);
                if (modelId == "80")
                {
                    Common._is_mabel_generic_dongle = true;
                    return true;
                }
                else if (modelId == "81")
                {
                    Common._is_2024_generic_dongle = true;
                    return true;
                }
            }
            catch (Exception ex)
            {
                return false;
            }
            return false;
        }

        /// <summary>
        /// The headset scan is stopped only when neither generic flag is set; the session is closed
        /// in every case.
        /// </summary>
        void CloseAWDev()
        {
            if (Common._is_mabel_generic_dongle == false && !Common._is_2024_generic_dongle)
                StopScanAWHeadset();

            _AW_HID_OTA.close();
        }

        /// <summary>
        /// &amp;&amp; binds before ||, so the prompt appears for (the 2025 Pro dongle with
        /// barracudapro) or (the 2025 dongle with barracuda). It is posted to the dispatcher
        /// because the caller runs off the UI thread.
        /// </summary>
        void CheckTheNewDongleOfMabelT1T2()
        {
            if (_currentDongle == Common.BarracudaPro_2025_AW_Dongle_VidPid && _productName == Resx.StrResource.barracudapro ||
                _currentDongle == Common.Barracuda_2025_AW_Dongle_VidPid && _productName == Resx.StrResource.barracuda)
            {
                // Display "Please install the latest Synapse 4 software to get the pairing firmware update"
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    textSynapse4Recommand.Content = Resx.StrResource.installsynapse4prompt;
                }));
            }
        }

        /// <summary>
        /// Subscribes to scan results and turns scanning on. Repeated calls do nothing while
        /// _hadAddEvent is true.
        /// </summary>
        void StartScanAWHeadset()
        {
            try
            {
                if (_hadAddEvent == false)
                {
                    _AW_HID_OTA.onHIDScanResult += _dev_onHIDScanResult;
                    _AW_HID_OTA.setScan(true);
                    _hadAddEvent = true;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                Console.WriteLine(ex.StackTrace);
            }
        }

        /// <summary>
        /// Unsubscribes and turns scanning off. It does nothing unless a scan was started.
        /// </summary>
        void StopScanAWHeadset()
        {
            try
            {
                if (_hadAddEvent == true)
                {
                    _AW_HID_OTA.onHIDScanResult -= _dev_onHIDScanResult;
                    _AW_HID_OTA.setScan(false);
                    _hadAddEvent = false;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                Console.WriteLine(ex.StackTrace);
            }
        }

        /// <summary>
        /// Accepts the first scan result whose class value is in the list and whose name fits the
        /// product group. It stores the address, marks the headset found, refreshes the UI and
        /// stops the restart timer. Later results are ignored while _bd_addr is set, and
        /// CheckAWPairingResult clears it for a second round. Exceptions are swallowed.
        /// </summary>
        void _dev_onHIDScanResult(object sender, T_GAP_INQUIRY_RESULT_INFO rm)
        {
            try
            {
                if (rm.cod == 0x200418 || rm.cod == 0x240404 || rm.cod == 0x200418 || rm.cod == 0x240410)
                {
                    if (_bd_addr == null)
                    {
                        string devName = Common.getUTF8(rm.name);

                        // For the listed product groups the upper-cased name must contain the
                        // group text. Other products accept any non-empty name.
                        if (_productName == Resx.StrResource.barracudapro ||
                        _productName == Resx.StrResource.barracuda ||
                        _productName == Resx.StrResource.barracudaX)
                        {
                            if (devName.ToUpper().Contains("BARRACUDA") == false)
                            {
                                return;
                            }
                        }
                        else if (_productName == Resx.StrResource.kairaproforps || _productName == Resx.StrResource.kairaforps || _productName == Resx.StrResource.kairaprohyperspeed || _productName == Resx.StrResource.kaira_hs_xbox)
                        {
                            if (devName.ToUpper().Contains("KAIRA") == false)
                            {
                                return;
                            }
                        }
                        else if (_productName == Resx.StrResource.blacksharkv2pro || _productName == Resx.StrResource.blacksharkv2props || _productName == Resx.StrResource.blacksharkv2proxbox)
                        {
                            if (devName.ToUpper().Contains("BLACKSHARK") == false)
                            {
                                return;
                            }
                        }
                        else if (_productName == Resx.StrResource.hammerheadhs_ps5 || _productName == Resx.StrResource.hammerheadhs_xbox || _productName == Resx.StrResource.hammerhead_pro_hs ||
                            _productName == Resx.StrResource.hammerheadhsmeta)
                        {
                            if (devName.ToUpper().Contains("HAMMERHEAD") == false)
                            {
                                return;
                            }
                        }

                        // An empty or null name is never accepted, whatever the product.
                        if (string.IsNullOrEmpty(devName) == false)
                        {
                            _bd_addr = rm.bd_addr;

                            _connHeadset = true;
                            UpdateUI();

                            // Stops the 2-second rescans now that an address is held.
                            _timer.Stop();
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Every two seconds the scan is stopped and started again, which unsubscribes and
        /// resubscribes the handler and restarts scanning.
        /// </summary>
        void Timer_Tick(object sender, EventArgs e)
        {
            StopScanAWHeadset();
            StartScanAWHeadset();
        }

        /// <summary>
        /// Looks up the dongle's COM port by VID/PID and opens it, in up to five passes 500 ms
        /// apart. An already open port returns true at once, so after a successful Open the true
        /// result comes on the next pass. Exceptions from SetPortProperty or Open are ignored and
        /// the next pass follows.
        /// </summary>
        bool OpenCOMDev()
        {
            int tryCounter = 5;

            while (tryCounter > 0)
            {
                Thread.Sleep(500);
                tryCounter--;

                string portName = SetupAPI.GetPortName(_currentDongle.strVID, _currentDongle.strPID);
                try
                {
                    if (_sp.IsOpen == true)
                    {
                        return true;
                    }

                    SetPortProperty(portName);
                    _sp.Open();
                }
                catch (Exception ex)
                {

                }
            }
            return false;
        }

        /// <summary>
        /// Replaces _sp with a new port set to 115200 baud, 8 data bits, no parity, one stop bit,
        /// no handshake, DTR on and no read timeout, and attaches sp_DataReceived to it.
        /// </summary>
        void SetPortProperty(string portName)
        {
            try
            {
                _sp = new SerialPort();
                _sp.PortName = portName;
                _sp.BaudRate = 115200;
                _sp.Parity = Parity.None;
                _sp.DataBits = 8;
                _sp.StopBits = StopBits.One;
                _sp.ReadTimeout = -1;
                _sp.Handshake = Handshake.None;
                _sp.DtrEnable = true;
                _sp.DataReceived += new SerialDataReceivedEventHandler(sp_DataReceived);
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// SerialPort raises this on a secondary thread. It reads what is waiting into a 255-byte
        /// buffer and sets the ack flags. A reply with 0x9A 0xFC at bytes 4–5 sets the link-check
        /// flag when byte 7 is 0x01, and 0x99 0xFC sets the pairing flag when byte 7 is 0x00.
        /// </summary>
        void sp_DataReceived(object sender, EventArgs e)
        {
            byte[] dat = new byte[255];
            _sp.Read(dat, 0, _sp.BytesToRead);

            if (dat[4] == 0x9A && dat[5] == 0xFC)
            {
                _SetLinkStatusCheckCmdSuccess = (dat[7] == 0x01);
            }

            if (dat[4] == 0x99 && dat[5] == 0xFC)
            {
                _SetPairingCmdSuccess = (dat[7] == 0x00);
            }
        }

        /// <summary>
        /// Detaching with a new delegate instance works because delegates compare equal by target
        /// and method.
        /// </summary>
        void CloseCOM()
        {
            if (_sp.IsOpen == true)
            {
                _sp.DataReceived -= new SerialDataReceivedEventHandler(sp_DataReceived);
                _sp.Close();
            }
        }

        /// <summary>
        /// Maps the product to the dongle or headset VID/PID, closes any handle already held, and
        /// opens the requested side into mAirohaHandle. It returns true when a handle came back. A
        /// name not listed leaves VID and PID at zero.
        /// </summary>
        bool OpenAirohaDevice(bool isDongle)
        {
            ushort iVid = 0;
            ushort iPid = 0;

            if (isDongle)
            {
                if (_productName == Resx.StrResource.blacksharkv2hyperspeed)
                {
                    iVid = Convert.ToUInt16(Common.BlackSharkV2_HS_Dongle_VidPid.strVID, 16);
                    iPid = Convert.ToUInt16(Common.BlackSharkV2_HS_Dongle_VidPid.strPID, 16);
                }
                else if (_productName == Resx.StrResource.krakenv4pro)
                {
                    iVid = Convert.ToUInt16(Common.KrakenV4Pro_Airoha_Dongle_VidPid.strVID, 16);
                    iPid = Convert.ToUInt16(Common.KrakenV4Pro_Airoha_Dongle_VidPid.strPID, 16);
                }
                else if (_productName == Resx.StrResource.krakenv4)
                {
                    iVid = Convert.ToUInt16(Common.KrakenV4_Airoha_Dongle_VidPid.strVID, 16);
                    iPid = Convert.ToUInt16(Common.KrakenV4_Airoha_Dongle_VidPid.strPID, 16);
                }
                else if (_productName == Resx.StrResource.barracudachromaX)
                {
                    iVid = Convert.ToUInt16(Common.BarracudaChromaX_Airoha_Dongle_VidPid.strVID, 16);
                    iPid = Convert.ToUInt16(Common.BarracudaChromaX_Airoha_Dongle_VidPid.strPID, 16);
                }
                else if (_productName == Resx.StrResource.blacksharkv3pro)
                {
                    iVid = Convert.ToUInt16(Common.BlackSharkV3Pro_HS_Dongle_VidPid.strVID, 16);
                    iPid = Convert.ToUInt16(Common.BlackSharkV3Pro_HS_Dongle_VidPid.strPID, 16);
                }
                else if (_productName == Resx.StrResource.blacksharkv3pro_ps)
                {
                    iVid = Convert.ToUInt16(Common.BlackSharkV3Pro_HS_PS_Dongle_VidPid.strVID, 16);
                    iPid = Convert.ToUInt16(Common.BlackSharkV3Pro_HS_PS_Dongle_VidPid.strPID, 16);
                }
                else if (_productName == Resx.StrResource.blacksharkv3pro_xbox)
                {
                    iVid = Convert.ToUInt16(Common.BlackSharkV3Pro_HS_XBOX_Dongle_VidPid.strVID, 16);
                    iPid = Convert.ToUInt16(Common.BlackSharkV3Pro_HS_XBOX_Dongle_VidPid.strPID, 16);
                }
                else if (_productName == Resx.StrResource.blacksharkv3)
                {
                    iVid = Convert.ToUInt16(Common.BlackSharkV3_HS_Dongle_VidPid.strVID, 16);
                    iPid = Convert.ToUInt16(Common.BlackSharkV3_HS_Dongle_VidPid.strPID, 16);
                }
                else if (_productName == Resx.StrResource.blacksharkv3_ps)
                {
                    iVid = Convert.ToUInt16(Common.BlackSharkV3_HS_PS_Dongle_VidPid.strVID, 16);
                    iPid = Convert.ToUInt16(Common.BlackSharkV3_HS_PS_Dongle_VidPid.strPID, 16);
                }
                else if (_productName == Resx.StrResource.blacksharkv3_xbox)
                {
                    iVid = Convert.ToUInt16(Common.BlackSharkV3_HS_XBOX_Dongle_VidPid.strVID, 16);
                    iPid = Convert.ToUInt16(Common.BlackSharkV3_HS_XBOX_Dongle_VidPid.strPID, 16);
                }
                else if (_productName == Resx.StrResource.krakenkittyv3pro)
                {
                    iVid = Convert.ToUInt16(Common.KrakenKittyV3Pro_Airoha_Dongle_VidPid.strVID, 16);
                    iPid = Convert.ToUInt16(Common.KrakenKittyV3Pro_Airoha_Dongle_VidPid.strPID, 16);
                }

                // Closing first means opening the dongle drops a headset handle and the reverse.
                // Every later Airoha call works on whichever side was opened last.
                if (mAirohaHandle != IntPtr.Zero)
                    AirohaCommandLib.CloseDevice(mAirohaHandle);
                mAirohaHandle = AirohaCommandLib.OpenDevice(iVid, iPid);
                return mAirohaHandle != IntPtr.Zero;
            }
            else
            {
                if (_productName == Resx.StrResource.blacksharkv2hyperspeed)
                {
                    iVid = Convert.ToUInt16(Common.BlackSharkV2_HS_Headset_VidPid.strVID, 16);
                    iPid = Convert.ToUInt16(Common.BlackSharkV2_HS_Headset_VidPid.strPID, 16);
                }
                else if (_productName == Resx.StrResource.krakenv4pro)
                {
                    iVid = Convert.ToUInt16(Common.KrakenV4Pro_Airoha_Headset_VidPid.strVID, 16);
                    iPid = Convert.ToUInt16(Common.KrakenV4Pro_Airoha_Headset_VidPid.strPID, 16);
                }
                else if (_productName == Resx.StrResource.krakenv4)
                {
                    iVid = Convert.ToUInt16(Common.KrakenV4_Airoha_Headset_VidPid.strVID, 16);
                    iPid = Convert.ToUInt16(Common.KrakenV4_Airoha_Headset_VidPid.strPID, 16);
                }
                else if (_productName == Resx.StrResource.barracudachromaX)
                {
                    iVid = Convert.ToUInt16(Common.BarracudaChromaX_Airoha_Headset_VidPid.strVID, 16);
                    iPid = Convert.ToUInt16(Common.BarracudaChromaX_Airoha_Headset_VidPid.strPID, 16);
                }
                else if (_productName == Resx.StrResource.blacksharkv3pro)
                {
                    iVid = Convert.ToUInt16(Common.BlackSharkV3Pro_HS_Headset_VidPid.strVID, 16);
                    iPid = Convert.ToUInt16(Common.BlackSharkV3Pro_HS_Headset_VidPid.strPID, 16);
                }
                else if (_productName == Resx.StrResource.blacksharkv3pro_ps)
                {
                    iVid = Convert.ToUInt16(Common.BlackSharkV3Pro_HS_PS_Headset_VidPid.strVID, 16);
                    iPid = Convert.ToUInt16(Common.BlackSharkV3Pro_HS_PS_Headset_VidPid.strPID, 16);
                }
                else if (_productName == Resx.StrResource.blacksharkv3pro_xbox)
                {
                    iVid = Convert.ToUInt16(Common.BlackSharkV3Pro_HS_XBOX_Headset_VidPid.strVID, 16);
                    iPid = Convert.ToUInt16(Common.BlackSharkV3Pro_HS_XBOX_Headset_VidPid.strPID, 16);
                }
                else if (_productName == Resx.StrResource.blacksharkv3)
                {
                    iVid = Convert.ToUInt16(Common.BlackSharkV3_HS_Headset_VidPid.strVID, 16);
                    iPid = Convert.ToUInt16(Common.BlackSharkV3_HS_Headset_VidPid.strPID, 16);
                }
                else if (_productName == Resx.StrResource.blacksharkv3_ps)
                {
                    iVid = Convert.ToUInt16(Common.BlackSharkV3_HS_PS_Headset_VidPid.strVID, 16);
                    iPid = Convert.ToUInt16(Common.BlackSharkV3_HS_PS_Headset_VidPid.strPID, 16);
                }
                else if (_productName == Resx.StrResource.blacksharkv3_xbox)
                {
                    iVid = Convert.ToUInt16(Common.BlackSharkV3_HS_XBOX_Headset_VidPid.strVID, 16);
                    iPid = Convert.ToUInt16(Common.BlackSharkV3_HS_XBOX_Headset_VidPid.strPID, 16);
                }
                else if (_productName == Resx.StrResource.krakenkittyv3pro)
                {
                    iVid = Convert.ToUInt16(Common.KrakenKittyV3Pro_Airoha_Headset_VidPid.strVID, 16);
                    iPid = Convert.ToUInt16(Common.KrakenKittyV3Pro_Airoha_Headset_VidPid.strPID, 16);
                }

                if (mAirohaHandle != IntPtr.Zero)
                    AirohaCommandLib.CloseDevice(mAirohaHandle);
                mAirohaHandle = AirohaCommandLib.OpenDevice(iVid, iPid);
                return mAirohaHandle != IntPtr.Zero;
            }
        }

        /// <summary>
        /// Like OpenAirohaDevice, but it keeps separate dongle and headset handles. Each reopen
        /// closes only the earlier handle of the same side.
        /// </summary>
        bool OpenActionsDevice(bool isDongle)
        {
            ushort iVid = 0;
            ushort iPid = 0;

            if (isDongle)
            {
                if (_productName == Resx.StrResource.blacksharkv3x)
                {
                    iVid = Convert.ToUInt16(Common.BlackSharkV3X_HS_Dongle_VidPid.strVID, 16);
                    iPid = Convert.ToUInt16(Common.BlackSharkV3X_HS_Dongle_VidPid.strPID, 16);
                }
                else if (_productName == Resx.StrResource.blacksharkv3x_ps)
                {
                    iVid = Convert.ToUInt16(Common.BlackSharkV3X_HS_PS_Dongle_VidPid.strVID, 16);
                    iPid = Convert.ToUInt16(Common.BlackSharkV3X_HS_PS_Dongle_VidPid.strPID, 16);
                }
                else if (_productName == Resx.StrResource.blacksharkv3x_xbox)
                {
                    iVid = Convert.ToUInt16(Common.BlackSharkV3X_HS_XBOX_Dongle_VidPid.strVID, 16);
                    iPid = Convert.ToUInt16(Common.BlackSharkV3X_HS_XBOX_Dongle_VidPid.strPID, 16);
                }

                if (mActDongleHandle != IntPtr.Zero)
                    ActionsCommandLib.CloseDevice(mActDongleHandle);
                mActDongleHandle = ActionsCommandLib.OpenDevice(iVid, iPid, 0);
                return mActDongleHandle != IntPtr.Zero;
            }
            else
            {
                if (_productName == Resx.StrResource.blacksharkv3x)
                {
                    iVid = Convert.ToUInt16(Common.BlackSharkV3X_HS_Headset_VidPid.strVID, 16);
                    iPid = Convert.ToUInt16(Common.BlackSharkV3X_HS_Headset_VidPid.strPID, 16);
                }
                else if (_productName == Resx.StrResource.blacksharkv3x_ps)
                {
                    iVid = Convert.ToUInt16(Common.BlackSharkV3X_HS_PS_Headset_VidPid.strVID, 16);
                    iPid = Convert.ToUInt16(Common.BlackSharkV3X_HS_PS_Headset_VidPid.strPID, 16);
                }
                else if (_productName == Resx.StrResource.blacksharkv3x_xbox)
                {
                    iVid = Convert.ToUInt16(Common.BlackSharkV3X_HS_XBOX_Headset_VidPid.strVID, 16);
                    iPid = Convert.ToUInt16(Common.BlackSharkV3X_HS_XBOX_Headset_VidPid.strPID, 16);
                }

                if (mActHeadsetHandle != IntPtr.Zero)
                    ActionsCommandLib.CloseDevice(mActHeadsetHandle);
                mActHeadsetHandle = ActionsCommandLib.OpenDevice(iVid, iPid, 0);
                return mActHeadsetHandle != IntPtr.Zero;
            }
        }

        /// <summary>
        /// Writes UUID to the side open in mAirohaHandle and verifies it. The steps are: clear
        /// pairing info, wait 30 ms, write 16 bytes, wait 60 ms, read 16 bytes back into dongle_key
        /// or headset_key, and compare with UUID. Seven names use the Ex calls, where the write
        /// flag is true for the headset and false for the dongle; the rest use the plain calls with
        /// the flag false.
        /// </summary>
        bool WriteSirkKeyToDevice(bool isDongle)
        {
            Thread.Sleep(30);

            bool ret = false;

            if (_productName == Resx.StrResource.krakenv4pro ||
                _productName == Resx.StrResource.blacksharkv3pro ||
                _productName == Resx.StrResource.blacksharkv3pro_ps ||
                _productName == Resx.StrResource.blacksharkv3pro_xbox ||
                _productName == Resx.StrResource.blacksharkv3 ||
                _productName == Resx.StrResource.blacksharkv3_ps ||
                _productName == Resx.StrResource.blacksharkv3_xbox)
            {
                ret = AirohaCommandLib.ClearPairingInfoEx(mAirohaHandle);
            }
            else
            {
                ret = AirohaCommandLib.ClearPairingInfo(mAirohaHandle);
            }

            // Any failed call returns false at once, so a later step never runs on a side whose
            // earlier step failed.
            if (ret == false)
            {
                return false;
            }

            Thread.Sleep(30);

            if (_productName == Resx.StrResource.krakenv4pro ||
                _productName == Resx.StrResource.blacksharkv3pro ||
                _productName == Resx.StrResource.blacksharkv3pro_ps ||
                _productName == Resx.StrResource.blacksharkv3pro_xbox ||
                _productName == Resx.StrResource.blacksharkv3 ||
                _productName == Resx.StrResource.blacksharkv3_ps ||
                _productName == Resx.StrResource.blacksharkv3_xbox)
            {
                if (isDongle == false)
                    ret = AirohaCommandLib.WriteDeviceSirkKey(mAirohaHandle, UUID, 16, true);
                else
                    ret = AirohaCommandLib.WriteDeviceSirkKey(mAirohaHandle, UUID, 16, false);
            }
            else
            {
                ret = AirohaCommandLib.WriteDeviceSirkKey(mAirohaHandle, UUID, 16, false);
            }

            if (ret == false)
            {
                return false;
            }
            Thread.Sleep(60);

            if (isDongle)
            {
                if (_productName == Resx.StrResource.krakenv4pro ||
                    _productName == Resx.StrResource.blacksharkv3pro ||
                    _productName == Resx.StrResource.blacksharkv3pro_ps ||
                    _productName == Resx.StrResource.blacksharkv3pro_xbox ||
                    _productName == Resx.StrResource.blacksharkv3 ||
                    _productName == Resx.StrResource.blacksharkv3_ps ||
                    _productName == Resx.StrResource.blacksharkv3_xbox)
                {
                    ret = AirohaCommandLib.ReadDeviceSirkKeyEx(mAirohaHandle, dongle_key, 16);
                }
                else
                {
                    ret = AirohaCommandLib.ReadDeviceSirkKey(mAirohaHandle, dongle_key, 16);
                }

                if (ret == false || OnComparePairingCode(UUID, dongle_key) == false)
                {
                    return false;
                }
            }
            else
            {
                if (_productName == Resx.StrResource.krakenv4pro ||
                    _productName == Resx.StrResource.blacksharkv3pro ||
                    _productName == Resx.StrResource.blacksharkv3pro_ps ||
                    _productName == Resx.StrResource.blacksharkv3pro_xbox ||
                    _productName == Resx.StrResource.blacksharkv3 ||
                    _productName == Resx.StrResource.blacksharkv3_ps ||
                    _productName == Resx.StrResource.blacksharkv3_xbox)
                {
                    ret = AirohaCommandLib.ReadDeviceSirkKeyEx(mAirohaHandle, headset_key, 16);
                }
                else
                {
                    ret = AirohaCommandLib.ReadDeviceSirkKey(mAirohaHandle, headset_key, 16);
                }

                if (ret == false || OnComparePairingCode(UUID, headset_key) == false)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Compares only the first min(length) bytes. Two 16-byte keys are therefore compared in
        /// full, while an empty array matches anything.
        /// </summary>
        bool OnComparePairingCode(byte[] code1, byte[] code2)
        {
            int len = (code1.Length <= code2.Length) ? code1.Length : code2.Length;

            for (int i = 0; i < len; i++)
            {
                if (code1[i] != code2[i])
                    return false;
            }

            return true;
        }

        /// <summary>
        /// False when no handle is held. Otherwise true only when the status call succeeds and
        /// reports a paired state.
        /// </summary>
        bool GetAirohaDeviceConnectionStatus()
        {
            bool pair_state = false;

            if (mAirohaHandle == IntPtr.Zero)
                return false;

            bool ret = AirohaCommandLib.GetConnectionStatusEx(mAirohaHandle, ref pair_state);
            return (ret && pair_state);
        }
        #endregion<Device Operation>

        #region<Pairing Operation>
        /// <summary>
        /// Runs the back-end routine off the UI thread. For Airoha and NULL, e.Result stays null,
        /// which Convert.ToBoolean in RunWorkerCompleted reads as false.
        /// </summary>
        void PairingWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            if (_currentDevSolution == DeviceSolution.Avnera)
            {
                e.Result = AvneraPairing();
            }
            else if (_currentDevSolution == DeviceSolution.AudioWise)
            {
                e.Result = AWPairing();
            }
            else if (_currentDevSolution == DeviceSolution.SerialPort)
            {
                e.Result = COMPairing();
            }
            else if (_currentDevSolution == DeviceSolution.Actions)
            {
                e.Result = ActionsPairing();
            }
        }

        /// <summary>
        /// Swaps 6-byte pairing codes between dongle and headset, then reads 12 bytes of bind info
        /// from each and checks that they mirror each other. A failed call returns false at that
        /// point, and each step is followed by a 100 ms delay after an initial 300 ms.
        /// </summary>
        bool ActionsPairing()
        {
            ActionsCommandLib.Delay(300.0f);

            byte[] dongle_mid = new byte[6];
            if (ActionsCommandLib.GetDevicePairingMIDCode(mActDongleHandle, dongle_mid, 6) == false)
                return false;
            ActionsCommandLib.Delay(100);

            byte[] headset_mid = new byte[6];
            if (ActionsCommandLib.GetDevicePairingMIDCode(mActHeadsetHandle, headset_mid, 6) == false)
                return false;
            ActionsCommandLib.Delay(100);

            if (ActionsCommandLib.SetDevicePairingMIDCode(mActHeadsetHandle, dongle_mid, 6) == false)
                return false;
            ActionsCommandLib.Delay(100);

            if (ActionsCommandLib.SetDevicePairingMIDCode(mActDongleHandle, headset_mid, 6) == false)
                return false;
            ActionsCommandLib.Delay(100);

            byte[] dongle_bindinfo = new byte[12];
            byte[] headset_bindinfo = new byte[12];

            // The same getter is called with a 12-byte buffer, and its two 6-byte halves are
            // compared below.
            if (ActionsCommandLib.GetDevicePairingMIDCode(mActDongleHandle, dongle_bindinfo, 12) == false)
                return false;
            ActionsCommandLib.Delay(100);

            if (ActionsCommandLib.GetDevicePairingMIDCode(mActHeadsetHandle, headset_bindinfo, 12) == false)
                return false;
            ActionsCommandLib.Delay(100);

            // Each side's bind info must mirror the other: dongle bytes 0–5 equal headset bytes
            // 6–11, and dongle 6–11 equal headset 0–5. Example: dongle A|B with headset B|A
            // passes, while dongle A|B with headset A|B fails.
            for (int i = 0; i < 6; i++)
            {
                if (dongle_bindinfo[i] != headset_bindinfo[6 + i])
                {
                    return false;
                }
                if (dongle_bindinfo[6 + i] != headset_bindinfo[i])
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Pairs through _device in three stages: settle and trigger the dongle, settle and trigger
        /// the headset, then check both states up to three times. It returns true only when both
        /// report state 1.
        /// </summary>
        bool AvneraPairing()
        {
            byte dongle_MacState = 0x00;
            byte headset_MacState = 0x00;
            bool ret = false;
            // Nothing is attempted unless both sides are open. Every loop also ends once a removal
            // clears either flag, because the listener stays active on this back-end.
            if (_connDongle == true && _connHeadset == true)
            {
                int tryCounter;

                // Dongle pairing
                if (OpenAVDev(false) == true)
                {
                    // Dongle check mac state
                    tryCounter = 0;
                    // Up to three state reads, continuing while the read fails or the state is
                    // 0xFF, WAITPAIR or PAIRING. WAITPAIR waits 2 s, PAIRING is cancelled with a
                    // 500 ms pause, and any other state ends the loop.
                    while ((tryCounter < 3)
                        && _connDongle == true
                        && _connHeadset == true
                        && (ret == false || dongle_MacState == 0xFF || (dongle_MacState == 6 || dongle_MacState == 2/*6:WAITPAIR, 2:PAIRING*/)))
                    {
                        tryCounter++;

                        ret = _device.GetDevMacState(_device._AV_Dongle_Handle, false, ref dongle_MacState);
                        if (ret == true)
                        {
                            if (dongle_MacState == 6)
                            {
                                Thread.Sleep(2000);
                            }
                            else if (dongle_MacState == 2)
                            {
                                _device.CancelPair(_device._AV_Dongle_Handle);
                                Thread.Sleep(500);
                            }
                            else
                            {
                                // IDLE STUDY MACSTATUSREPORT STUDYING
                                break;
                            }
                        }
                    }

                    tryCounter = 0;
                    ret = false;
                    // Sends the pair command up to three times, 50 ms apart, and stops at the
                    // first send that succeeds. The dongle handle is closed afterwards either way.
                    while ((tryCounter < 3)
                        && _connDongle == true
                        && _connHeadset == true
                        && (ret == false || dongle_MacState != 2/*2:PAIRING*/))
                    {
                        Thread.Sleep(50);
                        tryCounter++;

                        ret = _device.SendDevPairCmd(_device._AV_Dongle_Handle);
                        if (ret == true) // If pairing native command sent out
                        {
                            break;
                        }
                    }
                    _device.CloseHandle(_device._AV_Dongle_Handle);
                }

                // Headset pairing
                if (OpenAVDev(true) == true)
                {
                    tryCounter = 0;
                    // A power command and a 1 s wait come before the headset's state is read.
                    _device.SendPowerCMD(_device._AV_Headset_Handle, true);
                    Thread.Sleep(1000);

                    ret = false;
                    // Headset check mac state
                    while ((tryCounter < 3)
                        && _connDongle == true
                        && _connHeadset == true
                        && (ret == false || headset_MacState == 0xFF || (headset_MacState == 6 || headset_MacState == 2/*6:WAITPAIR, 2:PAIRING*/)))
                    {
                        tryCounter++;

                        ret = _device.GetDevMacState(_device._AV_Headset_Handle, true, ref headset_MacState);
                        if (ret == true)
                        {
                            // RESET or STUDYING gets another power command and a 1 s wait before
                            // the next read. If that command fails, the headset handle is closed.
                            if (headset_MacState == 0 || headset_MacState == 4)    // RESET:0, STUDYING:4
                            {
                                ret = _device.SendPowerCMD(_device._AV_Headset_Handle, true);
                                if (ret == false)
                                {
                                    _device.CloseHandle(_device._AV_Headset_Handle);
                                }
                                else
                                {
                                    Thread.Sleep(1000);
                                }
                            }
                            else if (headset_MacState == 2)  // PAIRING
                            {
                                _device.CancelPair(_device._AV_Headset_Handle);
                                Thread.Sleep(500);
                            }
                            else
                            {
                                // IDLE MACSTATUSREPORT WAITPAIR
                                break;
                            }
                        }
                    }


                    tryCounter = 0;
                    ret = false;
                    while ((tryCounter < 3)
                        && _connDongle == true
                        && _connHeadset == true
                        && (ret == false))
                    {
                        Thread.Sleep(50);
                        tryCounter++;

                        ret = _device.SendDevPairCmd(_device._AV_Headset_Handle);
                        if (ret == true) // If pairing native command sent out
                        {
                            break;
                        }
                    }
                    _device.CloseHandle(_device._AV_Headset_Handle);
                }

                // Pairing ready, check both state
                tryCounter = 0;
                // Final check, up to three times, 1 s apart: reopen the dongle, read its state and
                // close it, then do the same for the headset. The first pass where both report 1
                // returns true.
                while ((tryCounter < 3)
                        && _connDongle == true
                        && _connHeadset == true)
                {
                    Thread.Sleep(1000);
                    tryCounter++;

                    if (OpenAVDev(false) == true)
                    {
                        bool resD = _device.GetDevMacState(_device._AV_Dongle_Handle, false, ref dongle_MacState);
                        _device.CloseHandle(_device._AV_Dongle_Handle);

                        if (resD == true)
                        {
                            if (OpenAVDev(true) == true)
                            {
                                bool resH = _device.GetDevMacState(_device._AV_Headset_Handle, true, ref headset_MacState);
                                _device.CloseHandle(_device._AV_Headset_Handle);

                                if (resH == true && dongle_MacState == 1 && headset_MacState == 1) // For checking pairing done(CONNECT)
                                {
                                    return true;
                                }
                            }
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Connects the dongle to the scanned headset address when one is held and waits 1 s. With
        /// no address it only polls the result.
        /// </summary>
        bool AWPairing()
        {
            if (_bd_addr != null)
            {
                _AW_HID_OTA.connect(0, _bd_addr, true);
                Thread.Sleep(1000);
            }
            return CheckAWPairingResult();
        }

        /// <summary>
        /// Polls the remote connection status up to five times: 1000 ms apart for the four
        /// Hammerhead_* dongles, 500 ms apart for others, so at most 5 s or 2.5 s. It returns true
        /// on Connected, and false on timeout or exception.
        /// </summary>
        bool CheckAWPairingResult()
        {
            try
            {
                int tryCounter = 5;
                while (tryCounter > 0)
                {
                    if (_currentDongle == Common.Hammerhead_Pro_HS_Dongle_AW_VidPid ||
                        _currentDongle == Common.Hammerhead_HS_PS5_Dongle_AW_VidPid ||
                        _currentDongle == Common.Hammerhead_HS_XBOX_Dongle_AW_VidPid ||
                        _currentDongle == Common.Hammerhead_HS_Meta_Dongle_AW_VidPid)
                    {
                        Thread.Sleep(1000);
                    }
                    else
                    {
                        Thread.Sleep(500);
                    }

                    tryCounter--;
                    if (_AW_HID_OTA.AW_GET_REMOTE_CONNECT_STATUS() == AW_HID_OTA.HID_Connection_Status.Connected)
                    {
                        // On page two these dongles get a third page: the headset is powered off,
                        // or its pairing info is deleted for the Hammerhead_* dongles. The headset
                        // flag is dropped, scanning stops and _bd_addr is cleared so a new scan
                        // can accept a headset again.
                        if (_onPage2 == true &&
                            (_currentDongle == Common.KairaForPS_Dongle_AW_VidPid ||
                            _currentDongle == Common.KairaProForPS_Dongle_AW_VidPid ||
                            _currentDongle == Common.BarracudaPro_Dongle_AW_VidPid ||
                            _currentDongle == Common.Barracuda_Dongle_AW_VidPid ||
                            _currentDongle == Common.KairaPro_HS_Dongle_AW_VidPid ||
                            _currentDongle == Common.Kaira_HS_XBOX_Dongle_AW_VidPid ||
                            _currentDongle == Common.BarracudaPro_2025_AW_Dongle_VidPid ||
                            _currentDongle == Common.Barracuda_2025_AW_Dongle_VidPid))
                        {
                            _needPage3 = true;
                            Thread.Sleep(200);
                            _AW_HID_OTA.AW_POWER_OFF(true);
                            Thread.Sleep(500);
                            _connHeadset = false;
                            StopScanAWHeadset();
                            _bd_addr = null;
                        }
                        else if (_currentDongle == Common.Hammerhead_Pro_HS_Dongle_AW_VidPid ||
                            _currentDongle == Common.Hammerhead_HS_PS5_Dongle_AW_VidPid ||
                            _currentDongle == Common.Hammerhead_HS_XBOX_Dongle_AW_VidPid ||
                            _currentDongle == Common.Hammerhead_HS_Meta_Dongle_AW_VidPid)
                        {
                            _needPage3 = true;
                            Thread.Sleep(200);
                            _AW_HID_OTA.AW_MMI_DELETE_PAIRED_INFO(true);
                            Thread.Sleep(500);
                            _connHeadset = false;
                            StopScanAWHeadset();
                            _bd_addr = null;
                        }
                        return true;
                    }
                }
                return false;
            }

            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Sends the pairing frame and waits up to 2.5 s for its ack, then always waits 10 s. It
        /// reopens the port only if it is closed, sends the link check and waits up to 2.5 s more.
        /// Only the link-check ack decides the result; the pairing ack only shortens the first
        /// wait.
        /// </summary>
        bool COMPairing()
        {
            WriteCmd(_SetPairingCmd);
            int tryCounter = 5;
            while (tryCounter > 0)
            {
                Thread.Sleep(500);
                if (_SetPairingCmdSuccess == true)
                    break;

                tryCounter--;
            }

            // The fixed 10 s pause runs whether or not the pairing ack arrived.
            Thread.Sleep(10000);

            if (OpenCOMDev() == true)
            {
                WriteCmd(_SetLinkStatusCheckCmd);
            }

            // Wait for the command to get response.
            tryCounter = 5;
            while (tryCounter > 0)
            {
                Thread.Sleep(500);
                if (_SetLinkStatusCheckCmdSuccess == true)
                {
                    return true;
                }
                tryCounter--;
            }
            return false;
        }

        /// <summary>
        /// Returns false when the port is closed or Write throws.
        /// </summary>
        bool WriteCmd(byte[] data)
        {
            if (_sp.IsOpen == true)
            {
                try
                {
                    _sp.Write(data, 0, data.Length);
                    return true;
                }
                catch (Exception ex)
                {
                }
            }
            return false;
        }

        /// <summary>
        /// Runs on the UI thread. If pairing succeeded and CheckAWPairingResult asked for a third
        /// page, it shows panelStep4 or panelStep5 by dongle, renumbers the label and starts the
        /// page-three poll. Any other outcome, including success without a third page, opens
        /// Congratulation with the result and closes.
        /// </summary>
        void PairingWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            bool bPairingOk = Convert.ToBoolean(e.Result);
            if (bPairingOk == true && _needPage3 == true)
            {
                // The page flags change before the poll starts, so the poll's calls to
                // CheckAWPairingResult no longer take its page-two branch.
                _onPage2 = false;
                _on_airoha_xbox_page3 = false;
                _onPage3 = true;
                _needPage3 = false;
                if (_currentDongle == Common.KairaForPS_Dongle_AW_VidPid ||
                    _currentDongle == Common.KairaProForPS_Dongle_AW_VidPid ||
                    _currentDongle == Common.BarracudaPro_Dongle_AW_VidPid ||
                    _currentDongle == Common.Barracuda_Dongle_AW_VidPid ||
                    _currentDongle == Common.KairaPro_HS_Dongle_AW_VidPid ||
                    _currentDongle == Common.Kaira_HS_XBOX_Dongle_AW_VidPid ||
                    _currentDongle == Common.BarracudaPro_2025_AW_Dongle_VidPid ||
                    _currentDongle == Common.Barracuda_2025_AW_Dongle_VidPid)
                {
                    panelStep.Visibility = Visibility.Collapsed;
                    panelStep3.Visibility = Visibility.Collapsed;
                    panelStep4.Visibility = Visibility.Visible;
                    panelStep5.Visibility = Visibility.Collapsed;
                    panelStep_replug.Visibility = Visibility.Collapsed;

                    if (_productName == Resx.StrResource.kaira_hs_xbox)
                    {
                        // For kaira_hs_xbox the label is step 6 with an updated 2024 generic
                        // dongle and step 5 otherwise. Other names move to step 5 only in the
                        // updated 2024 case.
                        if (_is_dongle_updated && Common._is_2024_generic_dongle) step4.Content = Resx.StrResource.step6;
                        else step4.Content = Resx.StrResource.step5;
                    }
                    else
                    {
                        if (_is_dongle_updated && Common._is_2024_generic_dongle) step4.Content = Resx.StrResource.step5;
                    }
                }
                else
                {
                    if (_currentDongle == Common.Hammerhead_Pro_HS_Dongle_AW_VidPid ||
                    _currentDongle == Common.Hammerhead_HS_PS5_Dongle_AW_VidPid ||
                    _currentDongle == Common.Hammerhead_HS_XBOX_Dongle_AW_VidPid ||
                    _currentDongle == Common.Hammerhead_HS_Meta_Dongle_AW_VidPid)
                    {
                        panelStep.Visibility = Visibility.Collapsed;
                        panelStep3.Visibility = Visibility.Collapsed;
                        panelStep4.Visibility = Visibility.Collapsed;
                        panelStep5.Visibility = Visibility.Visible;
                        panelStep_replug.Visibility = Visibility.Collapsed;
                        if (_productName == Resx.StrResource.hammerheadhs_xbox)
                        {
                            if (_is_dongle_updated && Common._is_2024_generic_dongle) step5.Content = Resx.StrResource.step6;
                        }
                        else
                        {
                            if (!Common._is_2024_generic_dongle) step5.Content = Resx.StrResource.step4;
                        }
                    }
                }

                // For AudioWise dongles with neither generic flag, the panelStep4 label is set to
                // step 4 (step 5 for hammerheadhs_xbox), replacing the choice above.
                if (_currentDevSolution == DeviceSolution.AudioWise)
                {
                    if (Common._is_mabel_generic_dongle == false && !Common._is_2024_generic_dongle)
                    {
                        step4.Content = Resx.StrResource.step4;
                        if(_productName == Resx.StrResource.hammerheadhs_xbox)
                            step4.Content = Resx.StrResource.step5;
                    }
                }
                btn_Back.IsEnabled = true;
                btn_Pair.Content = Resx.StrResource.next;

                // The poll enables Pair once the headset connects again. Pair then closes with
                // success from the _onPage3 branch.
                if (!_checkSimoneSeriesWorker.IsBusy)
                {
                    _checkSimoneSeriesWorker.RunWorkerAsync();
                }
            }
            else
            {
                Congratulation win_content = new Congratulation(_productName, bPairingOk);
                win_content.Show();
                this.Close();
            }
        }

        /// <summary>
        /// Page-three poll. Until it sees a connection or is cancelled, it checks the link on every
        /// pass: the Hammerhead_* names query the status directly, and the others go through
        /// CheckAWPairingResult with its own waits. A connection enables Pair and ends the loop,
        /// and each pass also sleeps 500 ms.
        /// </summary>
        void CheckSimoneSeriesWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            bool hadConn = false;
            while (hadConn == false && _checkSimoneSeriesWorker.CancellationPending == false)
            {
                if (_productName == Resx.StrResource.hammerheadhs_ps5 || _productName == Resx.StrResource.hammerheadhs_xbox || _productName == Resx.StrResource.hammerhead_pro_hs || 
                    _productName == Resx.StrResource.hammerheadhsmeta)
                {
                    if (_AW_HID_OTA.AW_GET_REMOTE_CONNECT_STATUS() == AW_HID_OTA.HID_Connection_Status.Connected)
                        hadConn = true;
                    else
                        hadConn = false;
                }
                else
                {
                    hadConn = CheckAWPairingResult();
                }

                if (hadConn == true)
                {
                    App.Current.Dispatcher.InvokeAsync(() =>
                    {
                        btn_Pair.IsEnabled = hadConn;
                    });
                }
                Thread.Sleep(500);
            }
        }

        /// <summary>
        /// Closing runs OnClosed, which releases the devices.
        /// </summary>
        private void Label_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Pressing anywhere drags the window. DragMove throws when the left button is no longer
        /// down, and that exception is swallowed.
        /// </summary>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            try
            {
                this.DragMove();
            }
            catch (Exception ex)
            {

            }
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
        }

        /// <summary>
        /// Steps back one page. The replug page goes to page one. Page two goes to the replug page
        /// for an updated generic dongle, or to page one otherwise. Either third page goes back to
        /// page two with the poll cancelled. Page one goes to MainWindow.
        /// </summary>
        void Btn_Back_Click(object sender, RoutedEventArgs e)
        {
            if (Common._is_replug_dongle_page == true)
            {
                Common._is_replug_dongle_page = false;
                ConfigureSTEP1Page();
            }
            else if (_onPage2 == true)
            {
                if (_is_dongle_updated == true && (Common._is_mabel_generic_dongle == true || Common._is_2024_generic_dongle == true))
                {
                    Common._is_replug_dongle_page = true;
                    ConfigureSTEP1Page();
                }
                else
                {
                    _onPage2 = false;
                    ConfigureSTEP1Page();
                }
            }
            else if (_onPage3 == true)
            {
                _onPage3 = false;
                _checkSimoneSeriesWorker.CancelAsync();
                // DoPage2 rebuilds page two and restarts detection on a new thread. For the _xbox
                // Airoha pair it also makes a new UUID.
                DoPage2();
            }
            else if (_on_airoha_xbox_page3 == true)
            {
                _on_airoha_xbox_page3 = false;
                _checkSimoneSeriesWorker.CancelAsync();
                DoPage2();
            }
            else
            {
                MainWindow win_content = new MainWindow();
                win_content.Show();
                this.Close();
            }
        }

        /// <summary>
        /// Single handler for Next and Pair. The page flags are tested in a fixed order, so the
        /// first flag still set decides the action.
        /// </summary>
        void Btn_Pair_Click(object sender, RoutedEventArgs e)
        {
            if (_onPage3 == true)
            {
                Congratulation win_content2 = new Congratulation(_productName, true);
                win_content2.Show();
                this.Close();
            }
            else if (_need_airoha_xbox_page3 == true)
            {
                DoAirohaXboxPage3();
            }
            else if (_needPage2 == true)
            {
                // An updated generic dongle is handed to GenericDongleUpgrade instead of going to
                // page two.
                if (_is_dongle_updated == true && (Common._is_mabel_generic_dongle == true || Common._is_2024_generic_dongle == true))
                {
                    _needPage2 = false;
                    GenericDongleUpgrade win_content = new GenericDongleUpgrade(_productName, _currentDongle);
                    win_content.Show();
                    this.Close();
                    return;
                }
                else if(_productName == Resx.StrResource.hammerheadv3hyperspeed)
                {
                    // The mask and the disabled buttons block input while the pairing thread runs.
                    // HammerheadV3HS_PairingThread restores them on the dispatcher.
                    MaskLayer.Visibility = Visibility.Visible;
                    btn_Back.IsEnabled = false;
                    btn_Pair.IsEnabled = false;

                    Thread thread = new Thread(HammerheadV3HS_PairingThread);
                    thread.Start();

                    return;
                }
                DoPage2();
            }
            else if (_onPage2 == true && _productName == Resx.StrResource.hammerheadv3hyperspeed)
            {
                _onPage2 = false;

                Congratulation win_content = new Congratulation(_productName, _isHammerheadV3HSPairingSuccess);
                win_content.Show();
                this.Close();
            }
            else if (Common._is_replug_dongle_page == true)
            {
                // Leaving the replug page marks the dongle as updated, so later pages use the
                // shifted step numbers.
                _is_dongle_updated = true;

                DoPage2();
            }
            else
            {
                btn_Back.IsEnabled = false;
                btn_Pair.IsEnabled = false;

                if (_currentDevSolution == DeviceSolution.SerialPort || _currentDevSolution == DeviceSolution.AudioWise)
                {
                    // Watching stops here for AudioWise and serial pairing, so removal events no
                    // longer clear the open flags while the worker runs.
                    _devlistener.RemoveAll();
                }
                else if (_currentDevSolution == DeviceSolution.Airoha)
                {
                    // Airoha needs no worker, because both keys were written on earlier pages;
                    // only the final checks remain.
                    AirohaPage3();
                    return;
                }

                if (!_pairingWorker.IsBusy)
                {
                    _pairingWorker.RunWorkerAsync();
                }
            }
        }

        /// <summary>
        /// Final Airoha page. If either stored read-back differs from UUID, it fails at once.
        /// Otherwise it shows the reopen-and-connect steps, and if the dongle opens it marks bStep5
        /// and starts CheckDeviceConnection on a new thread.
        /// </summary>
        void AirohaPage3()
        {
            if (!OnComparePairingCode(UUID, dongle_key) || !OnComparePairingCode(UUID, headset_key))
            {
                Congratulation win_content = new Congratulation(_productName, false);
                win_content.Show();
                this.Close();
            }
            else
            {
                btn_Pair.Content = Resx.StrResource.next;
                _onPage2 = false;
                _on_airoha_xbox_page3 = false;
                _onPage3 = true;

                panelStep.Visibility = Visibility.Visible;
                panelStep3.Visibility = Visibility.Collapsed;
                panelStep4.Visibility = Visibility.Collapsed;
                panelStep5.Visibility = Visibility.Collapsed;
                panelStep_replug.Visibility = Visibility.Collapsed;

                if (_productName == Resx.StrResource.blacksharkv3pro_xbox || _productName == Resx.StrResource.blacksharkv3_xbox)
                {
                    step1.Content = Resx.StrResource.step6;
                    step2.Content = Resx.StrResource.step7;
                }
                else
                {
                    step1.Content = Resx.StrResource.step5;
                    step2.Content = Resx.StrResource.step6;
                }

                if (_productName == Resx.StrResource.krakenv4pro)
                {
                    tblock_step1Message.Text = Resx.StrResource.connectcontrolhub;
                    uc_step1.StepComplete = false;
                    uc_step1.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri("/Images/krakenv4pro_step1.png", UriKind.Relative));

                    tblock_step2Message.Text = Resx.StrResource.poweronheadset1;
                    uc_step2.StepComplete = false;
                    uc_step2.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri("/Images/krakenv4pro_step6.png", UriKind.Relative));
                }
                else if (_productName == Resx.StrResource.krakenv4 || _productName == Resx.StrResource.krakenkittyv3pro)
                {
                    tblock_step1Message.Text = Resx.StrResource.pluginhsdongle;
                    uc_step1.StepComplete = false;
                    uc_step1.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri("/Images/krakenv4_step1.png", UriKind.Relative));

                    tblock_step2Message.Text = Resx.StrResource.poweronheadset1;
                    uc_step2.StepComplete = false;
                    uc_step2.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri("/Images/krakenv4pro_step6.png", UriKind.Relative));
                }
                else if (_productName == Resx.StrResource.barracudachromaX)
                {
                    tblock_step1Message.Text = Resx.StrResource.pluginhsdongle;
                    uc_step1.StepComplete = false;
                    uc_step1.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri("/Images/krakenv4_step1.png", UriKind.Relative));

                    tblock_step2Message.Text = Resx.StrResource.poweronheadset1;
                    uc_step2.StepComplete = false;
                    uc_step2.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri("/Images/krakenv4pro_step6.png", UriKind.Relative));
                }
                else
                {
                    tblock_step1Message.Text = Resx.StrResource.pluginhsdongle;
                    uc_step1.StepComplete = false;
                    uc_step1.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri("/Images/blacksharkv2hs_step1.png", UriKind.Relative));

                    tblock_step2Message.Text = Resx.StrResource.poweronandswitchmodeex;
                    uc_step2.StepComplete = false;
                    uc_step2.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri("/Images/blacksharkv2hs_step6.png", UriKind.Relative));
                }

                if (OpenAirohaDevice(true) == true)
                {
                    // bStep5 is the reopen tick for the non-_xbox names. The _xbox pair's poll
                    // reads bStep6 instead, which HandleDeviceListenerEvent sets when the dongle
                    // arrives again on this page.
                    bStep5 = true;

                    dt_start = DateTime.Now;
                    Thread thread = new Thread(() =>
                    {
                        CheckDeviceConnection();
                    });
                    thread.Start();
                }
            }
        }

        /// <summary>
        /// Polls the Airoha link every 100 ms until it is up or 120 s have passed since dt_start.
        /// It runs only if the reopen tick is set when it starts. The link result goes to bStep6
        /// (bStep7 for the _xbox pair), and UpdateUI then shows the tick or the failure window.
        /// </summary>
        void CheckDeviceConnection()
        {
            bool bCheckConnResult = bStep5;
            if (_productName == Resx.StrResource.blacksharkv3pro_xbox || _productName == Resx.StrResource.blacksharkv3_xbox)
                bCheckConnResult = bStep6;

            // bCheckConnResult does not change inside the loop, so the loop ends only through one
            // of its breaks.
            while (bCheckConnResult == true)
            {
                Thread.Sleep(100);
                if ((DateTime.Now - dt_start).TotalSeconds > 120)
                {
                    isPairingTimeOut = true;
                    break;
                }

                if (_productName == Resx.StrResource.blacksharkv3pro_xbox || _productName == Resx.StrResource.blacksharkv3_xbox)
                {
                    bStep7 = GetAirohaDeviceConnectionStatus();
                    if (bStep7 == true)
                        break;
                }
                else
                {
                    bStep6 = GetAirohaDeviceConnectionStatus();
                    if (bStep6 == true)
                        break;
                }
            }
            UpdateUI();
        }

        /// <summary>
        /// Moves to page two. It sets the page flags, clears the replug flag, and disables the
        /// button until UpdateUI enables it again. It then lays out the product's page-two steps
        /// and runs Page2CheckDev on a new thread.
        /// </summary>
        void DoPage2()
        {
            _onPage2 = true;
            Common._is_replug_dongle_page = false;
            _needPage2 = false;
            btn_Pair.IsEnabled = false;
            btn_Pair.Content = Resx.StrResource.pair;

            if (_productName == Resx.StrResource.barracudaX)
            {
                if (_currentDevSolution == DeviceSolution.Avnera)
                {
                    step3.Content = Resx.StrResource.step2;
                    tblock_step3Message.Text = Resx.StrResource.plugtheheadset;
                    uc_step3.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri("/Images/bx.png", UriKind.Relative));

                    _currentHeadset = Common.BarracudaX_Headset_VidPid;
                }
                else
                {
                    panelStep.Visibility = Visibility.Visible;
                    panelStep3.Visibility = Visibility.Collapsed;
                    panelStep4.Visibility = Visibility.Collapsed;
                    panelStep5.Visibility = Visibility.Collapsed;
                    panelStep_replug.Visibility = Visibility.Collapsed;

                    // With an updated generic dongle the labels read steps 3 and 4 instead of 2
                    // and 3.
                    if (_is_dongle_updated == true && (Common._is_mabel_generic_dongle == true || Common._is_2024_generic_dongle == true))
                    {
                        step1.Content = Resx.StrResource.step3;
                        step2.Content = Resx.StrResource.step4;
                    }
                    else
                    {
                        step1.Content = Resx.StrResource.step2;
                        step2.Content = Resx.StrResource.step3;
                    }
                    tblock_step1Message.Text = Resx.StrResource.closeheadset;
                    uc_step1.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri("/Images/barracudaxoutline2.png", UriKind.Relative));

                    tblock_step2Message.Text = Resx.StrResource.enterpairmode;
                    uc_step2.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri("/Images/barracudaxoutline2.png", UriKind.Relative));
                }
            }
            else if (_productName == Resx.StrResource.blacksharkv2pro)
            {
                if (_currentDevSolution == DeviceSolution.Avnera)
                {
                    step3.Content = Resx.StrResource.step2;
                    tblock_step3Message.Text = Resx.StrResource.plugtheheadset;
                    uc_step3.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri("/Images/bsv2pro2.png", UriKind.Relative));

                    _currentHeadset = Common.BlackSharkV2Pro_Headset_VidPid;
                }
                else
                {
                    panelStep.Visibility = Visibility.Visible;
                    panelStep3.Visibility = Visibility.Collapsed;
                    panelStep4.Visibility = Visibility.Collapsed;
                    panelStep5.Visibility = Visibility.Collapsed;
                    panelStep_replug.Visibility = Visibility.Collapsed;

                    step1.Content = Resx.StrResource.step2;
                    step2.Content = Resx.StrResource.step3;
                    tblock_step1Message.Text = Resx.StrResource.closeheadset;
                    uc_step1.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri("/Images/barracudaxoutline2.png", UriKind.Relative));

                    tblock_step2Message.Text = Resx.StrResource.enterpairmode;
                    uc_step2.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri("/Images/barracudaxoutline2.png", UriKind.Relative));
                }
            }
            else if (_productName == Resx.StrResource.blacksharkv2props)
            {
                panelStep.Visibility = Visibility.Visible;
                panelStep3.Visibility = Visibility.Collapsed;
                panelStep4.Visibility = Visibility.Collapsed;
                panelStep5.Visibility = Visibility.Collapsed;
                panelStep_replug.Visibility = Visibility.Collapsed;

                if (_is_dongle_updated == true && Common._is_2024_generic_dongle == true)
                {
                    step1.Content = Resx.StrResource.step3;
                    step2.Content = Resx.StrResource.step4;
                }
                else
                {
                    step1.Content = Resx.StrResource.step2;
                    step2.Content = Resx.StrResource.step3;
                }

                tblock_step1Message.Text = Resx.StrResource.closeheadset;
                uc_step1.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri("/Images/barracudaxoutline2.png", UriKind.Relative));

                tblock_step2Message.Text = Resx.StrResource.enterpairmode;
                uc_step2.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri("/Images/barracudaxoutline2.png", UriKind.Relative));
            }
            else if (_productName == Resx.StrResource.blacksharkv2proxbox)
            {
                panelStep.Visibility = Visibility.Visible;
                panelStep3.Visibility = Visibility.Collapsed;
                panelStep4.Visibility = Visibility.Collapsed;
                panelStep5.Visibility = Visibility.Collapsed;
                panelStep_replug.Visibility = Visibility.Collapsed;

                if (_is_dongle_updated == true && Common._is_2024_generic_dongle == true)
                {
                    step1.Content = Resx.StrResource.step4;
                    step2.Content = Resx.StrResource.step5;
                }
                else
                {
                    step1.Content = Resx.StrResource.step3;
                    step2.Content = Resx.StrResource.step4;
                }

                tblock_step1Message.Text = Resx.StrResource.closeheadset;
                uc_step1.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri("/Images/barracudaxoutline2.png", UriKind.Relative));

                tblock_step2Message.Text = Resx.StrResource.enterpairmode;
                uc_step2.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri("/Images/barracudaxoutline2.png", UriKind.Relative));
            }
            else if (_productName == Resx.StrResource.hammerheadhs_ps5 || _productName == Resx.StrResource.hammerheadhs_xbox || _productName == Resx.StrResource.hammerhead_pro_hs ||
                _productName == Resx.StrResource.hammerheadhsmeta)
            {
                panelStep.Visibility = Visibility.Visible;
                panelStep3.Visibility = Visibility.Collapsed;
                panelStep4.Visibility = Visibility.Collapsed;
                panelStep5.Visibility = Visibility.Collapsed;
                panelStep_replug.Visibility = Visibility.Collapsed;

                if (_productName == Resx.StrResource.hammerheadhs_xbox)
                {
                    if (_is_dongle_updated == true && Common._is_2024_generic_dongle == true)
                    {
                        step1.Content = Resx.StrResource.step4;
                        step2.Content = Resx.StrResource.step5;
                    }
                    else
                    {
                        step1.Content = Resx.StrResource.step3;
                        step2.Content = Resx.StrResource.step4;
                    }
                }
                else
                {
                    if (_is_dongle_updated == true && Common._is_2024_generic_dongle == true)
                    {
                        step1.Content = Resx.StrResource.step3;
                        step2.Content = Resx.StrResource.step4;
                    }
                    else
                    {
                        step1.Content = Resx.StrResource.step2;
                        step2.Content = Resx.StrResource.step3;
                    }
                }
                
                tblock_step1Message.Text = Resx.StrResource.openchargingcase;
                uc_step1.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri("/Images/hammerheadhs_step2.png", UriKind.Relative));

                tblock_step2Message.Text = Resx.StrResource.enterearbudspairingmode;
                uc_step2.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri("/Images/hammerheadhs_step3.png", UriKind.Relative));
                // Thread.CurrentThread.Name compared with "ru-RU" selects a smaller font for the
                // second message.
                if (Thread.CurrentThread.Name == "ru-RU")
                {
                    tblock_step2Message.FontSize = 17;
                }
            }
            else if (_productName == Resx.StrResource.kaira_hs_xbox)
            {
                if (_is_dongle_updated == true && Common._is_2024_generic_dongle == true)
                {
                    step1.Content = Resx.StrResource.step4;
                    step2.Content = Resx.StrResource.step5;
                }
                else
                {
                    step1.Content = Resx.StrResource.step3;
                    step2.Content = Resx.StrResource.step4;
                }

                panelStep.Visibility = Visibility.Visible;
                panelStep3.Visibility = Visibility.Collapsed;
                panelStep4.Visibility = Visibility.Collapsed;
                panelStep5.Visibility = Visibility.Collapsed;
                panelStep_replug.Visibility = Visibility.Collapsed;
                tblock_step1Message.Text = Resx.StrResource.closeheadset;
                uc_step1.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri("/Images/kairapropsoutline2.png", UriKind.Relative));

                tblock_step2Message.Text = Resx.StrResource.enterpairmode;
                uc_step2.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri("/Images/kairapropsoutline2.png", UriKind.Relative));
            }
            else if (_productName == Resx.StrResource.kairaprohyperspeed)
            {
                panelStep.Visibility = Visibility.Visible;
                panelStep3.Visibility = Visibility.Collapsed;
                panelStep4.Visibility = Visibility.Collapsed;
                panelStep5.Visibility = Visibility.Collapsed;
                panelStep_replug.Visibility = Visibility.Collapsed;
                step1.Content = Resx.StrResource.step2;
                step2.Content = Resx.StrResource.step3;
                tblock_step1Message.Text = Resx.StrResource.closeheadset;
                uc_step1.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri("/Images/kairapropsoutline2.png", UriKind.Relative));

                tblock_step2Message.Text = Resx.StrResource.enterpairmode;
                uc_step2.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri("/Images/kairapropsoutline2.png", UriKind.Relative));
            }
            else if (_productName == Resx.StrResource.blacksharkv2hyperspeed ||
                _productName == Resx.StrResource.blacksharkv3pro ||
                _productName == Resx.StrResource.blacksharkv3 ||
                _productName == Resx.StrResource.blacksharkv3pro_ps ||
                _productName == Resx.StrResource.blacksharkv3_ps)
            {
                btn_Pair.Content = Resx.StrResource.pair;
                panelStep.Visibility = Visibility.Visible;
                panelStep3.Visibility = Visibility.Collapsed;
                panelStep4.Visibility = Visibility.Collapsed;
                panelStep5.Visibility = Visibility.Collapsed;
                panelStep_replug.Visibility = Visibility.Collapsed;
                step1.Content = Resx.StrResource.step3;
                step2.Content = Resx.StrResource.step4;

                tblock_step1Message.Text = Resx.StrResource.poweroffheadset + Resx.StrResource.plugintoheadset;
                uc_step1.StepComplete = false;
                uc_step1.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri("/Images/blacksharkv2hs_step3.png", UriKind.Relative));

                tblock_step2Message.Text = Resx.StrResource.unplugheadset;
                uc_step2.StepComplete = false;
                uc_step2.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri("/Images/blacksharkv2hs_step4.png", UriKind.Relative));

            }
            else if (_productName == Resx.StrResource.krakenv4pro || _productName == Resx.StrResource.krakenv4 || _productName == Resx.StrResource.krakenkittyv3pro)
            {
                panelStep.Visibility = Visibility.Visible;
                panelStep3.Visibility = Visibility.Collapsed;
                panelStep4.Visibility = Visibility.Collapsed;
                panelStep5.Visibility = Visibility.Collapsed;
                panelStep_replug.Visibility = Visibility.Collapsed;
                step1.Content = Resx.StrResource.step3;
                step2.Content = Resx.StrResource.step4;

                tblock_step1Message.Text = Resx.StrResource.poweroffheadset + Resx.StrResource.plugintoheadset;
                uc_step1.StepComplete = false;
                uc_step1.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri("/Images/KrakenV4_Step3.png", UriKind.Relative));

                tblock_step2Message.Text = Resx.StrResource.unplugheadset;
                uc_step2.StepComplete = false;
                uc_step2.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri("/Images/KrakenV4_Step4.png", UriKind.Relative));
            }
            else if (_productName == Resx.StrResource.barracudachromaX)
            {
                panelStep.Visibility = Visibility.Visible;
                panelStep3.Visibility = Visibility.Collapsed;
                panelStep4.Visibility = Visibility.Collapsed;
                panelStep5.Visibility = Visibility.Collapsed;
                panelStep_replug.Visibility = Visibility.Collapsed;
                step1.Content = Resx.StrResource.step3;
                step2.Content = Resx.StrResource.step4;

                tblock_step1Message.Text = Resx.StrResource.poweroffheadset + Resx.StrResource.plugintoheadset;
                uc_step1.StepComplete = false;
                uc_step1.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri("/Images/KrakenV4_Step3.png", UriKind.Relative));

                tblock_step2Message.Text = Resx.StrResource.unplugheadset;
                uc_step2.StepComplete = false;
                uc_step2.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri("/Images/KrakenV4_Step4.png", UriKind.Relative));
            }
            else if (_productName == Resx.StrResource.barracudapro || _productName == Resx.StrResource.barracuda)
            {
                if (_is_dongle_updated == true && (Common._is_mabel_generic_dongle == true || Common._is_2024_generic_dongle == true))
                {
                    step3.Content = Resx.StrResource.step4;
                }
                else
                {
                    step3.Content = Resx.StrResource.step3;
                }

                panelStep.Visibility = Visibility.Collapsed;
                panelStep3.Visibility = Visibility.Visible;
                panelStep4.Visibility = Visibility.Collapsed;
                panelStep5.Visibility = Visibility.Collapsed;
                panelStep_replug.Visibility = Visibility.Collapsed;
            }
            else if (_productName == Resx.StrResource.kairaproforps || _productName == Resx.StrResource.kairaforps)
            {
                if (_is_dongle_updated == true && Common._is_2024_generic_dongle == true)
                {
                    step3.Content = Resx.StrResource.step4;
                }
                else
                {
                    step3.Content = Resx.StrResource.step3;
                }

                panelStep.Visibility = Visibility.Collapsed;
                panelStep3.Visibility = Visibility.Visible;
                panelStep4.Visibility = Visibility.Collapsed;
                panelStep5.Visibility = Visibility.Collapsed;
                panelStep_replug.Visibility = Visibility.Collapsed;
            }
            else if (_productName == Resx.StrResource.blacksharkv3x_xbox)
            {
                panelStep.Visibility = Visibility.Collapsed;
                panelStep3.Visibility = Visibility.Visible;
                panelStep4.Visibility = Visibility.Collapsed;
                panelStep5.Visibility = Visibility.Collapsed;
                panelStep_replug.Visibility = Visibility.Collapsed;

                step3.Content = Resx.StrResource.step3;
                tblock_step3Message.Text = Resx.StrResource.plugintoheadset;
                uc_step3.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri("/Images/BSV3X_ConnectHeadset.png", UriKind.Relative));
            }
            else if (_productName == Resx.StrResource.blacksharkv3pro_xbox || _productName == Resx.StrResource.blacksharkv3_xbox)
            {
                _need_airoha_xbox_page3 = true;
                btn_Pair.Content = Resx.StrResource.next;

                panelStep.Visibility = Visibility.Visible;
                panelStep3.Visibility = Visibility.Collapsed;
                panelStep4.Visibility = Visibility.Collapsed;
                panelStep5.Visibility = Visibility.Collapsed;
                panelStep_replug.Visibility = Visibility.Collapsed;

                step1.Content = Resx.StrResource.step2;
                step2.Content = Resx.StrResource.step3;

                uc_step1.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri("/Images/blacksharkv2hs_step1.png", UriKind.Relative));
                uc_step2.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri("/Images/blacksharkv2hs_step2.png", UriKind.Relative));
                tblock_step1Message.Text = Resx.StrResource.pluginhsdongle;
                tblock_step2Message.Text = Resx.StrResource.unplughsdongle;

                // Fresh key for the _xbox Airoha pair. It is written to the dongle on this page
                // and later to the headset.
                UUID = Guid.NewGuid().ToByteArray();
            }
            else if (_productName == Resx.StrResource.hammerheadv3hyperspeed)
            {
                btn_Pair.Content = Resx.StrResource.next;

                MaskLayer.Visibility = Visibility.Collapsed;

                panelStep.Visibility = Visibility.Collapsed;
                panelStep3.Visibility = Visibility.Visible;
                panelStep4.Visibility = Visibility.Collapsed;
                panelStep5.Visibility = Visibility.Collapsed;
                panelStep_replug.Visibility = Visibility.Collapsed;

                step3.Content = Resx.StrResource.step3;
                tblock_step3Message.Text = Resx.StrResource.openchargingcase;
                uc_step3.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri("/Images/OpenChargingCase.png", UriKind.Relative));
            }

            // Device work runs off the UI thread. Page2CheckDev ends with UpdateUI, which posts
            // back to the dispatcher.
            Thread thread = new Thread(Page2CheckDev);
            thread.Start();
        }

        /// <summary>
        /// Starts the device work for the page just shown: reopen the Avnera headset, start the
        /// AudioWise scan, write the Airoha key, open the Actions headset, or wait for the wireless
        /// link. It ends with UpdateUI, except when the link check fails.
        /// </summary>
        void Page2CheckDev()
        {
            if (_productName == Resx.StrResource.barracudaX)
            {
                if (_currentDevSolution == DeviceSolution.Avnera)
                {
                    _devlistener.AddDevice(_currentHeadset);
                    _connHeadset = OpenAVDev(true);
                }
                else
                {
                    // Scanning continues until _dev_onHIDScanResult accepts a headset, and the
                    // timer restarts it every 2 s.
                    _timer.Start();
                    StartScanAWHeadset();
                }
            }
            else if (_productName == Resx.StrResource.blacksharkv2pro)
            {
                if (_currentDevSolution == DeviceSolution.Avnera)
                {
                    _devlistener.AddDevice(_currentHeadset);
                    _connHeadset = OpenAVDev(true);
                }
                else
                {
                    _timer.Start();
                    StartScanAWHeadset();
                }
            }
            else if (_productName == Resx.StrResource.blacksharkv2hyperspeed ||
                _productName == Resx.StrResource.krakenv4pro ||
                _productName == Resx.StrResource.krakenv4 ||
                _productName == Resx.StrResource.barracudachromaX ||
                _productName == Resx.StrResource.blacksharkv3pro ||
                _productName == Resx.StrResource.blacksharkv3pro_ps ||
                _productName == Resx.StrResource.blacksharkv3 ||
                _productName == Resx.StrResource.blacksharkv3_ps ||
                _productName == Resx.StrResource.krakenkittyv3pro)
            {
                if (OpenAirohaDevice(false) == true)
                    bStep3 = WriteSirkKeyToDevice(false);
            }
            else if (_productName == Resx.StrResource.blacksharkv3pro_xbox || _productName == Resx.StrResource.blacksharkv3_xbox)
            {
                // The _xbox pair comes here twice: on page two for the dongle key, and on the
                // headset page for the headset key.
                if (_on_airoha_xbox_page3)
                {
                    if (OpenAirohaDevice(false) == true)
                        bStep4 = WriteSirkKeyToDevice(false);
                }
                else
                {
                    if (OpenAirohaDevice(true))
                        bStep2 = WriteSirkKeyToDevice(true);
                }
            }
            else if (_productName == Resx.StrResource.blacksharkv3x_xbox)
            {
                bStep3 = _connHeadset = OpenActionsDevice(false);
            }
            else if (_productName == Resx.StrResource.hammerheadv3hyperspeed)
            {
                OnCheckWirelessConnectionAfterPairing();
                // A failed link check opens the failure window on the dispatcher and skips
                // UpdateUI.
                if (_isHammerheadV3HSPairingSuccess == false)
                {
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        Congratulation win_content = new Congratulation(_productName, false);
                        win_content.Show();
                        Close();
                    }));
                    return;
                }
                bStep3 = _isHammerheadV3HSPairingSuccess;
            }
            else
            {
                _timer.Start();
                StartScanAWHeadset();
            }
            UpdateUI();
        }

        /// <summary>
        /// Shows the _xbox headset page. It disables Pair until the headset key and unplug ticks
        /// arrive, then runs Page2CheckDev on a new thread to write the headset key.
        /// </summary>
        void DoAirohaXboxPage3()
        {
            _on_airoha_xbox_page3 = true;
            btn_Pair.IsEnabled = false;
            btn_Pair.Content = Resx.StrResource.pair;
            _need_airoha_xbox_page3 = false;

            if (_productName == Resx.StrResource.blacksharkv3pro_xbox || _productName == Resx.StrResource.blacksharkv3_xbox)
            {
                panelStep.Visibility = Visibility.Visible;
                panelStep3.Visibility = Visibility.Collapsed;
                panelStep4.Visibility = Visibility.Collapsed;
                panelStep5.Visibility = Visibility.Collapsed;
                panelStep_replug.Visibility = Visibility.Collapsed;

                step1.Content = Resx.StrResource.step3;
                step2.Content = Resx.StrResource.step4;

                tblock_step1Message.Text = Resx.StrResource.poweroffheadset + Resx.StrResource.plugintoheadset;
                uc_step1.StepComplete = false;
                uc_step1.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri("/Images/blacksharkv2hs_step3.png", UriKind.Relative));

                tblock_step2Message.Text = Resx.StrResource.unplugheadset;
                uc_step2.StepComplete = false;
                uc_step2.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri("/Images/blacksharkv2hs_step4.png", UriKind.Relative));
            }
            else if (_productName == Resx.StrResource.blacksharkv3x_xbox)
            {
                panelStep.Visibility = Visibility.Visible;
                panelStep3.Visibility = Visibility.Collapsed;
                panelStep4.Visibility = Visibility.Collapsed;
                panelStep5.Visibility = Visibility.Collapsed;
                panelStep_replug.Visibility = Visibility.Collapsed;

                step1.Content = Resx.StrResource.step3;

                tblock_step1Message.Text = Resx.StrResource.plugintoheadset;
                uc_step1.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri("/Images/KrakenV4_Step3.png", UriKind.Relative));
            }

            Thread thread = new Thread(() =>
            {
                Page2CheckDev();
            });
            thread.Start();
        }

        /// <summary>
        /// Enter on the focused image closes the window.
        /// </summary>
        void Image_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                this.Close();
            }
        }

        void Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.Close();
        }
        #endregion<Pairing Operation>

        #region<Hammerhead V3 HyperSpeed>
        /// <summary>
        /// Runs the blocking pairing sequence off the UI thread. It then returns to the dispatcher
        /// to remove the mask and either open page two or show failure.
        /// </summary>
        void HammerheadV3HS_PairingThread()
        {
            bool bPaired = OnHammerheadV3HyperSpeedPairing();

            Dispatcher.BeginInvoke(new Action(() =>
            {
                MaskLayer.Visibility = Visibility.Collapsed;
                if (bPaired)
                {
                    btn_Back.IsEnabled = true;
                    DoPage2();
                }
                else
                {
                    Congratulation win_content = new Congratulation(_productName, false);
                    win_content.Show();
                    this.Close();
                }
            }));
        }

        /// <summary>
        /// Writes UUID to the dongle and then, through the charging case, to the earbud side,
        /// reading it back from the earbud side. Every failure closes the open handle, clears
        /// _isHammerheadV3HSPairingStarted and returns false, so the steps must run in this order.
        /// </summary>
        bool OnHammerheadV3HyperSpeedPairing()
        {
            _isHammerheadV3HSPairingStarted = true;
            // The same VID is used for both devices. The PIDs come from the Common entries.
            ushort vid = 0x1532;
            ushort pid_Dongle = Convert.ToUInt16(Common.HammerheadV3_HS_Dongle_VidPid.strPID, 16);
            ushort pid_Dock = Convert.ToUInt16(Common.HammerheadV3_HS_ChargeCase_VidPid.strPID, 16);

            IntPtr transferHandle = HammerheadV3HSPairing.OpenDevice(vid, pid_Dongle);
            if (transferHandle == IntPtr.Zero)
            {
                _isHammerheadV3HSPairingStarted = false;
                return false;
            }

            // Report length 62 for the dongle session. It is set to 64 before the case-side
            // session is opened later.
            HammerheadV3HSPairing.SetReportLength(62);

            // unlock userdefined
            if (HammerheadV3HSPairing.UnLockDeviceUsersetting(transferHandle, true) == false)
            {
                HammerheadV3HSPairing.CloseDevice(transferHandle);
                _isHammerheadV3HSPairingStarted = false;
                return false;
            }

            //write dynamic id to dongle
            if (HammerheadV3HSPairing.WriteDeviceSirkKeyEx(transferHandle, UUID, 16, false) == false)
            {
                HammerheadV3HSPairing.CloseDevice(transferHandle);
                _isHammerheadV3HSPairingStarted = false;
                return false;
            }

            HammerheadV3HSPairing.LockDeviceUsersetting(transferHandle, true);

            HammerheadV3HSPairing.CloseDevice(transferHandle);

            //control dock enter eata transfer
            transferHandle = CaseProtocolCmdLib.OpenDevice(vid, pid_Dock);
            if (transferHandle == IntPtr.Zero)
            {
                _isHammerheadV3HSPairingStarted = false;
                return false;
            }

            // dock enter mp mode characteristic write
            if (CaseProtocolCmdLib.EnterDeviceUpgradeMode(transferHandle) != 0)
            {
                CaseProtocolCmdLib.CloseDevice(transferHandle);
                _isHammerheadV3HSPairingStarted = false;
                return false;
            }
            //delay 3000ms
            Thread.Sleep(3000);

            //eata channel select characteristic write
            byte mode = 0;
            if (CaseProtocolCmdLib.SwitchEarbudUpgradeChannel(transferHandle, 0x01, ref mode) != 0)
            {
                CaseProtocolCmdLib.CloseDevice(transferHandle);
                _isHammerheadV3HSPairingStarted = false;
                return false;
            }

            // dock program wait read
            Thread.Sleep(1000);
            byte errCode = 0;
            byte statusCode = 0;

            //earbuds status check success characteristic read
            if (CaseProtocolCmdLib.GetEarbudsUpgradeStatus(transferHandle, 0xA1, ref errCode, ref statusCode) != 0)
            {
                CaseProtocolCmdLib.CloseDevice(transferHandle);
                _isHammerheadV3HSPairingStarted = false;
                return false;
            }

            // dock program wait read
            Thread.Sleep(100);

            // earbuds status progress characteristic read
            if (CaseProtocolCmdLib.GetEarbudsUpgradeStatus(transferHandle, 0xB1, ref errCode, ref statusCode) != 0)
            {
                CaseProtocolCmdLib.CloseDevice(transferHandle);
                _isHammerheadV3HSPairingStarted = false;
                return false;
            }

            CaseProtocolCmdLib.CloseDevice(transferHandle);

            // dock program wait charge contral disconnect
            Thread.Sleep(500);

            // Changes the report length for the second HammerheadV3HSPairing session, which opens
            // the case PID instead of the dongle.
            HammerheadV3HSPairing.SetReportLength(64);
            //reconnect device
            transferHandle = HammerheadV3HSPairing.OpenDevice(vid, pid_Dock);
            if (transferHandle == IntPtr.Zero)
            {
                _isHammerheadV3HSPairingStarted = false;
                return false;
            }

            Thread.Sleep(200);

            // unlock device userdefined
            if (HammerheadV3HSPairing.UnLockDeviceUsersetting(transferHandle, false) == false)
            {
                HammerheadV3HSPairing.CloseDevice(transferHandle);
                _isHammerheadV3HSPairingStarted = false;
                return false;
            }

            Thread.Sleep(200);

            //write dynamic id
            if (HammerheadV3HSPairing.WriteDeviceSirkKeyEx(transferHandle, UUID, 16, true) == false)
            {
                HammerheadV3HSPairing.CloseDevice(transferHandle);
                _isHammerheadV3HSPairingStarted = false;
                return false;
            }

            Thread.Sleep(300);

            //compare dynamic id
            byte[] dongle_key = new byte[16];
            if (HammerheadV3HSPairing.ReadDeviceSirkKeyEx(transferHandle, dongle_key, 16, false) == false)
            {
                HammerheadV3HSPairing.CloseDevice(transferHandle);
                _isHammerheadV3HSPairingStarted = false;
                return false;
            }

            // The read-back must match all 16 bytes of UUID. SequenceEqual also needs equal
            // lengths, which holds for two 16-byte arrays.
            if (dongle_key.SequenceEqual(UUID) == false)
            {
                HammerheadV3HSPairing.CloseDevice(transferHandle);
                _isHammerheadV3HSPairingStarted = false;
                return false;
            }

            // lock device userdefined
            HammerheadV3HSPairing.LockDeviceUsersetting(transferHandle, false);

            HammerheadV3HSPairing.CloseDevice(transferHandle);

            //delay 2s
            Thread.Sleep(2000);

            // The flag is cleared on success as on each failure, so listener events are handled
            // again afterwards.
            _isHammerheadV3HSPairingStarted = false;

            return true;
        }

        /// <summary>
        /// Polls the dongle's wireless status while page two is showing. It makes up to 501 passes
        /// with a 200 ms wait each, at least about 100 s, and each pass opens the dongle, reads the
        /// status and closes it. Success needs a command status of 0x02 and, with
        /// connectionStatusRwType fixed at 0x01, a device_mode of 0x0003.
        /// </summary>
        void OnCheckWirelessConnectionAfterPairing()
        {
            _isHammerheadV3HSPairingSuccess = false;
            int trycount = 0;
            while (_onPage2 == true)
            {
                // trycount++ tests the value before the increment. Passes run with values 0 to
                // 500, and the break comes when it reads 501.
                if (trycount++ > 500)
                {
                    break;
                }

                Thread.Sleep(200);
                IxtelinProtocolLib.setProtocolGlobalSettings(0x02, 64, false);
                IntPtr transferHandle = IxtelinProtocolLib.openDevice(0x1532, Convert.ToUInt16(Common.HammerheadV3_HS_Dongle_VidPid.strPID, 16));
                // A failed open just moves on to the next pass. When _onPage2 turns false, for
                // example after Back, the loop ends early with the flag still false.
                if (transferHandle != IntPtr.Zero)
                {
                    ushort device_mode = 0x00;
                    ushort link_mode = 0x00;
                    ushort connectionStatusRwType = 0x01;
                    bool checkDongleWirelessStatus = false;

                    IxtelinProtocolLib.setTransactionId(0x60);
                    uint asicCmdStatus = IxtelinProtocolLib.getAudioWirelessConnectionStatus(transferHandle, connectionStatusRwType, ref device_mode, ref link_mode);
                    if (connectionStatusRwType == 0x01)
                    {
                        checkDongleWirelessStatus = device_mode == 0x0003;
                    }
                    else if (connectionStatusRwType == 0x00)
                    {
                        checkDongleWirelessStatus = link_mode == 0x0001;
                    }
                    if (asicCmdStatus != 0x02 || checkDongleWirelessStatus == false)
                    {
                        IxtelinProtocolLib.closeDevice(transferHandle);
                        continue;
                    }

                    IxtelinProtocolLib.closeDevice(transferHandle);
                    _isHammerheadV3HSPairingSuccess = true;
                    return;
                }
            }
        }

        /// <summary>
        /// Probe only: opens the dongle (report length 62) or the charging case and closes it at
        /// once. True means the device accepted the open.
        /// </summary>
        bool OnOpenHammerheadV3HS(bool bDongle)
        {
            ushort vid = 0x1532;
            ushort pid_Dongle = Convert.ToUInt16(Common.HammerheadV3_HS_Dongle_VidPid.strPID, 16);
            ushort pid_Dock = Convert.ToUInt16(Common.HammerheadV3_HS_ChargeCase_VidPid.strPID, 16);

            if (bDongle)
            {
                HammerheadV3HSPairing.SetReportLength(62);
                IntPtr transferHandle = HammerheadV3HSPairing.OpenDevice(vid, pid_Dongle);
                if (transferHandle == IntPtr.Zero)
                    return false;

                HammerheadV3HSPairing.CloseDevice(transferHandle);
            }
            else
            {
                IntPtr transferHandle = CaseProtocolCmdLib.OpenDevice(vid, pid_Dock);
                if (transferHandle == IntPtr.Zero)
                    return false;

                CaseProtocolCmdLib.CloseDevice(transferHandle);
            }
            return true;
        }
        #endregion<Hammerhead V3 HyperSpeed>
    }
}
