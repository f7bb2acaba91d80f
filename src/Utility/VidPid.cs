namespace VelleNia.Utility
{
    public class VidPid
    {
        public string strVID;
        public string strPID;

        public VidPid(string vid, string pid)
        {
            strVID = vid;
            strPID = pid;
        }
    }
}
