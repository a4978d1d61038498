/*
 * Installs a send connector on the local Exchange server from a worker thread while the form shows
 * progress. Loading the form starts the worker, and if the process lacks administrator rights, the
 * worker relaunches the executable with elevation and closes this copy. The elevated worker opens
 * a Kerberos-authenticated remote PowerShell runspace over HTTPS on this machine, runs a test
 * command, then runs New-SendConnector pointed at the first IPv4 address of this host. Every log
 * line is marshalled to the UI thread, appended to the text box and also written to two files
 * beside the executable. Either path ends by closing the form from the UI thread.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.Net;
using System.Reflection;
using System.Security.Principal;
using System.Threading;
using System.Windows.Forms;
using InstallSendConnector.Properties;

namespace InstallSendConnector
{
    public partial class FormMain : Form
    {
        private Thread m_WorkerThread;
        private ManualResetEvent m_EventStopThread;
        private ManualResetEvent m_EventThreadStopped;
        public Delegatelog m_Delegatelog;
        public DelegateThreadFinished m_DelegateThreadFinished;
        public FormMain()
        {
            InitializeComponent();
            // Both delegates can be called from any thread, because log and ThreadFinished each
            // forward themselves to the UI thread when needed.
            m_Delegatelog = new Delegatelog(this.log);
            m_DelegateThreadFinished = new DelegateThreadFinished(this.ThreadFinished);
            // Both events start unsignalled and are reset again in FormMain_Load just before the
            // worker starts.
            m_EventStopThread = new ManualResetEvent(false);
            m_EventThreadStopped = new ManualResetEvent(false);
        }

        public void log(string whattolog)
        {
            // A call from the worker re-enters this method on the UI thread through Invoke and
            // then returns, so the files and the text box are written once, on the UI thread,
            // while the worker waits.
            if (this.logdisplay.InvokeRequired)
            {
                this.logdisplay.Invoke(new Delegatelog(this.log), whattolog);
                return;
            }              
                  
            // The line goes to the protocol file without a timestamp and, through debuglog, to the
            // debug file with one, before it is shown.
            logdetails(whattolog);
            this.logdisplay.Text += whattolog + Environment.NewLine;
            // Moving the caret to the end before ScrollToCaret keeps the newest line in view; an
            // empty string still adds a blank line.
            this.logdisplay.SelectionStart = this.logdisplay.TextLength;
            this.logdisplay.ScrollToCaret();
        }
        public void logdetails(DateTime logtime, string whattolog)
        {
            // Prefixes the given time, so logdetails(t, "x") writes "t: x" to the protocol file,
            // and debuglog puts the current time in front of that again.
            logdetails(logtime.ToString() + ": " + whattolog);
        }
        public void logdetails(string whattolog)
        {
            debuglog(whattolog);
            string whichfile = "\\InstallSendConnectorProtocol.txt";
            string logentry = whattolog;
            try
            {
                string path = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                // The file name already starts with a backslash, so plain concatenation with the
                // assembly's directory gives the full path.
                string protocolfile = path + whichfile;
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
                if (!File.Exists(protocolfile))
                {
                    File.CreateText(protocolfile).Close();
                }
                // now append...
                using (StreamWriter sw = File.AppendText(protocolfile))
                {
                    // Each call opens, writes and closes the file, so nothing holds it open
                    // between log lines.
                    sw.Write(logentry + Environment.NewLine);
                    sw.Flush();
                    sw.Close();
                }
            }
            catch (IOException ex)
            {
                // Only IOException is handled; it is reported to the Windows event log under this
                // source name so a failed write does not end the installer.
                EventLog.WriteEntry("MultiSendcon", "Error in InstallSendConnector trying to log \"" + whattolog + "\": " + ex.ToString());
            }
        }

        /// <summary>
        /// Static so it needs no form instance; unlike the protocol file, every entry here gets the
        /// current local time prefixed.
        /// </summary>
        public static void debuglog(string whattolog)
        {
            string whichfile = "\\installinternals.log";
            string logentry = whattolog;
            try
            {
                string path = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                string debugfile = path + whichfile;
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
                if (!File.Exists(debugfile))
                {
                    File.CreateText(debugfile).Close();
                }
                // now append...
                using (StreamWriter sw = File.AppendText(debugfile))
                {
                    sw.Write(DateTime.Now.ToString() + ": " + logentry + Environment.NewLine);
                    sw.Flush();
                    sw.Close();
                }
            }
            catch (IOException ex)
            {
                EventLog.WriteEntry("MultiSendcon", "Error in InstallSendConnector trying to log \"" + whattolog + "\": " + ex.ToString());
            }
        }
        private void ThreadFinished()
        {
            if (this.InvokeRequired)
            {
                // Close must run on the UI thread, so a worker-thread call is forwarded through
                // Invoke and the worker waits for it.
                this.Invoke(new DelegateThreadFinished(this.ThreadFinished));
                return;
            }
            Close();
        }
        private void FormMain_Load(object sender, EventArgs e)
        {
            if (Text.IndexOf("(version)") >= 0)
            {
                // Append the runtime version number to the default window title.
                string version = "v" + Assembly.GetExecutingAssembly().GetName().Version.ToString(3);
                Text = Text.Replace("(version)", version);
            }

            // Start the thread that installs the send connector.
            m_EventStopThread.Reset();
            m_EventThreadStopped.Reset();
            // A new Thread is a foreground thread, so the process stays alive until the worker
            // returns; it copies the UI culture of the form's thread.
            m_WorkerThread = new Thread(WorkerThreadFunction);
            m_WorkerThread.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;
            m_WorkerThread.Name = "Installing SendConnector for MultiSendcon";
            m_WorkerThread.Start();
        }
        
        private void WorkerThreadFunction()
        {
            string version = "v" + Assembly.GetExecutingAssembly().GetName().Version.ToString(3);
            log("Installer " + version + " for MultiSendcon send connector started...");
            log("");

            if (!IsAdministrator())
            {
                debuglog("not admin");
                string programpath = Process.GetCurrentProcess().MainModule.FileName;

                ProcessStartInfo proc = new ProcessStartInfo(programpath);
                // The runas verb asks Windows to start this same executable elevated; if the user
                // declines the prompt, Process.Start throws and the error is shown in this window
                // instead.
                proc.Verb = "runas";
                try
                {
                    debuglog("restarting " + programpath);
                    Process.Start(proc);
                }
                catch (Exception ex)
                {
                    debuglog("restart failed: " + ex.Message);
                    string errormessage = "This installer requires administrative privileges to run.\n\nError: " + ex.Message;
                    log(errormessage);
                    // do not continue
                }
                // This copy never installs anything and closes; only the elevated copy goes on.
                ThreadFinished();
                return;
            }

            // we're admin, so just continue

            try
            {
                // Create the remote connection (WSMAN/SSL) to the Exchange PowerShell endpoint
                PSCredential myexchangeCredentials = PSCredential.Empty;
                // Connects to this machine by name on 5986, the WinRM HTTPS port, with empty
                // credentials so Kerberos authenticates as the current, elevated user.
                Uri targetUri = new Uri("https://" + System.Environment.MachineName + ":5986/wsman");
                WSManConnectionInfo connectionInfo = new WSManConnectionInfo(targetUri, "http://schemas.microsoft.com/powershell/Microsoft.Exchange", myexchangeCredentials);
                connectionInfo.AuthenticationMechanism = AuthenticationMechanism.Kerberos;
                using (Runspace runspace = RunspaceFactory.CreateRunspace(connectionInfo))
                {
                    debuglog("Got runspace");

                    // This may take a while...
                    runspace.Open();

                    debuglog("Performing authentication check");

                    // Test run something to check if the connection is authenticated
                    Pipeline testPipeline = runspace.CreatePipeline();
                    testPipeline.Commands.AddScript("Get-Date");

                    Collection<PSObject> testPipelineResults = testPipeline.Invoke();
                    // A Get-Date call with no result counts as a failed login; the throw lands in
                    // the catch below, which logs it before the form closes.
                    if (testPipelineResults.Count == 0)
                    {
                        throw new Exception("Authentication failed. No results returned from a simple command.");
                    }

                    debuglog("Authentication check passed.");

                    debuglog("Create a pipeline");

                    Pipeline newPipeline = runspace.CreatePipeline();
                    string ipaddress = "127.0.0.1";
                    IPHostEntry ipHostEntry = Dns.GetHostEntry(Dns.GetHostName());
                    foreach (IPAddress ip in ipHostEntry.AddressList)
                    {
                        if (ip.AddressFamily.ToString() == "InterNetwork")
                        {
                            ipaddress = ip.ToString();
                            break;
                        }
                    }

                    // This text is only an echo for the user and is built apart from the Command
                    // below, so a parameter change has to be made in both places.
                    log("Shell command: new-sendconnector -name MultiSendcon -Addressspaces 'SMTP:*;100' -port 2500 -SmarthostAuthMechanism none -smarthosts " + ipaddress + " -DNSRoutingEnabled $false;");
                    Command NewSendConnector = new Command("New-Sendconnector");
                    NewSendConnector.Parameters.Add("name", "MultiSendcon");
                    // The address space makes the connector apply to every SMTP domain with cost
                    // 100.
                    NewSendConnector.Parameters.Add("addressspaces", "SMTP:*;100");
                    NewSendConnector.Parameters.Add("port", 2500);
                    NewSendConnector.Parameters.Add("smarthostAuthMechanism", "none");
                    NewSendConnector.Parameters.Add("smarthosts", ipaddress);
                    NewSendConnector.Parameters.Add("DNSRoutingEnabled", false);
                    // Turning off Confirm keeps the cmdlet from asking for a confirmation that no
                    // one could answer in this unattended pipeline.
                    NewSendConnector.Parameters.Add("Confirm", false);
                    newPipeline.Commands.Add(NewSendConnector);

                    // Execute the command
                    Collection<PSObject> newPipelineResults = newPipeline.Invoke();

                    // Log the output of the command
                    foreach (PSObject outputItem in newPipelineResults)
                    {
                        // Cmdlet output goes only to the debug file, not to the window.
                        debuglog(outputItem.ToString());
                    }
                    log("Shell command successful");
                    // The pause keeps the success message readable before ThreadFinished closes
                    // the window.
                    Thread.Sleep(2000); // wait 2 seconds and then close window
                    log("ok.");
                }

            }
            catch (Exception ex)
            {
                // Message and stack trace both go to the window and the debug file; the
                // five-second pause gives the user time to read them before the form closes.
                string errormessage = "ERROR: Problem setting up the SendConnector in Exchange. Exception: " + ex.Message + " StackTrace: " + ex.StackTrace;
                log(errormessage);
                log("Please send file installinternals.log to support@vendor.example for support with this installation issue");
                debuglog("Exception in WorkerThread:\n" + errormessage);
                Thread.Sleep(5000);
            }

            // exit
            ThreadFinished();
        }
        private static bool IsAdministrator()
        {
            WindowsIdentity identity = WindowsIdentity.GetCurrent();
            WindowsPrincipal principal = new WindowsPrincipal(identity);
            // Checks the current token for the built-in Administrators role; under UAC a
            // non-elevated token reports false, which triggers the relaunch in the worker.
            return principal.IsInRole(WindowsBuiltInRole.Administrator);
        }

    }
}
