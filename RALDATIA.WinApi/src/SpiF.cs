/*
 * SystemParametersInfo update flags; 0x3 both persists and broadcasts a change.
 */
namespace RALDATIA.WINAPI
{
    public enum SpiF : uint
    {
        SPIF_UPDATEINIFILE = 0x01,
        SPIF_SENDCHANGE = 0x02
    }
}
