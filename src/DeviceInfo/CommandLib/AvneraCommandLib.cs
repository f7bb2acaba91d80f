/*
 * Declares C-calling-convention P/Invoke entry points into a native DLL. The two open calls each
 * return an IntPtr handle, one for a dongle and one for a headset. The other calls take such a
 * handle, and CloseDevice releases it.
 */
using System;
using System.Runtime.InteropServices;

namespace MelriZa
{
    public static class AvneraCommandLib
    {
        [DllImport("AvneraCommandLib.dll", EntryPoint = "OpenDongle", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr OpenDongle(uint vid, uint pid);

        [DllImport("AvneraCommandLib.dll", EntryPoint = "OpenHeadset", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr OpenHeadset(uint vid, uint pid);

        /// <summary>
        /// The state byte is passed by reference so the native side can write into it. By default
        /// each bool parameter and return here is marshaled as a 4-byte Win32 BOOL.
        /// </summary>
        [DllImport("AvneraCommandLib.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool GetMacState(IntPtr handle, bool isHeadset, ref byte state);

        [DllImport("AvneraCommandLib.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool SendPairCmd(IntPtr handle);

        [DllImport("AvneraCommandLib.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool SendPowerCmd(IntPtr handle, bool powerOn);

        [DllImport("AvneraCommandLib.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool CancelPair(IntPtr handle);

        /// <summary>
        /// EntryPoint maps the managed name CloseDevice to the native export Close.
        /// </summary>
        [DllImport("AvneraCommandLib.dll", EntryPoint = "Close", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool CloseDevice(IntPtr handle);
    }
}
