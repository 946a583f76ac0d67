/*
 * Runs the built MvePublicService.exe under mono with its input and output redirected. It reads
 * output until a line starting with "Press", or until the output ends, then sends Enter. It checks
 * that the ready message appeared and that the process exits within 30 seconds with code 0.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace MveTests
{
    public class ServiceStartTests
    {
        [Fact]
        public void ServicePrintsReadyAndStopsOnEnter()
        {
            var exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "MvePublicService.exe");
            var info = new ProcessStartInfo("mono", "\"" + exe + "\"")
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
            };
            using (var process = Process.Start(info))
            {
                // Both the ready lines and the error lines end on a line that asks for Enter.
                var output = "";
                string line;
                // A null line means the output has ended, which stops the loop instead of reading
                // forever.
                do
                {
                    line = process.StandardOutput.ReadLine();
                    output += line + "\n";
                } while (line != null && !line.StartsWith("Press"));
                // An empty line is the Enter the service waits for before it stops.
                process.StandardInput.WriteLine();
                Assert.Contains("The Service is ready.", output);
                Assert.True(process.WaitForExit(30000), "the service did not stop on Enter");
                Assert.Equal(0, process.ExitCode);
            }
        }
    }
}
