using System;
using System.Runtime.InteropServices;

namespace MelriZa
{
    /// <summary>
    /// P/Invoke bindings for HammerheadV3HSPairLib.dll. The handle from OpenDevice is the dongle
    /// handle that the other calls expect. SetReportLength takes no handle, so the length it sets
    /// applies to the whole library, not to one device. bRemote and isDongle pick the target of a
    /// call, and they marshal as 4-byte Win32 BOOL values.
    /// </summary>
    public static class HammerheadV3HSPairing
    {
        /// <summary>
        /// Every import in this class uses this name, so renaming the DLL needs only one change.
        /// </summary>
        private const string DllName = "HammerheadV3HSPairLib.dll";

        /// <summary>
        /// The native export is named Open; EntryPoint maps it to OpenDevice.
        /// </summary>
        [DllImport(DllName, EntryPoint = "Open", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr OpenDevice(ushort vid, ushort pid);

        /*
         * @_COMMENTS_: Reset Dongle and Earbuds
         *
         * @_PARAM_: handle - the dongle handle 
         * 
         * @_RETURN_: true - on success, otherwise FALSE
         */
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool ResetDevice(IntPtr handle);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool ClearPairingInfo(IntPtr handle);


        /// <summary>
        /// This declaration has the same signature as ClearPairingInfo but binds to a separate
        /// native export.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool ClearPairingInfoEx(IntPtr handle);


        /*
         * @_COMMENTS_: Write SIRK key
         *
         * @_PARAM_: handle - the dongle handle 
         * 
         * @_RETURN_: true - on success, otherwise FALSE
         */
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool WriteDeviceSirkKeyEx(IntPtr handle, byte[] key, byte len, bool bRemote);

        /*
         * @_COMMENTS_: Read SIRK key
         *
         * @_PARAM_: handle - the dongle handle 
         * 
         * @_RETURN_: true - on success, otherwise FALSE
         */
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool ReadDeviceSirkKeyEx(IntPtr handle, byte[] key, byte len, bool bRemote);

        /*
         * @_COMMENTS_: Get HS bluetooth connect status
         * 
         * @_PARAM_: handle - the dongle handle 
         * 
         * @_PARAM_: status - the headset connect status 
         * 
         * @_RETURN_: TRUE - on success, otherwise FALSE
         */
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool GetConnectionStatus(IntPtr handle, ref byte status);


        /*
         * @_COMMENTS_: Get HS bluetooth connect status
         * 
         * @_PARAM_: handle - the dongle handle 
         * 
         * @_PARAM_: isconnect - the headset connect status 
         * 
         * @_RETURN_: TRUE - on success, otherwise FALSE
         */
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool GetConnectionStatusEx(IntPtr handle, ref bool isconnect);
        

        /*
        * @_COMMENTS_: Set the lenth of 1 protocol package size
        * 
        * @_PARAM_: reportLength - the lengh of 1 protocol package 
        * 
        * 
        * 
        * @_RETURN_: NULL
        */
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetReportLength(ushort reportLength);

        /*
        * @_COMMENTS_: Unlock UserSetting block
        * 
        * @_PARAM_: handle - the dongle handle
        * 
        * @_PARAM_: isDongle - is dongle cmd true-yes,FALSE - no
        * 
        * 
        * @_RETURN_: true - on success, otherwise FALSE
        */
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool UnLockDeviceUsersetting(IntPtr handle, bool isDongle);

        /*
        * @_COMMENTS_: Lock UserSetting block
        *
        * @_PARAM_: handle - the dongle handle
        * 
        * @_PARAM_: isDongle - is dongle cmd true-yes,FALSE - no
        * 
        * 
        * @_RETURN_: true - on success, otherwise FALSE
        */
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool LockDeviceUsersetting(IntPtr handle, bool isDongle);

        /*
         * @_COMMENTS_: Close Dongle
         *
         * @_PARAM_: handle - the dongle handle 
         * 
         * @_RETURN_: true - on success, otherwise FALSE
         */
        [DllImport(DllName, EntryPoint = "Close", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool CloseDevice(IntPtr handle);


    }
}
