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
                var output = "";
                string line;
                while ((line = process.StandardOutput.ReadLine()) != null && line != "Press <ENTER> to terminate the Service.")
                {
                    output += line + "\n";
                }
                Assert.Contains("The Service is ready.", output);
                Assert.NotNull(line);
                process.StandardInput.WriteLine();
                Assert.True(process.WaitForExit(30000), "the service did not stop on Enter");
                Assert.Equal(0, process.ExitCode);
            }
        }
    }
}
