/*
 * Class-long index; -10 selects the class background brush for class-long calls.
 */
namespace RALDATIA.WINAPI
{
    public enum WindowsLongs
    {
        GCL_HBRBACKGROUND = (-10),
    }
}
