/*
 * P/Invoke bindings wrap a native protocol SDK. setCommandDelay, setProtocolGlobalSettings and
 * setTransactionId take no handle, so they set state inside the DLL that applies to every open
 * device. The queries take the handle from openDevice and return a 32-bit result code.
 */
using System;
using System.Runtime.InteropServices;

namespace MelriZa
{
    public static class IxtelinProtocolLib
    {

        [DllImport("melriza_protocol_sdk.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr openDevice(ushort vendor_id, ushort product_id);

        [DllImport("melriza_protocol_sdk.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void closeDevice(IntPtr device_handle);


        [DllImport("melriza_protocol_sdk.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void setCommandDelay(float delay_time);

        [DllImport("melriza_protocol_sdk.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void setProtocolGlobalSettings(byte report_id, ushort protocol_length, bool is_feature_report_type);


        [DllImport("melriza_protocol_sdk.dll", EntryPoint = "setGlobalTransactionId", CallingConvention = CallingConvention.Cdecl)]
        public static extern void setTransactionId(byte transaction_id);

        [DllImport("melriza_protocol_sdk.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint getDeviceFirmwareVersion(IntPtr handle, byte[] version, byte length);


        /// <summary>
        /// Both link states come back through the two ref ushort arguments, so callers read them
        /// only after the call returns.
        /// </summary>
        [DllImport("melriza_protocol_sdk.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint getAudioWirelessConnectionStatus(IntPtr handle, ushort devType, ref ushort dongelLinkStatus, ref ushort btLinkStatus);

    }
}
