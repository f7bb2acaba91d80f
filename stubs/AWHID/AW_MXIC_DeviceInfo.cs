// Stand-in for AW_MXIC_DeviceInfo of AWHID, the AudioWise dongle SDK: the USB IDs and name a dongle reports.
namespace AWHID
{
    public class AW_MXIC_DeviceInfo
    {
        public ushort USB_VID;
        public ushort USB_PID;
        public string DEVICE_NAME;
    }
}
