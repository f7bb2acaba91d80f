/*
 * Holds the shared constants, switches and helpers for the dongle-update code. It defines
 * process-wide flags, USB vendor/product ID pairs, device names and resource key names for
 * firmware images. There are three helpers: hex text to a 16-bit number, a zero-terminated byte
 * buffer to a string, and ending the vendor's desktop apps. Every field is static, and the flags
 * and names are not readonly, so a change made anywhere is seen by every later reader. Nothing
 * here takes a lock.
 */
using System;
using System.Diagnostics;
using System.Text;

namespace VelleNia.Utility
{
    /// <summary>
    /// Being static, the class has no instance, so all its state lives once per process and starts
    /// with the initial values below.
    /// </summary>
    public static class Common
    {
        // The vendor's desktop apps that hold the headset while they run.
        private static readonly string[] _ixtelinApps = { "Ixtelin Synapse", "Ixtelin Synapse 3", "Ixtelin Central", "IxtelinAppEngine" };

        /// <summary>
        /// These switches start false and keep whatever was last assigned until the process ends.
        /// Nothing here resets them, and concurrent writers are not coordinated.
        /// </summary>
        public static bool _is_replug_dongle_page = false;
        public static bool _is_mabel_generic_dongle = false;
        public static bool _is_2024_generic_dongle = false;
        public static bool is_dummy = false;
        /// <summary>
        /// The leading space lets this be appended straight to a name, e.g. "Name" + Dummy gives
        /// "Name (Dummy)".
        /// </summary>
        public static string Dummy = " (Dummy)";

        // The device names that GenericDongleUpgrade writes into an updated dongle.
        public static string BarracudaPro_Product_Name = "Ixtelin Barracuda Pro";
        /// <summary>
        /// Unlike the VidPid fields these names are not readonly, so any assignment replaces the
        /// text for every later use.
        /// </summary>
        public static string Barracuda_Product_Name = "Ixtelin Barracuda";
        public static string BarracudaX_Product_Name = "Ixtelin Barracuda X";

        /// <summary>
        /// Each pair is built from two four-digit hex strings. readonly only stops the field from
        /// pointing at another object, so whether the pair itself can change depends on VidPid.
        /// </summary>
        public static readonly VidPid BarracudaX_Dongle_Avnera_VidPid = new VidPid("1532", "0536");
        public static readonly VidPid BarracudaX_BT_Dongle_AW_VidPid = new VidPid("1532", "0552");
        public static readonly VidPid BarracudaPro_Dongle_AW_VidPid = new VidPid("1532", "053A");
        public static readonly VidPid Barracuda_Dongle_AW_VidPid = new VidPid("1532", "053C");
        public static readonly VidPid BarracudaChromaX_Airoha_Dongle_VidPid = new VidPid("1532", "0574");
        public static readonly VidPid BlackSharkV2Pro_Dongle_Avnera_VidPid = new VidPid("1532", "0528");
        public static readonly VidPid BlackSharkV2Pro_Dongle_AW_VidPid = new VidPid("1532", "0555");
        public static readonly VidPid BlackSharkV2_HS_Dongle_VidPid = new VidPid("1532", "0565");
        public static readonly VidPid BlackSharkV3Pro_HS_Dongle_VidPid = new VidPid("1532", "0577");
        public static readonly VidPid BlackSharkV3Pro_HS_Headset_VidPid = new VidPid("1532", "0576");
        public static readonly VidPid BlackSharkV3_HS_Dongle_VidPid = new VidPid("1532", "057A");
        public static readonly VidPid BlackSharkV3_HS_Headset_VidPid = new VidPid("1532", "0579");
        public static readonly VidPid BlackSharkV3X_HS_Dongle_VidPid = new VidPid("1532", "057D");
        public static readonly VidPid KairaPro_HS_Dongle_AW_VidPid = new VidPid("1532", "0544");
        public static readonly VidPid Hammerhead_Pro_HS_Dongle_AW_VidPid = new VidPid("1532", "1507");
        public static readonly VidPid HammerheadV3_HS_Dongle_VidPid = new VidPid("1532", "0A61");
        public static readonly VidPid KrakenV3Pro_Dongle_VidPid = new VidPid("1532", "052C");
        public static readonly VidPid KrakenV3Pro_Headset_VidPid = new VidPid("1532", "052D");
        public static readonly VidPid KrakenV4Pro_Airoha_Dongle_VidPid = new VidPid("1532", "0568");
        public static readonly VidPid KrakenV4Pro_Airoha_Headset_VidPid = new VidPid("1532", "0567");
        public static readonly VidPid KrakenV4_Airoha_Dongle_VidPid = new VidPid("1532", "056C");
        public static readonly VidPid KrakenV4_Airoha_Headset_VidPid = new VidPid("1532", "056B");
        public static readonly VidPid KrakenKittyV3Pro_Airoha_Dongle_VidPid = new VidPid("1532", "0588");
        public static readonly VidPid KrakenKittyV3Pro_Airoha_Headset_VidPid = new VidPid("1532", "0587");

