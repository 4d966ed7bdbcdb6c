using System.Diagnostics;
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
            Assert.True(current.HasId((uint)id));
            Assert.False(current.HasId(id + 1));

            Assert.False(new Process().TryRetrieveId(out _));
            Assert.False(((Process)null).HasId(id));
        }
    }
}
