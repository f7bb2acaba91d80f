/*
 * Runs a firmware upgrade for a generic dongle as a chain of stages, and each stage starts only
 * after the one before it succeeds. One background worker opens the HID device, and a second
 * extracts the product's dongle and USB firmware images from a resource file into the FW folder. A
 * plain thread then flashes the dongle image while another polls progress into the UI. The USB
 * image is written next, either through the HID OTA object or by an external downloader process,
 * and old-type dongles also get their stored VID/PID and name rewritten. State passes between
 * stages through is_failed, the current_*_fw_path fields and the target_product_* fields. Any
 * failure swaps this window for the failure view, and success deletes the extracted images and
 * opens the pairing window.
 */
using System.Diagnostics;
using System.Windows;
using System.Windows.Input;

using VelleNia.Resx;
using VelleNia.Utility;
using static VelleNia.Utility.Common;
using System.Threading.Tasks;
using System.IO;
using System.Threading;
using System.Resources;
using System;
using System.ComponentModel;
using AWHID;
namespace VelleNia.Views
{
    /// <summary>Interaction logic for GenericDongleUpgrade.xaml</summary>
    public partial class GenericDongleUpgrade : System.Windows.Window
    {
        /// <summary>
        /// VID/PID of the dongle in its current state. It is used to open the device and is handed
        /// to the failure view.
        /// </summary>
        private VidPid dongle_vid_pid;
        /// <summary>
        /// Single HID OTA session shared by all stages. It is opened in OpenGenericDongle, flashes
        /// both images on the old-type path, and is closed in OnClosed.
        /// </summary>
        private AW_HID_OTA _AW_HID_OTA = new AW_HID_OTA();
        /// <summary>
        /// Sticky failure flag. Once set, later OnReleaseDongleFW calls return early and the parse
        /// stage reports failure instead of flashing.
        /// </summary>
        private bool is_failed = false;
        private CancellationToken cancellationToken;
        /// <summary>
        /// Relative path of the external downloader run for the USB image on 2024-type dongles.
        /// </summary>
        private const string YUI_HID_DOWNLOADER = "USB//YST USB Image HID Downloader.exe";
        /// <summary>
        /// Output paths under the application's FW folder. OnReleaseDongleFW creates these files at
        /// run time, and OnRemoveTemporaryFWFile deletes the pair in use after success.
        /// </summary>
        private string t1_dongle_fw_path = AppDomain.CurrentDomain.SetupInformation.ApplicationBase + @"FW\t1_dongle_fw.img";
        private string t1_usb_fw_path = AppDomain.CurrentDomain.SetupInformation.ApplicationBase + @"FW\t1_usb_fw.img";
        private string t2_dongle_fw_path = AppDomain.CurrentDomain.SetupInformation.ApplicationBase + @"FW\t2_dongle_fw.img";
        private string t2_usb_fw_path = AppDomain.CurrentDomain.SetupInformation.ApplicationBase + @"FW\t2_usb_fw.img";
        private string t3_dongle_fw_path = AppDomain.CurrentDomain.SetupInformation.ApplicationBase + @"FW\t3_dongle_fw.img";
        private string t3_usb_fw_path = AppDomain.CurrentDomain.SetupInformation.ApplicationBase + @"FW\t3_usb_fw.img";

        /// <summary>
        /// Set by the parse stage to the pair of images it extracted. They stay empty if no product
        /// branch matched.
        /// </summary>
        private string current_dongle_fw_path = String.Empty;
        private string current_usb_fw_path = String.Empty;
        /// <summary>
        /// Product label passed in by the caller. It selects the firmware branch and is handed on
        /// to the failure and pairing windows.
        /// </summary>
        private string product_name = String.Empty;
        /// <summary>
        /// One worker per stage. Each RunWorkerCompleted handler runs on the UI thread and starts
        /// the next stage.
        /// </summary>
        BackgroundWorker _background_open_device = new BackgroundWorker();
        BackgroundWorker _background_parse_FW = new BackgroundWorker();
        BackgroundWorker _background_USB_update = new BackgroundWorker();
        BackgroundWorker _background_edit_vidpid = new BackgroundWorker();

