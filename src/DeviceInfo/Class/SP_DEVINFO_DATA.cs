/*
 * Mirrors the SetupAPI device record; callers set cbSize to its size.
 */
using System;

namespace VelleNia.Utility
{
    internal struct SP_DEVINFO_DATA
    {
        public uint cbSize;
        public Guid ClassGuid;
        public uint DevInst;
        public IntPtr Reserved;
    }
}
