using System;
using System.Diagnostics;

namespace TestClientServer
{
    class Program
    {
        static void Main()
        {
            try
            {
                Program program = new Program();
                program.Execute();
            }
            catch (Exception ex)
            {
                // Any failure, including a missing executable, lands here so the window stays open
                // until a key is pressed.
                Console.WriteLine(ex);
                Console.ReadKey();
            }
        }

        void Execute()
        {
            // Start server first.
            StartProcess("TestServer.exe");

            // Start clients. Repeat once for each client you want to run concurrently.
            // For each start delay a millisecond so only 1 client connect at a time.
            for (int i = 0; i < 3; i++)
            {
                StartProcess("TestClient.exe");
                System.Threading.Thread.Sleep(1);
            }
        }

        /// <summary>
        /// Start the specified process without waiting for it to finish.
        /// </summary>
        void StartProcess(string processName)
        {
            // Disposing the Process object only releases this handle; the started program keeps
            // running, so the launcher never waits for or stops it.
            using (Process process = new Process())
            {
                // A bare file name is resolved from the working directory or PATH; if not found,
                // Start throws and Main prints it.
                process.StartInfo.FileName = processName;
                process.Start();
            }
        }
    }
}
