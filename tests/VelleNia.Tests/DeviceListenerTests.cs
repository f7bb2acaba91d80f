using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using VelleNia.Utility;
using Xunit;

namespace VelleNia.Tests
{
    public class DeviceListenerTests
    {
        private const int WM_DEVICECHANGE = 0x0219;
        private const int DBT_DEVICEARRIVAL = 0x8000;
        private const int DBT_DEVICEREMOVECOMPLETE = 0x8004;
        private const int DBT_DEVNODES_CHANGED = 0x0007;

        private readonly DeviceListener _listener = new DeviceListener();
        private readonly List<DeviceListenerEvent> _events = new List<DeviceListenerEvent>();
        private readonly List<int> _threads = new List<int>();
        /// <summary>
        /// Counts raised events, so the tests can wait for handlers that run on another thread.
        /// </summary>
        private readonly SemaphoreSlim _raised = new SemaphoreSlim(0);
        private readonly VidPid _dongle = new VidPid("1532", "052C");

        public DeviceListenerTests()
        {
            _listener.RaiseDeviceEvent += (sender, e) =>
            {
                _events.Add(e);
                _threads.Add(Environment.CurrentManagedThreadId);
                _raised.Release();
            };
            _listener.AddDevice(_dongle);
            // Registering the same VidPid twice must still give one event per message, as the
            // first test expects exactly two.
            _listener.AddDevice(_dongle);
        }

        // A DEV_BROADCAST_DEVICEINTERFACE as Windows hands it over in lParam.
        private void Send(int deviceEvent, string name, int deviceType = 5)
        {
            byte[] text = Encoding.Unicode.GetBytes(name + "\0");
            // 28-byte header of size, device type, reserved and class GUID (4+4+4+16), then the
            // UTF-16 name with its NUL. Example: a 10-character name adds 22 bytes, so 50 in all.
            IntPtr broadcast = Marshal.AllocHGlobal(28 + text.Length);
            try
            {
                Marshal.WriteInt32(broadcast, 0, 28 + text.Length);
                // 5 is DBT_DEVTYP_DEVICEINTERFACE; messages with any other type must be ignored.
                Marshal.WriteInt32(broadcast, 4, deviceType);
                Marshal.WriteInt32(broadcast, 8, 0);
                // The class GUID of USB device interfaces, as named in the path strings.
                Marshal.Copy(new Guid("A5DCBF10-6530-11D2-901F-00C04FB951ED").ToByteArray(), 0, broadcast + 12, 16);
                Marshal.Copy(text, 0, broadcast + 28, text.Length);
                bool handled = false;
                _listener.Process(IntPtr.Zero, WM_DEVICECHANGE, new IntPtr(deviceEvent), broadcast, ref handled);
            }
            finally
            {
                Marshal.FreeHGlobal(broadcast);
            }
        }

        [Fact]
        public void ArrivalAndRemovalOfARegisteredDeviceAreRaised()
        {
            Send(DBT_DEVICEARRIVAL, @"\\?\USB#VID_1532&PID_052C#0001#{a5dcbf10-6530-11d2-901f-00c04fb951ed}");
            // The lowercase path checks that VID and PID match regardless of case.
            Send(DBT_DEVICEREMOVECOMPLETE, @"\\?\usb#vid_1532&pid_052c#0001#{a5dcbf10-6530-11d2-901f-00c04fb951ed}");

            // Events arrive asynchronously, so wait for each one before reading _events.
            Assert.True(_raised.Wait(5000) && _raised.Wait(5000));
            Assert.Equal(2, _events.Count);
            Assert.Same(_dongle, _events[0].GetVidPid());
            Assert.True(_events[0].IsConnected());
            Assert.Same(_dongle, _events[1].GetVidPid());
            Assert.False(_events[1].IsConnected());
            // No event may be raised on the thread that called Process.
            Assert.DoesNotContain(Environment.CurrentManagedThreadId, _threads);
        }

        [Fact]
        public void OtherDevicesAndMessagesRaiseNothing()
        {
            // PID 052D is not registered, so nothing is raised.
            Send(DBT_DEVICEARRIVAL, @"\\?\USB#VID_1532&PID_052D#0001#{a5dcbf10-6530-11d2-901f-00c04fb951ed}");
            // Only arrival and removal count; DBT_DEVNODES_CHANGED is ignored even for a
            // registered device.
            Send(DBT_DEVNODES_CHANGED, @"\\?\USB#VID_1532&PID_052C#0001#{a5dcbf10-6530-11d2-901f-00c04fb951ed}");
            Send(DBT_DEVICEARRIVAL, @"\\?\USB#VID_1532&PID_052C#0001#{a5dcbf10-6530-11d2-901f-00c04fb951ed}", 2);
            // After RemoveAll nothing matches until the dongle is added again.
            _listener.RemoveAll();
            Send(DBT_DEVICEARRIVAL, @"\\?\USB#VID_1532&PID_052C#0001#{a5dcbf10-6530-11d2-901f-00c04fb951ed}");
            _listener.AddDevice(_dongle);
            Send(DBT_DEVICEREMOVECOMPLETE, @"\\?\USB#VID_1532&PID_052C#0001#{a5dcbf10-6530-11d2-901f-00c04fb951ed}");

            // Events are raised in order, so only the last one, sent after the rest, is there.
            Assert.True(_raised.Wait(5000));
            Assert.False(Assert.Single(_events).IsConnected());
        }
    }
}