        /// <summary>
        /// Image paths for products whose branch does not test the dongle type.
        /// </summary>
        private string krps_dg_fw_path = AppDomain.CurrentDomain.SetupInformation.ApplicationBase + @"FW\kaira_ps_dongle_fw.img";
        private string krps_usb_fw_path = AppDomain.CurrentDomain.SetupInformation.ApplicationBase + @"FW\kaira_ps_usb_fw.img";
        private string krprops_dg_fw_path = AppDomain.CurrentDomain.SetupInformation.ApplicationBase + @"FW\kaira_pro_ps_dongle_fw.img";
        private string krprops_usb_fw_path = AppDomain.CurrentDomain.SetupInformation.ApplicationBase + @"FW\kaira_pro_ps_usb_fw.img";
        private string krxbox_dg_fw_path = AppDomain.CurrentDomain.SetupInformation.ApplicationBase + @"FW\kaira_xbox_dongle_fw.img";
        private string krxbox_usb_fw_path = AppDomain.CurrentDomain.SetupInformation.ApplicationBase + @"FW\kaira_xbox_usb_fw.img";
        private string bsv2props_dg_fw_path = AppDomain.CurrentDomain.SetupInformation.ApplicationBase + @"FW\bsv2_pro_ps_dongle_fw.img";
        private string bsv2props_usb_fw_path = AppDomain.CurrentDomain.SetupInformation.ApplicationBase + @"FW\bsv2_pro_ps_usb_fw.img";
        private string bsv2proxbox_dg_fw_path = AppDomain.CurrentDomain.SetupInformation.ApplicationBase + @"FW\bsv2_pro_xbox_dongle_fw.img";
        private string bsv2proxbox_usb_fw_path = AppDomain.CurrentDomain.SetupInformation.ApplicationBase + @"FW\bsv2_pro_xbox_usb_fw.img";
        private string hmhdps_dg_path = AppDomain.CurrentDomain.SetupInformation.ApplicationBase + @"FW\hmhd_ps_dongle_fw.img";
        private string hmhdps_usb_path = AppDomain.CurrentDomain.SetupInformation.ApplicationBase + @"FW\hmhd_ps_usb_fw.img";
        private string hmhdxbox_dg_path = AppDomain.CurrentDomain.SetupInformation.ApplicationBase + @"FW\hmhd_xbox_dongle_fw.img";
        private string hmhdxbox_usb_path = AppDomain.CurrentDomain.SetupInformation.ApplicationBase + @"FW\hmhd_xbox_usb_fw.img";
        private string hmhdm_dg_path = AppDomain.CurrentDomain.SetupInformation.ApplicationBase + @"FW\hmhd_meta_dongle_fw.img";
        private string hmhdm_usb_path = AppDomain.CurrentDomain.SetupInformation.ApplicationBase + @"FW\hmhd_meta_usb_fw.img";
        private string hmhdpro_dg_path = AppDomain.CurrentDomain.SetupInformation.ApplicationBase + @"FW\hmhd_pro_dongle_fw.img";
        private string hmhdpro_usb_path = AppDomain.CurrentDomain.SetupInformation.ApplicationBase + @"FW\hmhd_pro_usb_fw.img";

        private string brcx_dg_path = AppDomain.CurrentDomain.SetupInformation.ApplicationBase + @"FW\barracuda_x_dongle_fw.img";
        private string brcx_usb_path = AppDomain.CurrentDomain.SetupInformation.ApplicationBase + @"FW\barracuda_x_usb_fw.img";

        private string brcpr25_dg_path = AppDomain.CurrentDomain.SetupInformation.ApplicationBase + @"FW\brc_pro_2025_dongle_fw.img";
        private string brcpr25_usb_path = AppDomain.CurrentDomain.SetupInformation.ApplicationBase + @"FW\brc_pro_2025_usb_fw.img";

        private string brc_25_dg_path = AppDomain.CurrentDomain.SetupInformation.ApplicationBase + @"FW\barracuda_2025_dongle_fw.img";
        private string brc_25_usb_path = AppDomain.CurrentDomain.SetupInformation.ApplicationBase + @"FW\barracuda_2025_usb_fw.img";

