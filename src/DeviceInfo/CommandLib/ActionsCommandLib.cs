/*
 * P/Invoke bindings let managed code drive devices through two native DLLs and create shared
 * memory through kernel32. Most ActionsSolutionCommandLib calls act on the pointer returned by
 * OpenDevice until CloseDevice. EnterUpdateMode, GetUpdateResult and ReBoot instead address the
 * device by vendor and product id. The ActHID calls pass no handle, so the open device is held
 * inside ActHID.dll from ActHID_IniDev to ActHID_ReleaseDev. Wherever a buffer length is typed as
 * byte, one transfer is capped at 255 bytes.
 */
using System;
using System.Runtime.InteropServices;

namespace MelriZa
{
    public static class ActionsCommandLib {

        //Common interface

        [DllImport("ActionsSolutionCommandLib.dll", EntryPoint = "Open", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr OpenDevice(ushort vid, ushort pid, int state);

        [DllImport("ActionsSolutionCommandLib.dll", EntryPoint = "Close", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr CloseDevice(IntPtr handle);

        /// <summary>
        /// The caller allocates version and passes its size as len, because the byte[] reaches
        /// native code as a pinned pointer without its length. For example, new byte[16] goes with
        /// len 16, and the bytes the native side fills in are visible in the array afterwards.
        /// </summary>
        [DllImport("ActionsSolutionCommandLib.dll", EntryPoint = "GetFWVersionEx", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool GetVersionEx(IntPtr handle, byte[] version, byte len);

        [DllImport("ActionsSolutionCommandLib.dll", EntryPoint = "GetDongleFWVersionEx", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool GetDongleVersionEx(IntPtr handle, byte[] version, byte len);

        [DllImport("ActionsSolutionCommandLib.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool EnterUpdateMode(ushort vid, ushort pid, int nIndex);

        [DllImport("ActionsSolutionCommandLib.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool SendUpdateData(IntPtr handle, byte[] data, byte len);

        [DllImport("ActionsSolutionCommandLib.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool GetUpdateResult(ushort vid, ushort pid);

        [DllImport("ActionsSolutionCommandLib.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool ReBoot(ushort vid, ushort pid, int nIndex);

        /// <summary>
        /// Sends one chunk per call; len is a byte, so each chunk holds at most 255 bytes.
        /// </summary>
        [DllImport("ActionsSolutionCommandLib.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool DownloadFirmware(IntPtr handle, int nIndex, int remain_pkt, byte[] data, byte len);

        // delay
        [DllImport("ActionsSolutionCommandLib.dll", EntryPoint = "delay", CallingConvention = CallingConvention.Cdecl)]
        public static extern void Delay(float ms);

        [DllImport("ActionsSolutionCommandLib.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool ReadNotifyMsg(IntPtr handle, byte[] data, byte len);

        [DllImport("ActionsSolutionCommandLib.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool GetDSPFWVersionEx(IntPtr handle, byte[] version, byte len);

        /// <summary>
        /// ref bool crosses as a 4-byte Win32 BOOL, so the native side writes an int that maps back
        /// as zero to false and any other value to true.
        /// </summary>
        [DllImport("ActionsSolutionCommandLib.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool GetWirelessConnectionStatus(IntPtr handle, ref bool bConnect);

        [DllImport("ActionsSolutionCommandLib.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool SetDevicePairingMode(IntPtr handle, byte pairing_status, byte device);

        [DllImport("ActionsSolutionCommandLib.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool GetDeviceChargingStatus(IntPtr handle, ref byte charging_status);



        [DllImport("ActionsSolutionCommandLib.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool SetDevicePairingMIDCode(IntPtr handle, byte[] remote_mid, byte length);

        [DllImport("ActionsSolutionCommandLib.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool GetDevicePairingMIDCode(IntPtr handle, byte[] mid_codes, byte length);


        //ActHID.dll
        [DllImport("ActHID.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int ActHID_IniDev(ushort vid, ushort pid, byte[] report_ids, byte[] report_nums);

        [DllImport("ActHID.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int ActHID_ReleaseDev();

        /// <summary>
        /// path uses the default ANSI charset, so on Windows it must be representable in the system
        /// code page.
        /// </summary>
        [DllImport("ActHID.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int ActHID_DownFW(string path, int dev_index);

        [DllImport("ActHID.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int ActHID_Write(byte[] buffer, int length);

        [DllImport("ActHID.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int ActHID_Read(byte report_id, byte[] buffer, int length, int timeout, int cycle_times);

        /// <summary>
        /// Mirrors the Win32 PAGE_* and SEC_* values for flProtect; one page protection is ORed
        /// with section flags, e.g. PageReadWrite | SectionCommit = 0x8000004.
        /// </summary>
        [Flags]
        public enum FileMapProtection : uint
        {
            PageReadonly = 0x02,
            PageReadWrite = 0x04,
            PageWriteCopy = 0x08,
            PageExecuteRead = 0x20,
            PageExecuteReadWrite = 0x40,
            SectionCommit = 0x8000000,
            SectionImage = 0x1000000,
            SectionNoCache = 0x10000000,
            SectionReserve = 0x4000000,
        }

        /// <summary>
        /// Mirrors the Win32 FILE_MAP_* bits for dwDesiredAccess; FileMapRead | FileMapWrite gives
        /// 0x6.
        /// </summary>
        [Flags]
        public enum FileMapAccess : uint
        {
            FileMapCopy = 0x0001,
            FileMapWrite = 0x0002,
            FileMapRead = 0x0004,
            FileMapAllAccess = 0x001f,
            fileMapExecute = 0x0020,
        }

        /// <summary>
        /// The size goes in two 32-bit halves: 4 GiB plus 16 bytes is high 1, low 16. CharSet.Auto
        /// binds CreateFileMappingW on Windows, and SetLastError lets Marshal.GetLastWin32Error
        /// explain a zero return.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Auto)]
        public static extern IntPtr CreateFileMapping(
            IntPtr hFile,
            IntPtr lpFileMappingAttributes,
            FileMapProtection flProtect,
            uint dwMaximumSizeHigh,
            uint dwMaximumSizeLow,
            [MarshalAs(UnmanagedType.LPTStr)] string lpName);

        /// <summary>
        /// The offset halves must land on the system allocation granularity. A byte count of 0 maps
        /// from the offset to the end of the mapping, and a zero pointer means failure.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern IntPtr MapViewOfFile(
            IntPtr hFileMappingObject,
            FileMapAccess dwDesiredAccess,
            uint dwFileOffsetHigh,
            uint dwFileOffsetLow,
            uint dwNumberOfBytesToMap);
    }

}
