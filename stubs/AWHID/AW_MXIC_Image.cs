// Stand-in for AW_MXIC_Image of AWHID, the AudioWise dongle SDK: the bytes of a firmware image file.
using System.IO;

namespace AWHID
{
    public class AW_MXIC_Image
    {
        public AW_MXIC_Image(string path)
        {
            ImageData = File.ReadAllBytes(path);
        }

        public byte[] ImageData { get; private set; }
    }
}