        // These IDs are not public: each field has its own placeholder PID.
        public static readonly VidPid AW_2024_Generic_Dongle_VidPid = new VidPid("1532", "FF00");
        /// <summary>
        /// The only difference between this field and the one above is the PID, so code matching a
        /// generic dongle must check whichever of the two it expects.
        /// </summary>
        public static readonly VidPid AW_2024_Generic_Dongle_VidPid_Correct = new VidPid("1532", "FF01");
        public static readonly VidPid BarracudaChromaX_Airoha_Headset_VidPid = new VidPid("1532", "FF02");
        public static readonly VidPid BarracudaPro_2025_AW_Dongle_VidPid = new VidPid("1532", "FF03");
        public static readonly VidPid BarracudaX_BT_Dongle_AW_RP_VidPid = new VidPid("1532", "FF04");
        public static readonly VidPid BarracudaX_Dongle_AW_VidPid = new VidPid("1532", "FF05");
        public static readonly VidPid BarracudaX_Headset_VidPid = new VidPid("1532", "FF06");
        public static readonly VidPid Barracuda_2025_AW_Dongle_VidPid = new VidPid("1532", "FF07");
        public static readonly VidPid Barracuda_Generic_Dongle_AW_VidPid = new VidPid("1532", "FF08");
        public static readonly VidPid BlackSharkV2Pro_Headset_VidPid = new VidPid("1532", "FF09");
        public static readonly VidPid BlackSharkV2Pro_PS_Dongle_AW_VidPid = new VidPid("1532", "FF0A");
        public static readonly VidPid BlackSharkV2Pro_XBOX_Dongle_AW_VidPid = new VidPid("1532", "FF0B");
        public static readonly VidPid BlackSharkV2_HS_Headset_VidPid = new VidPid("1532", "FF0C");
        public static readonly VidPid BlackSharkV3Pro_HS_PS_Dongle_VidPid = new VidPid("1532", "FF0D");
        public static readonly VidPid BlackSharkV3Pro_HS_PS_Headset_VidPid = new VidPid("1532", "FF0E");
        public static readonly VidPid BlackSharkV3Pro_HS_XBOX_Dongle_VidPid = new VidPid("1532", "FF0F");
        public static readonly VidPid BlackSharkV3Pro_HS_XBOX_Headset_VidPid = new VidPid("1532", "FF10");
        public static readonly VidPid BlackSharkV3X_HS_Headset_VidPid = new VidPid("1532", "FF11");
        public static readonly VidPid BlackSharkV3X_HS_PS_Dongle_VidPid = new VidPid("1532", "FF12");
        public static readonly VidPid BlackSharkV3X_HS_PS_Headset_VidPid = new VidPid("1532", "FF13");
        public static readonly VidPid BlackSharkV3X_HS_XBOX_Dongle_VidPid = new VidPid("1532", "FF14");
        public static readonly VidPid BlackSharkV3X_HS_XBOX_Headset_VidPid = new VidPid("1532", "FF15");
        public static readonly VidPid BlackSharkV3_HS_PS_Dongle_VidPid = new VidPid("1532", "FF16");
        public static readonly VidPid BlackSharkV3_HS_PS_Headset_VidPid = new VidPid("1532", "FF17");
        public static readonly VidPid BlackSharkV3_HS_XBOX_Dongle_VidPid = new VidPid("1532", "FF18");
        public static readonly VidPid BlackSharkV3_HS_XBOX_Headset_VidPid = new VidPid("1532", "FF19");
        public static readonly VidPid HammerheadV3_HS_ChargeCase_VidPid = new VidPid("1532", "FF1A");
        public static readonly VidPid Hammerhead_HS_Meta_Dongle_AW_VidPid = new VidPid("1532", "FF1B");
        public static readonly VidPid Hammerhead_HS_PS5_Dongle_AW_VidPid = new VidPid("1532", "FF1C");
        public static readonly VidPid Hammerhead_HS_XBOX_Dongle_AW_VidPid = new VidPid("1532", "FF1D");
        public static readonly VidPid KairaForPS_Dongle_AW_VidPid = new VidPid("1532", "FF1E");
        public static readonly VidPid KairaProForPS_Dongle_AW_VidPid = new VidPid("1532", "FF1F");
        public static readonly VidPid Kaira_HS_XBOX_Dongle_AW_VidPid = new VidPid("1532", "FF20");

