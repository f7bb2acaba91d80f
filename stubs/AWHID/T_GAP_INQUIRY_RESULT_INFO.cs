// Stand-in for T_GAP_INQUIRY_RESULT_INFO of AWHID, the AudioWise dongle SDK: one headset found by a dongle's scan.
namespace AWHID
{
    public class T_GAP_INQUIRY_RESULT_INFO
    {
        public uint cod;
        public byte[] name;
        public byte[] bd_addr;
    }
}
