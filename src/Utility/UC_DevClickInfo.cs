/*
 * Plain holder pairing a display name with an image source string.
 */
namespace VelleNia.Utility
{
    public class UC_DevClickInfo
    {
        public string Name { get; set; }
        public string ImageSource { get; set; }
    }
}
