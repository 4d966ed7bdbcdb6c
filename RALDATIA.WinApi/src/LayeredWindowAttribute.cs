/*
 * Layered-window modes; LWA_COLORKEY and LWA_ALPHA are distinct bits, so 0x3 combines both.
 */
namespace RALDATIA.WINAPI
{
    public enum LayeredWindowAttribute
    {
        LWA_ALPHA = 0x2,
        LWA_COLORKEY = 0x1
    }
}
