/*
 * SystemParametersInfo action codes for display power timeouts; consecutive values 0x4F to 0x54
 * cover GET and SET.
 */
namespace RALDATIA.WINAPI
{
    public enum MonitorPower : uint
    {
        SPI_GETLOWPOWERTIMEOUT = 0x004F,
        SPI_GETPOWEROFFTIMEOUT = 0x0050,
        SPI_SETLOWPOWERTIMEOUT = 0x0051,
        SPI_SETPOWEROFFTIMEOUT = 0x0052,
        SPI_GETLOWPOWERACTIVE = 0x0053,
        SPI_GETPOWEROFFACTIVE = 0x0054
    }
}
