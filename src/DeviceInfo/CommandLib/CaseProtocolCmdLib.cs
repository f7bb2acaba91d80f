/*
 * P/Invoke bindings all resolve through the DllNameEx constant, so the native library name is set
 * in one place. OpenDevice returns the handle that the other calls take as hCom, and CloseDevice
 * releases it. Every call except OpenDevice and CloseDevice returns a 16-bit status code rather
 * than bool. Results such as status, battery or current channel come back through ref byte
 * arguments.
 */
using System;
using System.Runtime.InteropServices;

namespace MelriZa
{
    // ReSharper disable once InconsistentNaming
    public static class CaseProtocolCmdLib
    {   
        private const string DllNameEx = "ChargingCaseUpdateLib.dll";

        [DllImport(DllNameEx, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr OpenDevice(ushort vid, ushort pid);

        [DllImport(DllNameEx, CallingConvention = CallingConvention.Cdecl)]
        public static extern void CloseDevice(IntPtr handle);

        [DllImport(DllNameEx, CallingConvention = CallingConvention.Cdecl)]
        public static extern UInt16 GetEarbudsUpgradeStatus(IntPtr hCom, byte type, ref byte status, ref byte battery);

        [DllImport(DllNameEx, CallingConvention = CallingConvention.Cdecl)]
        public static extern UInt16 SwitchEarbudUpgradeChannel(IntPtr hCom, byte target_earbud, ref byte current_channel);

        [DllImport(DllNameEx, CallingConvention = CallingConvention.Cdecl)]
        public static extern UInt16 SwitchMCUToUpgrade(IntPtr hCom);

        [DllImport(DllNameEx, CallingConvention = CallingConvention.Cdecl)]
        public static extern UInt16 ExitDeviceUpgradeMode(IntPtr hCom);

        [DllImport(DllNameEx, CallingConvention = CallingConvention.Cdecl)]
        public static extern UInt16 RestartEarbuds(IntPtr hCom);

        /// <summary>
        /// The managed name differs from the native GetDeviceFWVersion entry point. versions is a
        /// caller buffer whose size goes in the 32-bit length.
        /// </summary>
        [DllImport(DllNameEx, EntryPoint = "GetDeviceFWVersion", CallingConvention = CallingConvention.Cdecl)]
        public static extern UInt16 GetDeviceFWVersions(IntPtr hCom, byte[] versions, uint length);


        [DllImport(DllNameEx, CallingConvention = CallingConvention.Cdecl)]
        public static extern UInt16 BackToDefaultMode(IntPtr hCom);

        [DllImport(DllNameEx, CallingConvention = CallingConvention.Cdecl)]
        public static extern UInt16 EnterDeviceUpgradeMode(IntPtr hCom);
    }
}
