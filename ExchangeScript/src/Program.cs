/*
 * Runs a caller-supplied PowerShell command inside an Exchange management shell and reports each
 * step to the console and to a log file. Main joins its arguments into one command and takes the
 * install path of the newest Exchange version found in the registry. It then starts powershell.exe
 * with that version's shell setup and waits for it to finish. Each message goes through
 * log_and_console, which rewrites the log so that only about the last thousand lines remain.
 */
using System;
using System.IO;

namespace ExchangeScript
{
    class Program
    {
        /// <summary>
        /// Prints the message, then renames the log to .old, counts its lines, copies the tail into
        /// a fresh file, deletes the .old copy and appends the timestamped message; each call reads
        /// the whole log twice.
        /// </summary>
        static void log_and_console(string Comment)
        {
            Console.WriteLine(Comment);
            string LogFileName = "\\ExchangeScript.log";
            int KeepLines = 1000;
            try
            {
                string MyLogFileFolder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                string MyLogFile = MyLogFileFolder + LogFileName;
                string MyLogFileOld = MyLogFile + ".old";
                if (!Directory.Exists(MyLogFileFolder))
                {
                    Directory.CreateDirectory(MyLogFileFolder);
                }
                if (!File.Exists(MyLogFile))
                {
                    File.CreateText(MyLogFile).Close();
                }
                // File.Move throws if the target exists, so a leftover .old file from an earlier
                // interrupted call is removed first.
                if (File.Exists(MyLogFileOld)) File.Delete(MyLogFileOld);
                File.Move(MyLogFile, MyLogFileOld);//erst mal old anlegen, dann alte löschen, so werden locks vermieden
                File.CreateText(MyLogFile).Close();
                int maxln = 0;
                using (StreamReader r = new StreamReader(MyLogFileOld))// alte Datei einlesen
                {
                    string line;
                    while ((line = r.ReadLine()) != null)
                    {
                        maxln++;
                    }
                }
                using (StreamWriter w = File.AppendText(MyLogFile))// neue Datei über Stream Writer zum Schreiben öffnen
                {
                    int ln = 0;
                    using (StreamReader r = new StreamReader(MyLogFileOld))// alte Datei einlesen
                    {
                        string line;
                        while ((line = r.ReadLine()) != null)
                        {
                            // Keeps lines whose index exceeds maxln - KeepLines: with 1500 old
                            // lines, indices 501 to 1499 survive (999 lines), and the new entry
                            // makes 1000; under 1000 lines the bound is negative and every line is
                            // kept.
                            if (ln > maxln - KeepLines) w.WriteLine(line);
                            ln++;
                        }
                    }
                    File.Delete(MyLogFileOld);

                    w.WriteLine(DateTime.Now.ToString() + ":" + Comment);
                    w.Flush();
                    w.Close();
                }
            }
            catch (IOException)
            {
            }
        }

        static int Main(string[] args)
        {
            log_and_console("Seldenix ExchangeScript executing Exchange Shell Script...");

            // Without arguments there is no command to run, so this returns 1 before the registry
            // is read.
            if (args.Length < 1)
            {
                log_and_console("ExchangeScript needs some arguments.");
                return 1;
            }

            try
            {

                // Gather strings
                string args_string = "";
                // Arguments are rejoined with single spaces, and the quotes the caller's shell
                // removed are not restored.
                for (int z = 0; z < args.Length; z++) args_string = args_string + " " + args[z];
                args_string = args_string.Trim();
                string ExchangePath = @"c:\program files\microsoft\exchange server\v14\";
                string ExchangeCommand = @"-command "". '" + ExchangePath + @"bin\RemoteExchange.ps1'; Connect-ExchangeServer -auto; ";

                string Ex15Path = "";
                string Ex14Path = "";
                string Ex2007Path = "";

                // check Registry for ExchangePath Infos
                object Ex15PathValue = Microsoft.Win32.Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\ExchangeServer\v15\Setup", "MsiInstallPath", "");
                // Registry.GetValue gives null for a missing key and the empty default for a
                // missing value, so both leave the path empty.
                if (Ex15PathValue != null) Ex15Path = Ex15PathValue.ToString();

                object Ex14PathValue = Microsoft.Win32.Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\ExchangeServer\v14\Setup", "MsiInstallPath", "");
                if (Ex14PathValue != null) Ex14Path = Ex14PathValue.ToString();

                object Ex2007PathValue = Microsoft.Win32.Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Exchange\Setup", "MsiInstallPath", "");
                if (Ex2007PathValue != null) Ex2007Path = Ex2007PathValue.ToString();


                // Versions are tried newest first, so a machine with several installs uses the
                // first path found in this order.
                if (Ex15Path != "")
                {
                    ExchangePath = Ex15Path;
                    // Dot-sources RemoteExchange.ps1 so its functions stay in the session,
                    // connects with -auto, then runs the caller's command, all inside one quoted
                    // -command argument.
                    ExchangeCommand = @"-command "". '" + ExchangePath + @"bin\RemoteExchange.ps1'; Connect-ExchangeServer -auto; " + args_string + "\"";
                    log_and_console(string.Format("Found Exchange 2013 at {0}", ExchangePath));
                }
                else if (Ex14Path != "")
                {
                    ExchangePath = Ex14Path;
                    ExchangeCommand = @"-command "". '" + ExchangePath + @"bin\RemoteExchange.ps1'; Connect-ExchangeServer -auto; " + args_string + "\"";
                    log_and_console(string.Format("Found Exchange 2010 at {0}", ExchangePath));
                }
                else if (Ex2007Path != "")
                {
                    ExchangePath = Ex2007Path;
                    // The 2007 shell is loaded through the exshell.psc1 console file rather than a
                    // connect script, so only the caller's command follows -command.
                    ExchangeCommand = @"-PSConsoleFile """ + ExchangePath + @"bin\exshell.psc1"" -command """ + args_string + "\"";
                    log_and_console(string.Format("Found Exchange 2007 at {0}", ExchangePath));
                }
                else
                {
                    // we do not find any information about Exchange
                    log_and_console("Did not find any Exchange!");
                    return 1;
                }
                log_and_console(string.Format("Executing Powershell {0}", ExchangeCommand));

                System.Diagnostics.Process pProcess = System.Diagnostics.Process.Start("powershell.exe", ExchangeCommand);

                // Waits up to 200 seconds; if powershell is still running then, reading ExitCode
                // throws and the catch below logs it and returns 1.
                pProcess.WaitForExit(200000);

                log_and_console(string.Format("Powershell returns {0}", pProcess.ExitCode));
                log_and_console("ok.");
                return pProcess.ExitCode;
            }
            catch (Exception ex)
            {
                log_and_console("Exception occured:");
                log_and_console(ex.ToString());
                // This hint goes only to the console, not into the log.
                Console.WriteLine("Please send ExchangeScript.log file to support@helpdesk.example for support with this!");
            }
            // Exceptions caught above end with return code 1, as do missing arguments and no
            // installed version; a finished run returns the shell's own exit code.
            return 1;
        }
    }
}