        /// <summary>
        /// Wires all worker handlers before anything starts, then kicks off the first stage. The
        /// rest of the chain follows from each completion handler.
        /// </summary>
        public GenericDongleUpgrade(string sProduct, VidPid vidpidDongle)
        {
            InitializeComponent();
            product_name = sProduct;
            this.lb_CurrentTitle.Content = sProduct;

            dongle_vid_pid = vidpidDongle;
            _background_open_device.DoWork += _background_open_device_DoWork;
            _background_open_device.RunWorkerCompleted += _background_open_device_RunWorkerCompleted;

            _background_parse_FW.DoWork += _background_parse_FW_DoWork;
            _background_parse_FW.RunWorkerCompleted += _background_parse_FW_RunWorkerCompleted;
            _background_USB_update.DoWork += _background_USB_update_DoWork;
            _background_USB_update.RunWorkerCompleted += _background_USB_update_RunWorkerCompleted;

            _background_edit_vidpid.DoWork += _background_edit_vidpid_DoWork;
            _background_edit_vidpid.RunWorkerCompleted += _background_edit_vidpid_RunWorkerCompleted;

            // The IsBusy guard keeps a worker from being started twice, because RunWorkerAsync
            // throws while the worker is still running.
            if (!_background_open_device.IsBusy)
            {
                _background_open_device.RunWorkerAsync();
            }

        }

        private void _background_open_device_DoWork(object sender, DoWorkEventArgs e)
        {
            // Delay before the first open attempt, on top of the per-attempt delay in
            // OpenGenericDongle.
            Thread.Sleep(1000);
            if (OpenGenericDongle())
            {
                e.Result = 1;
            }
            else
            {
                e.Result = 0;
            }

        }



        /// <summary>
        /// Runs on the UI thread. A result of 0 does nothing here, because OpenGenericDongle has
        /// already scheduled the failure view.
        /// </summary>
        private void _background_open_device_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (Convert.ToInt32(e.Result) == 1)
            {
                if (!_background_parse_FW.IsBusy)
                {
                    _background_parse_FW.RunWorkerAsync();
                }
            }
        }

