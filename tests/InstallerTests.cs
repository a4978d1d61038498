/*
 * Starts InstallSendConnector.exe under Mono, waits up to a minute for its window to close by
 * itself, then reads the two logs it leaves beside the exe. installinternals.log must show the
 * runspace, the authentication check and the full New-Sendconnector line with quoted parameters.
 * InstallSendConnectorProtocol.txt holds the lines the window shows, checked by position.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace MultiSendcon.Tests
{
    public class InstallerTests
    {
        [Fact]
        public void Creates_the_send_connector_logs_each_step_and_closes()
        {
            // The window writes both logs beside its exe: start from none there.
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            string internals = Path.Combine(dir, "installinternals.log");
            string protocol = Path.Combine(dir, "InstallSendConnectorProtocol.txt");
            // File.Delete ignores a file that is not there, so a first run needs no guard.
            File.Delete(internals);
            File.Delete(protocol);
            var psi = new ProcessStartInfo("mono", "\"" + Path.Combine(dir, "InstallSendConnector.exe") + "\"") { UseShellExecute = false };
            psi.EnvironmentVariables["MONO_IOMAP"] = "all";
            using (var p = Process.Start(psi))
            {
                bool closed = p.WaitForExit(60000);
                // Killing a window that is still open keeps it from outliving the failed test.
                if (!closed) p.Kill();
                Assert.True(closed, "the window did not close by itself");
            }
            string log = File.ReadAllText(internals);
            Assert.Contains("Got runspace", log);
            Assert.Contains("Authentication check passed.", log);
            Assert.Matches(@"New-Sendconnector -name 'MultiSendcon' -addressspaces 'SMTP:\*;100' -port 2500 .*-smarthosts '\d+\.\d+\.\d+\.\d+'", log);
            string[] shown = File.ReadAllLines(protocol);
            Assert.Matches(@"^Installer v\d+\.\d+\.\d+ for MultiSendcon send connector started\.\.\.$", shown[0]);
            Assert.StartsWith("Shell command: new-sendconnector -name MultiSendcon", shown[2]);
            Assert.Equal(new[] { "Shell command successful", "ok." }, new[] { shown[3], shown[4] });
        }
    }
}