        // The keys of GenericDongleFW.resources: chunk i of an image is its *_sector key + i, its length the *_filesize or *_size key.
        public const string t1_dongle_sector = "t1_dongle_sector";
        /// <summary>
        /// The first three families (t1 to t3) name their length key *_filesize, while every later
        /// family uses *_size. Code that builds a key from a prefix must follow that split, or the
        /// lookup finds no entry. Being const, these strings are compiled into the code that uses
        /// them.
        /// </summary>
        public const string t1_dongle_filesize = "t1_dongle_filesize";
        public const string t1_usb_sector = "t1_usb_sector";
        public const string t1_usb_filesize = "t1_usb_filesize";
        public const string t2_dongle_sector = "t2_dongle_sector";
        public const string t2_dongle_filesize = "t2_dongle_filesize";
        public const string t2_usb_sector = "t2_usb_sector";
        public const string t2_usb_filesize = "t2_usb_filesize";
        public const string t3_dongle_sector = "t3_dongle_sector";
        public const string t3_dongle_filesize = "t3_dongle_filesize";
        public const string t3_usb_sector = "t3_usb_sector";
        public const string t3_usb_filesize = "t3_usb_filesize";
        public const string brcx_dongle_sector = "brcx_dongle_sector";
        public const string brcx_dongle_size = "brcx_dongle_size";
        public const string brcx_usb_sector = "brcx_usb_sector";
        public const string brcx_usb_size = "brcx_usb_size";
        public const string krps_dongle_sector = "krps_dongle_sector";
        public const string krps_dongle_size = "krps_dongle_size";
        public const string krps_usb_sector = "krps_usb_sector";
        public const string krps_usb_size = "krps_usb_size";
        public const string krpps_dongle_sector = "krpps_dongle_sector";
        public const string krpps_dongle_size = "krpps_dongle_size";
        public const string krpps_usb_sector = "krpps_usb_sector";
        public const string krpps_usb_size = "krpps_usb_size";
        public const string krxb_dongle_sector = "krxb_dongle_sector";
        public const string krxb_dongle_size = "krxb_dongle_size";
        public const string krxb_usb_sector = "krxb_usb_sector";
        public const string krxb_usb_size = "krxb_usb_size";
        public const string bsv2pp_dongle_sector = "bsv2pp_dongle_sector";
        public const string bsv2pp_dongle_size = "bsv2pp_dongle_size";
        public const string bsv2pp_usb_sector = "bsv2pp_usb_sector";
        public const string bsv2pp_usb_size = "bsv2pp_usb_size";
        public const string bsv2px_dongle_sector = "bsv2px_dongle_sector";
        public const string bsv2px_dongle_size = "bsv2px_dongle_size";
        public const string bsv2px_usb_sector = "bsv2px_usb_sector";
        public const string bsv2px_usb_size = "bsv2px_usb_size";
        public const string hhp_dongle_sector = "hhp_dongle_sector";
        public const string hhp_dongle_size = "hhp_dongle_size";
        public const string hhp_usb_sector = "hhp_usb_sector";
        public const string hhp_usb_size = "hhp_usb_size";
        public const string hhx_dongle_sector = "hhx_dongle_sector";
        public const string hhx_dongle_size = "hhx_dongle_size";
        public const string hhx_usb_sector = "hhx_usb_sector";
        public const string hhx_usb_size = "hhx_usb_size";
        public const string hhm_dongle_sector = "hhm_dongle_sector";
        public const string hhm_dongle_size = "hhm_dongle_size";
        public const string hhm_usb_sector = "hhm_usb_sector";
        public const string hhm_usb_size = "hhm_usb_size";
        public const string hhpr_dongle_sector = "hhpr_dongle_sector";
        public const string hhpr_dongle_size = "hhpr_dongle_size";
        public const string hhpr_usb_sector = "hhpr_usb_sector";
        public const string hhpr_usb_size = "hhpr_usb_size";
        public const string mbt1_25_dongle_sector = "mbt1_25_dongle_sector";
        public const string mbt1_25_dongle_size = "mbt1_25_dongle_size";
        public const string mbt1_25_usb_sector = "mbt1_25_usb_sector";
        public const string mbt1_25_usb_size = "mbt1_25_usb_size";
        public const string mbt2_25_dongle_sector = "mbt2_25_dongle_sector";
        public const string mbt2_25_dongle_size = "mbt2_25_dongle_size";
        public const string mbt2_25_usb_sector = "mbt2_25_usb_sector";
        public const string mbt2_25_usb_size = "mbt2_25_usb_size";