        /// <summary>
        /// Chooses the firmware pair from the product name and dongle-type flags, extracts both
        /// images, and records their paths. The branches are tested in order and the first match
        /// wins. For example, a barracudaX product on an old-type dongle takes the t3 branch even
        /// when the 2024 flag is also set. No match sets is_failed.
        /// </summary>
        private void _background_parse_FW_DoWork(object sender, DoWorkEventArgs e)
        {
           
            // Only the three old-type branches set target_product_vidpid and target_product_name.
            // They are read only by the edit-VID/PID stage, which runs only for old-type dongles.
            if (product_name == StrResource.barracudapro && Common._is_mabel_generic_dongle)
            {
                OnReleaseDongleFW(t1_dongle_fw_path, Common.t1_dongle_sector, Common.t1_dongle_filesize);
                OnReleaseDongleFW(t1_usb_fw_path, Common.t1_usb_sector, Common.t1_usb_filesize);
                current_dongle_fw_path = t1_dongle_fw_path;
                current_usb_fw_path = t1_usb_fw_path;
                target_product_vidpid = Common.BarracudaPro_Dongle_AW_VidPid;
                target_product_name = Common.BarracudaPro_Product_Name;
            }else if (product_name == StrResource.barracuda && Common._is_mabel_generic_dongle)
            {
                OnReleaseDongleFW(t2_dongle_fw_path, Common.t2_dongle_sector, Common.t2_dongle_filesize);
                OnReleaseDongleFW(t2_usb_fw_path, Common.t2_usb_sector, Common.t2_usb_filesize);
                current_dongle_fw_path = t2_dongle_fw_path;
                current_usb_fw_path = t2_usb_fw_path;
                target_product_vidpid = Common.Barracuda_Dongle_AW_VidPid;
                target_product_name = Common.Barracuda_Product_Name;
            }else if (product_name == StrResource.barracudaX && Common._is_mabel_generic_dongle)
            {
                OnReleaseDongleFW(t3_dongle_fw_path, Common.t3_dongle_sector, Common.t3_dongle_filesize);
                OnReleaseDongleFW(t3_usb_fw_path, Common.t3_usb_sector, Common.t3_usb_filesize);
                current_dongle_fw_path = t3_dongle_fw_path;
                current_usb_fw_path = t3_usb_fw_path;
                target_product_vidpid = Common.BarracudaX_BT_Dongle_AW_VidPid;
                target_product_name = Common.BarracudaX_Product_Name;
            }
            else if (product_name == StrResource.barracudaX && Common._is_2024_generic_dongle)
            {
                // From here on, branches extract images but leave the target fields untouched,
                // since no VID/PID rewrite follows for them.
                OnReleaseDongleFW(brcx_dg_path, Common.brcx_dongle_sector, Common.brcx_dongle_size);
                OnReleaseDongleFW(brcx_usb_path, Common.brcx_usb_sector, Common.brcx_usb_size);
                current_dongle_fw_path = brcx_dg_path;
                current_usb_fw_path = brcx_usb_path;
            }
            else if (product_name == StrResource.kairaforps)
            {
                // The branches from here on check only the product name, not the dongle-type
                // flags.
                OnReleaseDongleFW(krps_dg_fw_path, Common.krps_dongle_sector, Common.krps_dongle_size);
                OnReleaseDongleFW(krps_usb_fw_path, Common.krps_usb_sector, Common.krps_usb_size);
                current_dongle_fw_path = krps_dg_fw_path;
                current_usb_fw_path = krps_usb_fw_path;
            }
            else if (product_name == StrResource.kairaproforps)
            {
                OnReleaseDongleFW(krprops_dg_fw_path, Common.krpps_dongle_sector, Common.krpps_dongle_size);
                OnReleaseDongleFW(krprops_usb_fw_path, Common.krpps_usb_sector, Common.krpps_usb_size);
                current_dongle_fw_path = krprops_dg_fw_path;
                current_usb_fw_path = krprops_usb_fw_path;
            }
            else if (product_name == StrResource.kaira_hs_xbox)
            {
                OnReleaseDongleFW(krxbox_dg_fw_path, Common.krxb_dongle_sector, Common.krxb_dongle_size);
                OnReleaseDongleFW(krxbox_usb_fw_path, Common.krxb_usb_sector, Common.krxb_usb_size);
                current_dongle_fw_path = krxbox_dg_fw_path;
                current_usb_fw_path = krxbox_usb_fw_path;
            }
            else if (product_name == StrResource.blacksharkv2props)
            {
                OnReleaseDongleFW(bsv2props_dg_fw_path, Common.bsv2pp_dongle_sector, Common.bsv2pp_dongle_size);
                OnReleaseDongleFW(bsv2props_usb_fw_path, Common.bsv2pp_usb_sector, Common.bsv2pp_usb_size);
                current_dongle_fw_path = bsv2props_dg_fw_path;
                current_usb_fw_path = bsv2props_usb_fw_path;
            }
            else if (product_name == StrResource.blacksharkv2proxbox)
            {
                OnReleaseDongleFW(bsv2proxbox_dg_fw_path, Common.bsv2px_dongle_sector, Common.bsv2px_dongle_size);
                OnReleaseDongleFW(bsv2proxbox_usb_fw_path, Common.bsv2px_usb_sector, Common.bsv2px_usb_size);
                current_dongle_fw_path = bsv2proxbox_dg_fw_path;
                current_usb_fw_path = bsv2proxbox_usb_fw_path;
            }
            else if (product_name == StrResource.hammerheadhs_ps5)
            {
                OnReleaseDongleFW(hmhdps_dg_path, Common.hhp_dongle_sector, Common.hhp_dongle_size);
                OnReleaseDongleFW(hmhdps_usb_path, Common.hhp_usb_sector, Common.hhp_usb_size);
                current_dongle_fw_path = hmhdps_dg_path;
                current_usb_fw_path = hmhdps_usb_path;
            }
            else if (product_name == StrResource.hammerheadhs_xbox)
            {
                OnReleaseDongleFW(hmhdxbox_dg_path, Common.hhx_dongle_sector, Common.hhx_dongle_size);
                OnReleaseDongleFW(hmhdxbox_usb_path, Common.hhx_usb_sector, Common.hhx_usb_size);
                current_dongle_fw_path = hmhdxbox_dg_path;
                current_usb_fw_path = hmhdxbox_usb_path;
            }
            else if (product_name == StrResource.hammerheadhsmeta)
            {
                OnReleaseDongleFW(hmhdm_dg_path, Common.hhm_dongle_sector, Common.hhm_dongle_size);
                OnReleaseDongleFW(hmhdm_usb_path, Common.hhm_usb_sector, Common.hhm_usb_size);
                current_dongle_fw_path = hmhdm_dg_path;
                current_usb_fw_path = hmhdm_usb_path;
            }
            else if (product_name == StrResource.hammerhead_pro_hs)
            {
                OnReleaseDongleFW(hmhdpro_dg_path, Common.hhpr_dongle_sector, Common.hhpr_dongle_size);
                OnReleaseDongleFW(hmhdpro_usb_path, Common.hhpr_usb_sector, Common.hhpr_usb_size);
                current_dongle_fw_path = hmhdpro_dg_path;
                current_usb_fw_path = hmhdpro_usb_path;
            }else if (product_name == StrResource.barracudapro && Common._is_2024_generic_dongle)
            {
                OnReleaseDongleFW(brcpr25_dg_path, Common.mbt1_25_dongle_sector, Common.mbt1_25_dongle_size);
                OnReleaseDongleFW(brcpr25_usb_path, Common.mbt1_25_usb_sector, Common.mbt1_25_usb_size);
                current_dongle_fw_path = brcpr25_dg_path;
                current_usb_fw_path = brcpr25_usb_path;
            }
            else if (product_name == StrResource.barracuda && Common._is_2024_generic_dongle)
            {
                OnReleaseDongleFW(brc_25_dg_path, Common.mbt2_25_dongle_sector, Common.mbt2_25_dongle_size);
                OnReleaseDongleFW(brc_25_usb_path, Common.mbt2_25_usb_sector, Common.mbt2_25_usb_size);
                current_dongle_fw_path = brc_25_dg_path;
                current_usb_fw_path = brc_25_usb_path;
            }
            else
            {
                // An unknown product flashes nothing, and the completion handler sees the flag and
                // shows the failure view.
                is_failed = true;
            }


        }

