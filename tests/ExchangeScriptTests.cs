/*
 * Runs ExchangeScript.exe as a child process under Mono and checks its exit code, standard output
 * and log file. For each call, Run makes a fresh temp folder that serves as Mono's file-based
 * registry and as the log location. It optionally writes the Exchange v15 setup key there. It also
 * puts the powershell program from stubs/powershell ahead of PATH, so the arguments that program
 * receives show up in the output the tests read.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using Xunit;

namespace MultiSendcon.Tests
{
    public class ExchangeScriptTests
    {
        // Runs ExchangeScript.exe under Mono with its own registry folder, log folder and the powershell stand-in on PATH.
        static (int code, string output, string log) Run(string registryV15Path, string args, bool shell = true, [CallerFilePath] string source = "")
        {
            string dir = Path.Combine(Path.GetTempPath(), "exscript-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            if (registryV15Path != null)
            {
                // Mono keeps each registry key as a folder holding values.xml; this one carries
                // MsiInstallPath under LocalMachine\software\microsoft\exchangeserver\v15\setup.
                string key = Path.Combine(dir, "LocalMachine", "software", "microsoft", "exchangeserver", "v15", "setup");
                Directory.CreateDirectory(key);
                File.WriteAllText(Path.Combine(key, "values.xml"),
                    "<values>\n<value name=\"MsiInstallPath\"\ntype=\"string\">" + registryV15Path + "</value>\n</values>\n");
            }
            // source is this file's path, tests/ExchangeScriptTests.cs, so two GetDirectoryName
            // calls give the folder above tests, where stubs lives.
            string stubs = Path.GetDirectoryName(Path.GetDirectoryName(source));
            var psi = new ProcessStartInfo("mono", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ExchangeScript.exe") + " " + args)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
            };
            psi.EnvironmentVariables["MONO_REGISTRY_PATH"] = dir;
            psi.EnvironmentVariables["XDG_CONFIG_HOME"] = dir;
            // MONO_IOMAP=all lets Mono resolve Windows-style paths with backslashes and any letter
            // case.
            psi.EnvironmentVariables["MONO_IOMAP"] = "all";
            // With shell false, no powershell from stubs is on PATH; entries are joined with ':'
            // as on Unix.
            psi.EnvironmentVariables["PATH"] = (shell ? Path.Combine(stubs, "stubs", "powershell") + ":" : "") + Environment.GetEnvironmentVariable("PATH");
            using (var p = Process.Start(psi))
            {
                // Standard output is read to the end before WaitForExit, so a child that fills the
                // pipe cannot block both processes.
                string output = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                string logfile = Path.Combine(dir, "ExchangeScript.log");
                // A missing log reads as an empty string.
                return (p.ExitCode, output, File.Exists(logfile) ? File.ReadAllText(logfile) : "");
            }
        }

        [Fact]
        public void Runs_the_command_in_the_v15_shell_as_one_argument()
        {
            var r = Run(@"C:\Program Files\Microsoft\Exchange Server\V15\", "Get-Mailbox -Identity bob");
            Assert.Equal(0, r.code);
            Assert.Contains(@"Found Exchange 2013 at C:\Program Files\Microsoft\Exchange Server\V15\", r.output);
            // The shell receives exactly two arguments. The first is -command. The second is one
            // line that dot-sources bin\RemoteExchange.ps1 from the install path, runs
            // Connect-ExchangeServer -auto and then the user's words.
            Assert.Contains(@"got 2 argument(s):" + "\n-command\n. 'C:\\Program Files\\Microsoft\\Exchange Server\\V15\\bin\\RemoteExchange.ps1'; Connect-ExchangeServer -auto; Get-Mailbox -Identity bob\n", r.output);
            Assert.Contains("Powershell returns 0", r.output);
            Assert.Contains(":ok.", r.log);
        }

        [Fact]
        public void Stops_with_code_1_without_arguments_or_Exchange_or_a_shell()
        {
            // No shell on PATH ends in an exception message, no v15 key ends in "Did not find any
            // Exchange!" in the log, and an empty argument list ends in its own message; each
            // exits with code 1.
            var noshell = Run(@"C:\Exchange\", "Get-Mailbox", false);
            Assert.Equal(1, noshell.code);
            Assert.Contains("Exception occured:", noshell.output);
            var none = Run(null, "Get-Mailbox");
            Assert.Equal(1, none.code);
            Assert.Contains("Did not find any Exchange!", none.log);
            var noargs = Run(@"C:\Exchange\", "");
            Assert.Equal(1, noargs.code);
            Assert.Contains("ExchangeScript needs some arguments.", noargs.output);
        }
    }
}
