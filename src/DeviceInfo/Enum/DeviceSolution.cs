/*
 * Numbers the supported device backends, with NULL (0) meaning none.
 */
namespace VelleNia.Utility
{
    public enum DeviceSolution
    {
        NULL = 0,

        Avnera = 1,

        AudioWise = 2,

        SerialPort = 3,


        Airoha = 4,


        Actions = 5,

    }
}