        /// <summary>
        /// Runs on the UI thread. It loads the extracted dongle image into the OTA object and, if
        /// an image is present, starts the blocking flash on a separate thread so the window stays
        /// responsive.
        /// </summary>
        private void _background_parse_FW_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (is_failed)
            {
                OnFailed();
            }
            else
            {
                // Only the dongle image is given to the OTA object here. The USB image path is
                // read later by the USB update stage.
                _AW_HID_OTA.setAWDongleImage(current_dongle_fw_path);

                // A missing or unreadable image leads to the failure view without any write to the
                // device.
                if (_AW_HID_OTA.hasAWImage())
                {
                    _AW_HID_OTA.checkImage();
                    Thread t = new Thread(delegate ()
                    {
                        updating();
                    });
                    t.Start();
                }
                else
                {
                    OnFailed();
                }
            }
        }


        /// <summary>
        /// Binary .resources file beside the executable that holds every firmware image, split into
        /// numbered chunks.
        /// </summary>
        public static string resfile = AppDomain.CurrentDomain.SetupInformation.ApplicationBase + @"GenericDongleFW.resources";

        /// <summary>
        /// Rebuilds one image file from the resource file. The total size comes from the entry
        /// named by filesize. Byte-array entries named sector0, sector1, and so on are then
        /// appended until at least that many bytes are written. For example, a size of 3000 with
        /// 1024-byte chunks writes chunks 0, 1 and 2, which is 3072 bytes. Any exception, such as a
        /// missing key, sets is_failed.
        /// </summary>
        private void OnReleaseDongleFW(string path, string sector, string filesize)
        {
            // Once one extraction fails, later calls do nothing, so a failed dongle image also
            // skips the USB image.
            if (is_failed)
            {
                return;
            }
            try
            {
                using FileStream fileStream = new FileStream(path, FileMode.Create);
                using BinaryWriter bWriter = new BinaryWriter(fileStream);
                using ResourceSet rs = new ResourceSet(resfile);
                // FileMode.Create on the line above truncates any leftover file from an earlier
                // run before the chunks are written.
                Int64 offset = Convert.ToInt64(rs.GetObject(filesize));
                Int64 written = 0;
                int i = 0;
                // A size of 0 or less writes nothing and leaves an empty file.
                while (written < offset)
                {
                    // The chunk index is the decimal counter appended to the sector prefix. A
                    // missing key yields null, and reading its Length then throws into the catch
                    // below.
                    var bytes = (byte[])rs.GetObject(sector + (i++));
                    written += bytes.Length;
                    bWriter.Write(bytes);
                }
                fileStream.Close();
                bWriter.Close();
                rs.Close();
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                is_failed = true;
            }
        }

        /// <summary>
        /// Tries to open the dongle up to five times, waiting 500 ms before each try, and returns
        /// as soon as the connection reports connected. Failing five times, or any exception,
        /// schedules the failure view before returning false.
        /// </summary>
        private bool OpenGenericDongle()
        {
            int count = 5;
            while (count > 0)
            {
                System.Threading.Thread.Sleep(500);
                count--;
                try
                {
                    // VID and PID are stored as hex strings and parsed with base 16. For example,
                    // "1A2B" becomes 0x1A2B.
                    _AW_HID_OTA.open(Convert.ToUInt16(dongle_vid_pid.strVID, 16), Convert.ToUInt16(dongle_vid_pid.strPID, 16));
                    if (_AW_HID_OTA.IS_HID_Connected)
                    {
                        return true;
                    }
                }
                catch (Exception)
                {
                    // An exception stops the retries at once instead of using up the remaining
                    // attempts.
                    is_failed = true;
                    OnFailed();
                    return false;
                }

            }
            OnFailed();
            return false;
        }

        /// <summary>
        /// Safe to call from any thread. It hops to a pool task and then marshals onto the UI
        /// thread to open the failure view and close this window.
        /// </summary>
        private void OnFailed()
        {
            Task.Run(() =>
            {
                this.Dispatcher.Invoke(delegate
                {
                    UpdateFailView win = new UpdateFailView(product_name, dongle_vid_pid);
                    win.Show();
                    this.Close();
                });
            }, cancellationToken);
        }

        private void SvgViewbox_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Releases the HID device however the window closes, whether on success, failure or user
        /// dismissal.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            _AW_HID_OTA.close();
        }


        #region dev upgrade
        /// <summary>
        /// Keeps the progress-polling loop alive while the dongle image is being written.
        /// </summary>
        private bool is_dongle_update = false;

        /// <summary>
        /// Set only by the old-type branches of the parse stage, then written into the dongle by
        /// the edit-VID/PID stage.
        /// </summary>
        VidPid target_product_vidpid;
        string target_product_name;
        /// <summary>
        /// Runs on its own thread. It starts the progress poller, blocks in the dongle flash, stops
        /// the poller, and then starts the USB image stage. An exception from the flash stops the
        /// poller and shows the failure view.
        /// </summary>
        private void updating()
        {
            try
            {
                is_dongle_update = true;
                // The poller needs its own thread because update() blocks this one until the flash
                // ends.
                Thread thread = new Thread(delegate ()
                {
                    showProgressBar();
                });
                thread.Start();
                Console.WriteLine("_AW_HID_OTA.update()");

                // Blocking call. Control returns only after the dongle image write has finished or
                // thrown.
                _AW_HID_OTA.update();

                is_dongle_update = false;
                // Clearing the flag ends the poll loop at its next check. The interrupt wakes the
                // poller from its sleep at once, which is caught as ThreadInterruptedException.
                thread.Interrupt();
                Thread.Sleep(200);
                if (!_background_USB_update.IsBusy)
                {
                    _background_USB_update.RunWorkerAsync();
                }

            }
            catch
            {
                is_dongle_update = false;
                OnFailed();
            }
        }
        /// <summary>
        /// Polls the OTA progress every 500 ms while is_dongle_update is true. An interrupt is the
        /// normal way to end it. Any other exception shows the failure view.
        /// </summary>
        void showProgressBar()
        {
            try
            {
                while (is_dongle_update)
                {
                    performStep();
                    Thread.Sleep(500);
                }
            }

            catch (ThreadInterruptedException e)
            {
                Console.WriteLine("ThreadInterruptedException=" + e.Message);
            }

            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                OnFailed();
            }

        }

        /// <summary>
        /// Maps raw OTA progress onto the bar so the dongle stage never reaches 100. The final jump
        /// to 100 is made only after the USB image succeeds. For example, 1 becomes 0, 50 becomes
        /// 48, and 100 becomes 98 after the cap.
        /// </summary>
        private void performStep()
        {
            this.Dispatcher.Invoke(delegate
            {
                int progress = _AW_HID_OTA.getProgress();
                // Takes 2 off every reading and floors it at 0.
                if (progress > 2)
                {
                    progress -= 2;
                }
                else
                {
                    progress = 0;
                }

                // Caps the bar at 98 so it cannot show completion early.
                if (progress > 98)
                {
                    progress = 98;
                }
                uc_update.Percentage = progress;
            });
        }

        /// <summary>
        /// Writes the USB image, choosing the method by dongle type, and sets Result to 1 on
        /// success. If neither flag is set, Result stays null. Convert.ToInt32 turns null into 0,
        /// so the completion handler then shows the failure view.
        /// </summary>
        private void _background_USB_update_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                // Old-type dongles take the USB image as a parsed image buffer through the
                // still-open HID session.
                if (Common._is_mabel_generic_dongle)
                {
                    FileInfo fi = new FileInfo(current_usb_fw_path);
                    AWHID.AW_MXIC_Image firmware_file = new AW_MXIC_Image(fi.FullName);
                    _AW_HID_OTA.update_usb_mxic(firmware_file.ImageData);

                    e.Result = 1;
                }
                else if (Common._is_2024_generic_dongle)
                {
                    // On 2024-type dongles the HID handle is closed first so the external
                    // downloader can open the device itself.
                    _AW_HID_OTA.close();
                    FileInfo fi = new FileInfo(current_usb_fw_path);
                    // Formats the IDs as four-digit uppercase hex for the downloader. For example,
                    // 0x1A2 becomes "01A2".
                    var vid = _AW_HID_OTA.VID.ToString("X").PadLeft(4, '0');
                    var pid = _AW_HID_OTA.PID.ToString("X").PadLeft(4, '0');

                    using (Process process = new Process())
                    {
                        process.StartInfo.UseShellExecute = false;
                        process.StartInfo.FileName = YUI_HID_DOWNLOADER;
                        process.StartInfo.CreateNoWindow = true;
                        process.StartInfo.RedirectStandardOutput = true;
                        // The working directory is the FW folder, so the bare image file name in
                        // the arguments resolves to the extracted file.
                        process.StartInfo.WorkingDirectory = fi.DirectoryName;

                        // The arguments pass the image name, a /f switch and the device's VID and
                        // PID.
                        process.StartInfo.Arguments = "/script " + fi.Name + " /f /vd " + vid + " /pd " + pid;
                        process.Start();
                        bool is_success = false;
                        // Reads all output until the process closes its stream, so this worker
                        // waits for the downloader to finish.
                        while (!process.StandardOutput.EndOfStream)
                        {
                            string line = process.StandardOutput.ReadLine();
                            if (line.Trim().Length > 0)
                            {
                                Console.WriteLine(line);
                                // Success is judged only by this text appearing on some output
                                // line, not by the exit code.
                                if (line.IndexOf("Write Image Success") != -1)
                                {
                                    is_success = true;
                                    e.Result = 1;
                                }
                            }
                        }
                        // No success line means failure, even when the process exits normally.
                        if (!is_success)
                        {
                            e.Result = 0;
                        }
                    }

                }

            }
            catch
            {
                // Covers errors such as the downloader not being found or the image not being
                // readable.
                e.Result = 0;
            }
        }

        /// <summary>
        /// Runs on the UI thread. On success it fills the bar and then either starts the VID/PID
        /// rewrite on old-type dongles or finishes directly on 2024-type dongles.
        /// </summary>
        private void _background_USB_update_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (Convert.ToInt32(e.Result) == 1)
            {
                // Already on the UI thread here, so Invoke runs the delegate synchronously.
                this.Dispatcher.Invoke(delegate
                {
                    uc_update.Percentage = 100;
                    System.Threading.Thread.Sleep(200);
                    // Old-type dongles need their identity rewritten before the extracted files
                    // are deleted and pairing starts.
                    if (Common._is_mabel_generic_dongle)
                    {
                        if (!_background_edit_vidpid.IsBusy)
                        {
                            _background_edit_vidpid.RunWorkerAsync();
                        }
                    }
                    else if (Common._is_2024_generic_dongle)
                    {
                        // The 2024 path has no rewrite step, so it cleans up and moves to pairing
                        // here.
                        OnRemoveTemporaryFWFile();
                        Common._is_replug_dongle_page = true;
                        PairingWindow win = new PairingWindow(product_name);
                        win.Show();
                        this.Close();
                    }
                });

            }
            else
            {
                OnFailed();
            }
        }

        /// <summary>
        /// Reads the dongle's stored device info, replaces the USB VID, PID and device name with
        /// the target product's values, and writes it back. Any exception yields 0.
        /// </summary>
        private void _background_edit_vidpid_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                AW_MXIC_DeviceInfo dev_info = _AW_HID_OTA.AW_READ_MXIC_DEVICE_INFO();
                // The target VID/PID strings hold bare hex digits, so "0x" is prefixed before
                // conversion.
                dev_info.USB_VID = Common.toUInt16("0x" + target_product_vidpid.strVID);
                dev_info.USB_PID = Common.toUInt16("0x" + target_product_vidpid.strPID);
                // Trimmed so no surrounding whitespace is stored in the device name.
                dev_info.DEVICE_NAME = target_product_name.Trim();
                _AW_HID_OTA.AW_WRITE_MXIC_DEVICE_INFO(dev_info);
                e.Result = 1;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                e.Result = 0;
            }
        }

        /// <summary>
        /// Last stage for old-type dongles. Success deletes the extracted images and opens the
        /// pairing window. Failure shows the failure view and leaves the files in place.
        /// </summary>
        private void _background_edit_vidpid_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (Convert.ToInt32(e.Result) == 1)
            {
                OnRemoveTemporaryFWFile();
                Common._is_replug_dongle_page = true;
                PairingWindow win = new PairingWindow(product_name);
                win.Show();
                this.Close();
            }
            else
            {
                OnFailed();
            }
        }

        /// <summary>
        /// Deletes the two images this run extracted. Files that are already missing are skipped.
        /// </summary>
        private void OnRemoveTemporaryFWFile()
        {
            FileInfo fi = new FileInfo(current_dongle_fw_path);
            FileInfo fi2 = new FileInfo(current_usb_fw_path);
            if (fi.Exists)
            {
                fi.Delete();
            }
            if (fi2.Exists)
            {
                fi2.Delete();
            }
        }



        #endregion

        /// <summary>
        /// Lets the borderless window be dragged. DragMove throws if the left button is not down,
        /// and the empty catch ignores that.
        /// </summary>
        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                this.DragMove();
            }
            catch (Exception)
            {
            }

        }

        /// <summary>
        /// Forwards the mouse-up to the base Window handling.
        /// </summary>
        private void Window_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
        }

        /// <summary>
        /// Pressing Enter on the image closes the window, which also closes the HID device through
        /// OnClosed.
        /// </summary>
        private void Image_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                this.Close();
            }
        }

        /// <summary>
        /// Clicking the image closes the window the same way as Enter.
        /// </summary>
        private void Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Close();
        }
    }

}
