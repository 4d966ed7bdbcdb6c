/*
 * A subset of Windows virtual-key codes, not in numeric order; side-specific Ctrl and Alt codes
 * sit alongside generic VK_CONTROL and VK_MENU.
 */
namespace RALDATIA.WINAPI
{
    public enum VKCODES
    {
        VK_LBUTTON = 0x01,
        VK_TAB = 0x09,
        VK_MENU = 0x12,
        VK_ESCAPE = 0x1B,
        VK_SPACE = 0x20,
        VK_F4 = 0x73,
        VK_LWIN = 0x5B,
        VK_RWIN = 0x5C,
        VK_CONTROL = 0x11,
        VK_LCONTROL = 0xA2,
        VK_RCONTROL = 0xA3,
        VK_LMENU = 0xA4,
        VK_RMENU = 0xA5,
        VK_S = 0x53
    }
}
