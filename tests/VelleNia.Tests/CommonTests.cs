using System.Linq;
using System.Reflection;
using System.Text;
using VelleNia.Utility;
using Xunit;

namespace VelleNia.Tests
{
    public class CommonTests
    {
        [Fact]
        public void NoTwoDevicesShareAnId()
        {
            VidPid[] devices = typeof(Common).GetFields(BindingFlags.Public | BindingFlags.Static)
                .Where(f => f.FieldType == typeof(VidPid)).Select(f => (VidPid)f.GetValue(null)).ToArray();
            // Adding or removing a VidPid field in Common fails this until 57 is changed to match.
            Assert.Equal(57, devices.Length);
            // IDs are compared ignoring case, so "052c" and "052C" count as one device.
            Assert.Equal(devices.Length, devices.Select(d => (d.strVID.ToUpperInvariant(), d.strPID.ToUpperInvariant())).Distinct().Count());
        }

        [Fact]
        public void FirmwareKeysAreAllDifferent()
        {
            string[] keys = typeof(Common).GetFields(BindingFlags.Public | BindingFlags.Static)
                .Where(f => f.Name.EndsWith("_sector") || f.Name.EndsWith("size")).Select(f => (string)f.GetValue(null)).ToArray();
            Assert.Equal(60, keys.Length);
            Assert.Equal(keys.Length, keys.Distinct().Count());
        }

        [Fact]
        public void DeviceNameEndsAtTheFirstNul()
        {
            // The zero bytes after the text must not reach the result.
            byte[] name = new byte[32];
            Encoding.UTF8.GetBytes("BARRACUDA Ü").CopyTo(name, 0);
            Assert.Equal("BARRACUDA Ü", Common.getUTF8(name));
            Assert.Equal("", Common.getUTF8(new byte[32]));
        }

        [Fact]
        public void HexWithPrefixConverts()
        {
            // Both the 0x prefix and either case of hex digit must be accepted.
            Assert.Equal(0x1532, Common.toUInt16("0x1532"));
            Assert.Equal(0xFF0A, Common.toUInt16("0xff0a"));
        }
    }
}
