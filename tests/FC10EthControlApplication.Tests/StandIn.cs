/*
 * Starts the FC10EthDevice executable under mono with a list of unit descriptions, blocks until it
 * prints its ready line, and then watches its output on a background thread. Say writes a command
 * to the process's input and waits for the matching report. Dispose kills the process if it is
 * still running. Units and FrmMainStatusTests.CrowdedUnit derive from it with fixed arguments, so
 * xUnit creates one process per test class and disposes it afterwards.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace FC10EthControlApplication.Tests
{
    // Runs the FC-10ETH unit stand-in (stubs/FC10EthDevice) for a test class.
    public class StandIn : IDisposable
    {
        private readonly Process process;
        private readonly System.Threading.AutoResetEvent answered = new System.Threading.AutoResetEvent(false);

        public StandIn(string arguments)
        {
            // The executable is looked for next to the test assembly.
            string exe = Path.Combine(Path.GetDirectoryName(new Uri(typeof(StandIn).Assembly.CodeBase).LocalPath), "FC10EthDevice.exe");
            process = Process.Start(new ProcessStartInfo("mono", "\"" + exe + "\" " + arguments)
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            });
            string line;
            // Lines before the ready line are skipped. If output ends first, the start failed and
            // the error output goes into the exception.
            while ((line = process.StandardOutput.ReadLine()) != null && !line.StartsWith("FC10EthDevice ready"))
            {
            }
            if (line == null)
                throw new InvalidOperationException("the stand-in did not start: " + arguments + "\n" + process.StandardError.ReadToEnd());
            // Keeps draining output and sets answered on each stop or start report, which is the
            // signal Say waits on.
            new System.Threading.Thread(() =>
            {
                while ((line = process.StandardOutput.ReadLine()) != null)
                    if (line.EndsWith(" stopped answering") || line.EndsWith(" answers again"))
                        answered.Set();
            }) { IsBackground = true }.Start();
        }

        // "stop IP" or "start IP"
        public void Say(string line)
        {
            // Reset first, so an earlier report cannot release this wait; after 5 seconds the wait
            // gives up without an error.
            answered.Reset();
            process.StandardInput.WriteLine(line);
            process.StandardInput.Flush();
            answered.WaitOne(5000); // the unit is stopped or started once the stand-in says so
        }

        public void Dispose()
        {
            if (!process.HasExited)
                process.Kill();
            process.WaitForExit();
        }
    }

    public class Units : StandIn
    {
        public Units() : base("v1:ip=127.0.0.2,uart1=9600/8/E/1,port1=4001 v1:ip=127.0.0.3 v2:ip=127.0.0.4,name=Room4,uart2=19200/7/O/2 v2:ip=127.0.0.5")
        {
        }
    }
}
