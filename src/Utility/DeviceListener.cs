/*
 * Watches Windows device-change messages and raises an event when a listed USB VID/PID arrives or
 * is removed. Start registers a window once for USB device-interface notifications. The window's
 * message hook must pass its messages to Process. Process keeps arrival and removal-complete
 * broadcasts of interface type and matches the interface path against the list. Every list access
 * is locked, and handlers run on pool tasks chained one after another.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading.Tasks;

namespace VelleNia.Utility
{
    public class DeviceListener
    {
        private const int WM_DEVICECHANGE = 0x0219;
        private const int DBT_DEVICEARRIVAL = 0x8000;
        private const int DBT_DEVICEREMOVECOMPLETE = 0x8004;
        private const int DBT_DEVTYP_DEVICEINTERFACE = 5;
        private const int DEVICE_NOTIFY_WINDOW_HANDLE = 0;
        private static readonly Guid GUID_DEVINTERFACE_USB_DEVICE = new Guid("A5DCBF10-6530-11D2-901F-00C04FB951ED");

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct DEV_BROADCAST_DEVICEINTERFACE
        {
            public int dbcc_size;
            public int dbcc_devicetype;
            public int dbcc_reserved;
            public Guid dbcc_classguid;
            /// <summary>
            /// With the Unicode charset the 255 characters are inlined, so the dbcc_size that Start
            /// computes counts that whole buffer.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 255)]
            public string dbcc_name;
        }

        [DllImport("user32.dll", SetLastError = true)]
        private static extern IntPtr RegisterDeviceNotification(IntPtr hRecipient, ref DEV_BROADCAST_DEVICEINTERFACE notificationFilter, int flags);

        private readonly List<VidPid> _devices = new List<VidPid>();
        private IntPtr _notificationHandle = IntPtr.Zero;
        /// <summary>
        /// Marks the end of the chain of raise tasks. Each new event continues from it, so handlers
        /// run one at a time in the order the messages came.
        /// </summary>
        private Task _raising = Task.CompletedTask;

        public event EventHandler<DeviceListenerEvent> RaiseDeviceEvent;

        public void AddDevice(VidPid vidPid)
        {
            lock (_devices)
            {
                // Contains uses VidPid's equality, so an entry that is already listed is not added
                // twice.
                if (!_devices.Contains(vidPid))
                {
                    _devices.Add(vidPid);
                }
            }
        }

        public void RemoveAll()
        {
            lock (_devices)
            {
                _devices.Clear();
            }
        }

        public void Start(IntPtr hwnd)
        {
            // Registration happens once, and a later call is ignored even if it passes a different
            // hwnd.
            if (_notificationHandle != IntPtr.Zero)
            {
                return;
            }

            DEV_BROADCAST_DEVICEINTERFACE filter = new DEV_BROADCAST_DEVICEINTERFACE();
            filter.dbcc_size = Marshal.SizeOf(filter);
            filter.dbcc_devicetype = DBT_DEVTYP_DEVICEINTERFACE;
            filter.dbcc_classguid = GUID_DEVINTERFACE_USB_DEVICE;
            // A zero result leaves the field zero, so a later Start call tries again.
            _notificationHandle = RegisterDeviceNotification(hwnd, ref filter, DEVICE_NOTIFY_WINDOW_HANDLE);
        }

        public void Process(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            int deviceEvent = wParam.ToInt32();
            // lParam is read only after the message and event codes match. The devicetype field at
            // its offset must be the interface type before dbcc_name is read.
            if (msg != WM_DEVICECHANGE || (deviceEvent != DBT_DEVICEARRIVAL && deviceEvent != DBT_DEVICEREMOVECOMPLETE) || lParam == IntPtr.Zero
                || Marshal.ReadInt32(lParam, (int)Marshal.OffsetOf<DEV_BROADCAST_DEVICEINTERFACE>("dbcc_devicetype")) != DBT_DEVTYP_DEVICEINTERFACE)
            {
                return;
            }

            // dbcc_name, like \\?\USB#VID_1532&PID_0527#..., ends at its NUL.
            string name = Marshal.PtrToStringUni(lParam + (int)Marshal.OffsetOf<DEV_BROADCAST_DEVICEINTERFACE>("dbcc_name")).ToUpperInvariant();
            VidPid device = null;
            lock (_devices)
            {
                // The match is a case-insensitive substring test, and the first listed match wins.
                // For example, strVID "00AB" and strPID "12CD" match any name containing
                // VID_00AB&PID_12CD.
                device = _devices.Find(d => name.Contains(("VID_" + d.strVID + "&PID_" + d.strPID).ToUpperInvariant()));
            }

            // Handlers wait for the device and open it, so they run in order off the window's thread.
            if (device != null)
            {
                // The flag is true for arrival and false for removal-complete.
                DeviceListenerEvent e = new DeviceListenerEvent(device, deviceEvent == DBT_DEVICEARRIVAL);
                // ContinueWith runs even if the earlier handler threw, so one failing handler does
                // not block later events. The handler list is read when the task runs, not when
                // the message comes in.
                _raising = _raising.ContinueWith(t => RaiseDeviceEvent?.Invoke(this, e), TaskScheduler.Default);
            }
        }
    }
}
