using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using Xunit;

// Several tests share global state (log4net's repository, Trace listeners, Console, the remoting port).
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RALDATIA.Tests
{
    internal static class Helpers
    {
        public static string OutputFolder => Path.GetDirectoryName(typeof(Helpers).Assembly.Location);

        public static bool WaitUntil(Func<bool> condition, int timeoutMs = 20000)
        {
            var stopwatch = Stopwatch.StartNew();
            while (!condition())
            {
                if (stopwatch.ElapsedMilliseconds > timeoutMs) return false;
                Thread.Sleep(50);
            }
            return true;
        }

        public static string NewTempFolder()
        {
            var folder = Path.Combine(Path.GetTempPath(), "raldatia-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }
    }

    /// <summary>
    /// One of the programs started with mono in a pseudo-terminal (script), so that Console.ReadKey waits for a key;
    /// its output is collected.
    /// </summary>
    internal sealed class ChildProgram : IDisposable
    {
        private readonly Process _process;
        private readonly StringBuilder _output = new StringBuilder();

        public ChildProgram(string exePath, string workingDirectory)
        {
            var startInfo = new ProcessStartInfo("script", "-qfec \"mono '" + exePath + "'\" /dev/null")
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                WorkingDirectory = workingDirectory
            };
            startInfo.EnvironmentVariables["TERM"] = "xterm";
            // Its log file goes to a temporary ApplicationData folder.
            startInfo.EnvironmentVariables["XDG_CONFIG_HOME"] = Helpers.NewTempFolder();
            _process = new Process { StartInfo = startInfo };
            _process.Start();
            // Read as it comes, so that a prompt without a line break is seen too.
            new Thread(() =>
            {
                var buffer = new char[4096];
                int count;
                while ((count = _process.StandardOutput.Read(buffer, 0, buffer.Length)) > 0)
                    lock (_output) _output.Append(buffer, 0, count);
            }) { IsBackground = true }.Start();
        }

        public string Output { get { lock (_output) return _output.ToString(); } }

        public bool HasExited => _process.HasExited;

        public bool PressKey(int timeoutMs = 20000)
        {
            _process.StandardInput.Write("x");
            _process.StandardInput.Flush();
            return _process.WaitForExit(timeoutMs);
        }

        public void Dispose()
        {
            if (!_process.HasExited) _process.Kill();
            _process.Dispose();
        }
    }
}
