// Stand-in for AW_HID_OTA of AWHID, the AudioWise dongle SDK, which NuGet does not serve. It reaches no dongle:
// open keeps the IDs and leaves IS_HID_Connected false, no scan result ever comes, and the firmware and device
// info calls throw, as no dongle is open.
using System;
using System.IO;

namespace AWHID
{
    public class AW_HID_OTA
    {
        public enum HID_Connection_Status
        {
            Disconnected,
            Connected,
        }

        private string _imagePath;

        public event EventHandler<T_GAP_INQUIRY_RESULT_INFO> onHIDScanResult;

        public ushort VID { get; private set; }

        public ushort PID { get; private set; }

        public bool IS_HID_Connected { get; private set; }

        public void open(ushort vid, ushort pid)
        {
            VID = vid;
            PID = pid;
        }

        public void close()
        {
            IS_HID_Connected = false;
        }

        public void connect(int index, byte[] bd_addr, bool reconnect)
        {
        }

        public void setScan(bool enable)
        {
        }

        public string AW_READ_MODEL_ID(bool remote)
        {
            return "";
        }

        public HID_Connection_Status AW_GET_REMOTE_CONNECT_STATUS()
        {
            return HID_Connection_Status.Disconnected;
        }

        public void AW_POWER_OFF(bool remote)
        {
        }

        public void AW_MMI_DELETE_PAIRED_INFO(bool remote)
        {
        }

        public void setAWDongleImage(string path)
        {
            _imagePath = path;
        }

        public bool hasAWImage()
        {
            FileInfo image = new FileInfo(_imagePath ?? "");
            return image.Exists && image.Length > 0;
        }

        public void checkImage()
        {
        }

        public int getProgress()
        {
            return 0;
        }

        public void update()
        {
            throw NoDongle();
        }

        public void update_usb_mxic(byte[] image)
        {
            throw NoDongle();
        }

        public AW_MXIC_DeviceInfo AW_READ_MXIC_DEVICE_INFO()
        {
            throw NoDongle();
        }

        public void AW_WRITE_MXIC_DEVICE_INFO(AW_MXIC_DeviceInfo info)
        {
            throw NoDongle();
        }

        private static InvalidOperationException NoDongle()
        {
            return new InvalidOperationException("No AudioWise dongle is open.");
        }
    }
}
