/*
 * Lists headset families, with ALL at zero and the rest numbered 1–5.
 */
namespace VelleNia.Utility
{

    public enum Headset_Catogory
    {
        ALL,
        BARRACUDA,
        BLACKSHARK,
        KAIRA,
        HAMMERHEAD,
        KRAKEN,

    }
}
