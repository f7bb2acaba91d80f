/*
 * P/Invoke bindings expose a native library's device calls through the handle from OpenDevice,
 * which every other call takes and CloseDevice releases. All imports use cdecl, and their bool
 * returns cross as 4-byte Win32 BOOLs. Key reads and writes pass a caller-owned byte array with
 * its length in a byte, so at most 255 bytes move per call.
 */
using System;
using System.Runtime.InteropServices;

namespace GalnoRex
{
    public static class AirohaCommandLib
    {
        [DllImport("AirohaCommandLib.dll", EntryPoint = "Open", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr OpenDevice(ushort vid, ushort pid);

        [DllImport("AirohaCommandLib.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool ResetDevice(IntPtr handle);

        [DllImport("AirohaCommandLib.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool ClearPairingInfo(IntPtr handle);

        [DllImport("AirohaCommandLib.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool ClearPairingInfoEx(IntPtr handle);

        /// <summary>
        /// bHeadset defaults to false at the call site, so omitting it sends false; the default is
        /// compiled into each caller rather than read at run time.
        /// </summary>
        [DllImport("AirohaCommandLib.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool WriteDeviceSirkKey(IntPtr handle, byte[] key, byte len, bool bHeadset = false);
        
        [DllImport("AirohaCommandLib.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool ReadDeviceSirkKey(IntPtr handle, byte[] key, byte len);

        [DllImport("AirohaCommandLib.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool ReadDeviceSirkKeyEx(IntPtr handle, byte[] key, byte len);
        
        [DllImport("AirohaCommandLib.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool GetConnectionStatus(IntPtr handle, ref byte status);

        [DllImport("AirohaCommandLib.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool GetConnectionStatusEx(IntPtr handle, ref bool isconnect);

        [DllImport("AirohaCommandLib.dll", EntryPoint = "Close", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool CloseDevice(IntPtr handle);
        
    }
}