        /// <summary>
        /// Reads the whole string as base-16 digits, e.g. "1A" gives 26 and "FFFF" gives 65535. A
        /// non-hex character throws FormatException, and a value above FFFF throws
        /// OverflowException rather than wrapping.
        /// </summary>
        public static UInt16 toUInt16(string value)
        {
            return Convert.ToUInt16(value, 16);
        }

        /// <summary>
        /// Decodes bytes up to the first zero, which works for fixed-size buffers padded with
        /// zeros. For example {0x41, 0x42, 0x00, 0x43} gives "AB", and the byte after the zero is
        /// ignored.
        /// </summary>
        public static string getUTF8(byte[] data)
        {
            // IndexOf returns -1 when there is no zero byte, and the next line then decodes the
            // whole array. An empty array gives -1 and so an empty string, while a null array
            // throws here.
            int length = Array.IndexOf(data, (byte)0);
            // Encoding.UTF8 replaces invalid byte sequences with the replacement character instead
            // of throwing, so a corrupt buffer still yields a string.
            return Encoding.UTF8.GetString(data, 0, length < 0 ? data.Length : length);
        }

        /// <summary>
        /// Ends every running process whose name matches an entry in _ixtelinApps. It returns
        /// nothing and swallows failures, so a caller cannot tell whether any process survived.
        /// </summary>
        public static void CloseIxtelinApps()
        {
            foreach (string name in _ixtelinApps)
            {
                // GetProcessesByName matches the name without an extension and can return several
                // processes for one name. It returns an empty array when none run, and the loop
                // then does nothing.
                foreach (Process process in Process.GetProcessesByName(name))
                {
                    // Kill can fail, for example when the process has already exited or access is
                    // refused. Catching here lets the loop go on to the other processes and names
                    // instead of aborting.
                    try
                    {
                        process.Kill();
                        // Kill does not wait for the process to end, so this waits up to 5000 ms
                        // for each one. With several matches the delays add up, and a process
                        // still running after the timeout is left as is.
                        process.WaitForExit(5000);
                    }
                    catch (Exception)
                    {
                    }
                    // Placed outside the try so the handle is released even when Kill or
                    // WaitForExit throws.
                    process.Dispose();
                }
            }
        }
    }
}
