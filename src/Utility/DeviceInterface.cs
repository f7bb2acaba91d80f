/*
 * Gives callers device access through three kinds of method. IsExist looks for a VID/PID among
 * present USB devices through SetupAPI, and StopSvc stops a Windows service with a bounded wait.
 * The remaining methods forward to the native command library. The two open methods store the
 * returned handle in a public field as well as returning it. The command and close methods take
 * any handle as a parameter and never touch those fields, so a closed handle stays in its field.
 */
using MelriZa;
using System;
using System.ServiceProcess;

namespace VelleNia.Utility
{
    public class DeviceInterface
    {
        /// <summary>
        /// Holds the last handle from OpenAVDongleDev and stays IntPtr.Zero until that runs.
        /// </summary>
        public IntPtr _AV_Dongle_Handle = IntPtr.Zero;
        public IntPtr _AV_Headset_Handle = IntPtr.Zero;

        public bool IsExist(uint vid, uint pid)
        {
            // DIGCF_PRESENT keeps only connected devices, DIGCF_ALLCLASSES drops the class filter,
            // and the "USB" enumerator limits the set to USB devices.
            IntPtr deviceInfoSet = SetupAPI.SetupDiGetClassDevs(IntPtr.Zero, "USB", IntPtr.Zero, SetupAPI.DIGCF_PRESENT | SetupAPI.DIGCF_ALLCLASSES);
            if (deviceInfoSet == SetupAPI.INVALID_HANDLE_VALUE)
            {
                return false;
            }

            SP_DEVINFO_DATA deviceInfoData = new SP_DEVINFO_DATA();
            // Each ID is formatted as at least four uppercase hex digits, so vid 0xAB becomes
            // "00AB".
            bool exist = SetupAPI.FindDevice(deviceInfoSet, vid.ToString("X4"), pid.ToString("X4"), ref deviceInfoData);
            // The list is destroyed whether or not the device was found, and only then is the
            // result returned.
            SetupAPI.SetupDiDestroyDeviceInfoList(deviceInfoSet);
            return exist;
        }

        public void StopSvc(string name)
        {
            try
            {
                using (ServiceController service = new ServiceController(name))
                {
                    if (service.Status == ServiceControllerStatus.Running)
                    {
                        service.Stop();
                        // The wait lasts at most 10 seconds. If the service is still running after
                        // that, the TimeoutException is caught below and the method returns as if
                        // it had stopped.
                        service.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromSeconds(10));
                    }
                }
            }
            catch (InvalidOperationException)
            {
                // Not installed, or no right to stop it.
            }
            catch (System.ServiceProcess.TimeoutException)
            {
            }
        }

        public IntPtr OpenAVDongleDev(uint vid, uint pid)
        {
            // Any handle already in the field is replaced without being closed.
            _AV_Dongle_Handle = AvneraCommandLib.OpenDongle(vid, pid);
            return _AV_Dongle_Handle;
        }

        public IntPtr OpenAVHeadsetDev(uint vid, uint pid)
        {
            _AV_Headset_Handle = AvneraCommandLib.OpenHeadset(vid, pid);
            return _AV_Headset_Handle;
        }

        public bool GetDevMacState(IntPtr handle, bool isHeadset, ref byte state)
        {
            return AvneraCommandLib.GetMacState(handle, isHeadset, ref state);
        }

        public bool SendDevPairCmd(IntPtr handle)
        {
            return AvneraCommandLib.SendPairCmd(handle);
        }

        public bool SendPowerCMD(IntPtr handle, bool powerOn)
        {
            return AvneraCommandLib.SendPowerCmd(handle, powerOn);
        }

        public bool CancelPair(IntPtr handle)
        {
            return AvneraCommandLib.CancelPair(handle);
        }

        public bool CloseHandle(IntPtr handle)
        {
            return AvneraCommandLib.CloseDevice(handle);
        }
    }
}
