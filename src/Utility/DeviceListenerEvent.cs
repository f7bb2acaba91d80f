/*
 * Carries one device notification as event arguments: the VidPid it concerns and whether that
 * device was connected, both fixed when constructed and read back through two getter methods.
 */
using System;
using System.Windows.Interop;
using System.Windows.Threading;


namespace VelleNia.Utility
{
    public class DeviceListenerEvent : EventArgs
    {
        VidPid vidPid;
        bool fConnected;

        public DeviceListenerEvent(VidPid vidPid, bool fConnected)
        {
            this.vidPid = vidPid;
            this.fConnected = fConnected;
        }
        public VidPid GetVidPid()
        {
            return vidPid;
        }
        public bool IsConnected()
        {
            return fConnected;
        }
    }
}
