/*
 * Checks the Win32 interop helpers: the process-id extensions answer only for a process that has
 * started, and the native structures and SetupAPI property codes match Win32 on 32-bit and 64-bit
 * hosts.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using RALDATIA.WINAPI;
using Xunit;

namespace RALDATIA.Tests
{
    public class WinApiTests
    {
        [Fact]
        public void ProcessIdExtensionsReadTheIdOnlyOfAStartedProcess()
        {
            var current = Process.GetCurrentProcess();
            Assert.True(current.TryRetrieveId(out var id));
            Assert.True(current.HasId(id));
            // HasId accepts the id both as the int that TryRetrieveId gives and as a uint.
            Assert.True(current.HasId((uint)id));
            Assert.False(current.HasId(id + 1));

            // A Process that was never started has no id, and a null Process answers false instead
            // of throwing.
            Assert.False(new Process().TryRetrieveId(out _));
            Assert.False(((Process)null).HasId(id));
        }

        [Fact]
        public void NativeDeclarationsHaveTheWin32LayoutAndCodes()
        {
            // Pointer-sized fields (UINT_PTR, ULONG_PTR) move what follows them on 64 bits.
            Assert.Equal(2 * IntPtr.Size, (int)Marshal.OffsetOf(typeof(NMHDR), "code"));
            // On 32 bits the fixed fields take 24 bytes and the pointer-sized field 4 more, giving
            // 28; on 64 bits that field takes 8, giving 32.
            Assert.Equal(IntPtr.Size == 8 ? 32 : 28, Marshal.SizeOf(typeof(SetupAPI.SP_DEVINFO_DATA)));
            Assert.Equal(IntPtr.Size == 8 ? 32 : 28, Marshal.SizeOf(typeof(SetupAPI.SP_DEVICE_INTERFACE_DATA)));
            Assert.Equal(0x1D, (int)SetupAPI.RegPropertyType.SPDRP_UI_NUMBER_DESC_FORMAT);
            Assert.Equal(0x1E, (int)SetupAPI.RegPropertyType.SPDRP_DEVICE_POWER_DATA);
        }
    }
}
