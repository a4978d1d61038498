/*
 * Runs a Windows mail-forwarding service with two long-lived threads. The SMTP thread starts the
 * ccSMTP_Server listener and, every 15 seconds, closes connections that have been idle too long.
 * The distribution thread hosts the WCF endpoint and, every 2 seconds, scans the queue, retry and
 * ndrqueue folders beside the executable. It hands each queued .eml file to a thread-pool worker,
 * which either delivers it through a matching relay account or sends it directly to the first
 * recipient's MX hosts. A worker that fails moves the file to retry, writes a bounce into ndrqueue
 * through Send_NDR (which the distribution thread later sends), or moves an unreadable file to
 * badmail. The two loops and the workers share curSendThreads (guarded by lock_cst),
 * Files_already_queued and Retry_Queue (guarded by lock_files_already_queued), and the static log
 * lists (guarded by loglist_lock).
 */
using Microsoft.Win32;
using MultiSendcon;
using Seldenix;
using System;
using System.Collections.Generic;
using System.Configuration.Install;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.ServiceModel;
using System.Runtime.ExceptionServices;
using System.ServiceProcess;
using System.Threading;

namespace MultiSendconService
{
    /// <summary>
    /// The class is also the WCF service type. ServiceHost(typeof(MSCService)) builds its own
    /// instances to answer calls, and those instances have their own Config, curSendThreads and
    /// Retry_Queue. That is why the contract methods reach the running service only through static
    /// fields.
    /// </summary>
    public class MSCService
        : ServiceBase, IMultiSendconWCFService
    {
        /// <summary>
        /// Passed to every Chilkat MailMan and Mime UnlockComponent call in this class. Only a
        /// failed MailMan unlock is acted on: it ends the worker or the whole NDR pass.
        /// </summary>
        private const string ChilkatUnlockCode = "CHILKAT-UNLOCK-CODE-PLACEHOLDER";

        /// <summary>
        /// Loaded in Start_Threads and loaded again by the distribution loop when
        /// Distribution_Reread_Settings is set. Workers do not read this object while sending; they
        /// read their own cMultiSendconSettings filled by copy_from.
        /// </summary>
        private cMultiSendconSettings Config;
        /// <summary>
        /// Created in Start_Threads before either thread starts. The distribution loop asks it for
        /// trial and expiry warnings at most once every five minutes.
        /// </summary>
        private MSC_Licensing License;

        /// <summary>
        /// Static, so OnStop, the distribution loop and the WCF-created instances all see the same
        /// host. It is null when none is open or after a failed recreation, and the loop treats
        /// null as a reason to try again.
        /// </summary>
        public static ServiceHost WCFserviceHost = null;
        /// <summary>
        /// Set by SaveConfig on a WCF-created instance and read by the distribution loop of the
        /// running instance. The loop reloads Config and then clears the flag.
        /// </summary>
        public static bool Distribution_Reread_Settings = false;

        protected Thread MSC_thread_SMTP;
        /// <summary>
        /// Manual-reset event that OnStop sets. ServiceMainSMTP waits on it between sweeps and
        /// leaves its loop once it is signalled.
        /// </summary>
        protected ManualResetEvent MSC_shutdownEventSMTP;
        protected Thread MSC_thread_Distribution;
        /// <summary>
        /// Signalled by OnStop; ServiceMainDistribution waits on it for 2 seconds at a time and
        /// breaks out once it is set.
        /// </summary>
        protected ManualResetEvent MSC_shutdownEventDistribution;
        /// <summary>
        /// Guards both in-memory log lists: the writes in log(), and the reads in getNextLogLine
        /// and Reconnect_to_log, which run on WCF threads.
        /// </summary>
        private static object loglist_lock = new object();
        /// <summary>
        /// Lines waiting for the WCF log viewer. log() caps it at 1000 and getNextLogLine drains it
        /// one line at a time.
        /// </summary>
        private static List<string> loglist = new List<string>();
        /// <summary>
        /// The newest 100 lines, kept separately from loglist. Reconnect_to_log uses it to refill
        /// the pending list.
        /// </summary>
        private static List<string> loglist_last100 = new List<string>();

        /// <summary>
        /// One entry per running worker, added by GetThreadNumber_and_add_to_list and removed by
        /// Remove_Thread_number_from_list. Its Count is the figure checked against
        /// Config.Max_Threads when files are dispatched.
        /// </summary>
        private List<SendThreadParameters> curSendThreads = new List<SendThreadParameters>();
        /// <summary>
        /// In-memory schedule for the files in the retry folder. It is created empty in the
        /// constructor, so after a restart every retry file is found again by Execute_Distribution
        /// and gets a fresh five-minute wait. Workers add to it and the distribution scan reads and
        /// removes from it, both under lock_files_already_queued.
        /// </summary>
        protected List<Retry_Queue_Entry> Retry_Queue;

        private object lock_cst = new object();
        private object lock_files_already_queued = new object();
        /// <summary>
        /// Full paths of files handed to a worker that has not yet finished. Execute_Distribution
        /// skips these paths, so a file is never dispatched twice while a worker owns it. Every
        /// return path of the worker removes its path again under lock_files_already_queued.
        /// </summary>
        private List<string> Files_already_queued = new List<string>();

        /// <summary>
        /// Serialises all access to MultiSendconService.log, including renaming, shortening and
        /// deleting dated files.
        /// </summary>
        private static object fileLock = new object();
        /// <summary>
        /// Set when the type is first used, so the main log is shortened at the earliest one hour
        /// after that. It is reset each time a shortening starts.
        /// </summary>
        private static DateTime last_time_shortened = DateTime.Now;

        private static object debug_fileLock = new object();
        /// <summary>
        /// Same one-hour gate as last_time_shortened, but for internals.log.
        /// </summary>
        private static DateTime debug_last_time_shortened = DateTime.Now;

        /// <summary>
        /// Stays false until settings have been loaded by Start_Threads or LoadConfig. Until then
        /// log() only appends; it neither rotates daily files nor shortens the log.
        /// </summary>
        private static bool Logfile_options_configured = false;

        /// <summary>
        /// Set in Start_Threads only after both threads have started, so early log lines and
        /// getVersion calls can see null.
        /// </summary>
        public static string Program_Versionstring;
        private static bool DailyLogfiles;
        private static int MaxLogfileLines;
        private static int DeleteLogfilesAfterNrDays;

        private System.ComponentModel.IContainer components;

        public MSCService()
        {
            // InitializeComponent runs after this and assigns ServiceName again, so its value is
            // the one that remains.
            ServiceName = "MultiSendconService";
            // Created here, before any thread exists, so the distribution thread and the workers
            // always find a list.
            Retry_Queue = new List<Retry_Queue_Entry>();
            InitializeComponent();
        }

        protected override void OnStart(string[] args)
        {
            debuglog("OnStart");

            // All startup work happens in Start_Threads; the service counts as started once that
            // method returns.
            Start_Threads();
        }

        public void Start_Threads()
        {
            // Settings and the static log options are loaded before the threads start, because
            // both loops and every log() call read them.
            Config = new cMultiSendconSettings();
            Config.LoadSettings(true);
            DailyLogfiles = Config.DailyLogfiles;
            MaxLogfileLines = Config.MaxLogfileLines;
            DeleteLogfilesAfterNrDays = Config.DeleteLogfilesAfterNrDays;
            Logfile_options_configured = true;

            // A failed licence check only logs and warns. The threads below are started either
            // way.
            License = new MSC_Licensing("MLTSNDCN", Config);
            if( ! License.At_Program_Start())
            {
                log(Resources.str.strEvalExpired);
                License.Maybe_warn_about_license_expired();
            }

            // The SMTP thread starts the listener and then sweeps for idle connections every 15
            // seconds until its event is set.
            var threadStart = new ThreadStart(ServiceMainSMTP);
            MSC_shutdownEventSMTP = new ManualResetEvent(false);
            MSC_thread_SMTP = new Thread(threadStart);
            MSC_thread_SMTP.Start();

            // The distribution thread opens the WCF host and then runs a distribution pass every 2
            // seconds.
            var threadStartDistribution = new ThreadStart(ServiceMainDistribution);
            MSC_shutdownEventDistribution = new ManualResetEvent(false);
            MSC_thread_Distribution = new Thread(threadStartDistribution);
            MSC_thread_Distribution.Start();

            Program_Versionstring = "v" + System.Reflection.Assembly.GetCallingAssembly().GetName().Version.ToString(3);
            log(String.Format(Resources.str.strStart, Program_Versionstring));

            DebugListDotNetVersion();
            // A missing runtime is only logged; startup continues.
            if ( !IsVC2017Redistx64installed() )
            {
                log(Resources.str.strVCredistNotInstalled);
            }
        }

        protected override void OnStop()
        {
            debuglog("OnStop");

            // The WCF host is closed first, so no configuration or log calls arrive while the
            // loops are shutting down.
            if (WCFserviceHost != null)
            {
                WCFserviceHost.Close();
                WCFserviceHost = null;
            }

            // The listener is stopped before the events are set. Each Join waits at most 10
            // seconds, so OnStop returns even if a loop is still inside a long pass. Thread-pool
            // workers are not waited for.
            ccSMTP_Server.StopListening();
            MSC_shutdownEventSMTP.Set();
            MSC_shutdownEventDistribution.Set();
            MSC_thread_SMTP.Join(10000);
            MSC_thread_Distribution.Join(10000);
        }

        public void ServiceMainSMTP()
        {
            debuglog("ServiceMainSMTP");

            // Sets the gap between idle-connection sweeps. It is also the longest time the thread
            // can take to notice the shutdown event.
            var delay = new TimeSpan(0, 0, 0, 15, 0);
            ccSMTP_Server.StartListening();

            while (true)
            {
                try
                {
                    // WaitOne returns true once OnStop sets the event, which ends the loop.
                    // Otherwise it times out after delay and the sweep runs.
                    if (MSC_shutdownEventSMTP.WaitOne(delay, true))
                        break;

                    // Holds at most one connection per pass. At most one entry is therefore
                    // removed per 15-second sweep, and any others wait for later sweeps.
                    StateObject tobedeleted = null;
                    lock (ccSMTP_Server.connections)
                    foreach (StateObject c in ccSMTP_Server.connections)
                    {
                        // A connection whose socket has already been cleared is picked for
                        // removal. A later match in the same pass replaces the pick, because only
                        // one is kept.
                        if (c.workSocket == null)
                            tobedeleted = c;
                        if (c.smtp_state != smtp_states.waiting_for_connection)
                        {
                            // The age is the elapsed time in whole seconds, built from days,
                            // hours, minutes and seconds. For example, 1 day 0:10:05 gives 86400 +
                            // 600 + 5 = 87005.
                            TimeSpan age = DateTime.Now - c.inactive_since;
                            int age_seconds = age.Days * 24 * 60 * 60 + age.Hours * 60 * 60 + age.Minutes * 60 + age.Seconds;
                            // Only connections past 900 seconds (15 minutes) of inactivity are
                            // closed. Connections in waiting_for_connection are never timed out.
                            if (age_seconds > 900)
                            {
                                log(String.Format(Resources.str.strConnectionCloseInactive, c.listener_no, age_seconds));
                                try
                                {
                                    // The socket field is cleared before Close, so the entry reads
                                    // as closed even if Close throws. The break ends the scan with
                                    // this entry as the one to remove.
                                    tobedeleted = c;
                                    Socket s = c.workSocket;
                                    c.workSocket = null;
                                    if (s != null)
                                        s.Close();
                                    break;
                                }
                                catch (Exception exp)
                                {
                                    debuglog("Exception in closing timed out connection: " + exp.ToString());
                                }
                            }
                        }
                    }

                    // Removal happens after the foreach because a List cannot be changed while it
                    // is being enumerated. The lock is taken again just for the Remove.
                    if (tobedeleted != null)
                        lock (ccSMTP_Server.connections) ccSMTP_Server.connections.Remove(tobedeleted);
                }
                catch (Exception e)
                {
                    debuglog("Exception in smtp main loop: " + e.ToString());
                }
            }
            debuglog("Exiting main loop SMTP");
        }

        public void Execute_SMTP()
        {

        }

        private static void DebugListDotNetVersion()
        {
            debuglog("Finding installed .NET versions:");
            try
            {
                // Reads the 32-bit registry view. If the NDP key is missing, ndpKey is null and
                // GetSubKeyNames throws; the catch below logs that exception.
                using (RegistryKey localMachineKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
                using (RegistryKey ndpKey = localMachineKey.OpenSubKey(@"SOFTWARE\Microsoft\NET Framework Setup\NDP\"))
                {
                    var subkeyNames = ndpKey.GetSubKeyNames();

                    foreach (var subkeyName in subkeyNames)
                    {
                        // Toplevel Version keys start with v (like v2.0...)
                        if (!subkeyName.StartsWith("v"))
                            continue;

                        // Only keys whose names start with v get this far. Any exception from
                        // reading one of them ends the whole listing through the outer catch.
                        var versionKey = ndpKey.OpenSubKey(subkeyName);
                        string name = (string)versionKey.GetValue("Version", "");
                        string sp = versionKey.GetValue("SP", "").ToString();
                        string install = versionKey.GetValue("Install", "").ToString();
                        // A key with Install equal to "1" is logged as name and version only. Any
                        // other key is logged with its SP value, but only if it has a non-empty
                        // Version.
                        if (!string.IsNullOrEmpty(install) && install == "1")
                        {
                            debuglog(subkeyName + " " + name);
                        }
                        else if (!string.IsNullOrEmpty(name))
                        {
                            debuglog(subkeyName + " " + name + " SP" + sp);
                        }

                        // Child keys are listed through DebugListDotNetVersionSubKeys whether or
                        // not the parent key had a Version.
                        var subSubKeyNames = versionKey.GetSubKeyNames();
                        foreach (var subSubkeyName in subSubKeyNames)
                        {
                            DebugListDotNetVersionSubKeys(versionKey, subSubkeyName);
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                debuglog("Error finding installed .NET versions: " + exp.ToString());
            }
        }

        private static void DebugListDotNetVersionSubKeys(RegistryKey parentKey, string subkeyName)
        {
            // Logs the child key's Version and SP, prefixed with the parent key's full registry
            // path. Children without a Version are skipped, and exceptions reach the caller's
            // catch.
            using (var subKey = parentKey.OpenSubKey(subkeyName))
            {
                var name = (string)subKey.GetValue("Version", "");
                if (!string.IsNullOrEmpty(name))
                {
                    var sp = subKey.GetValue("SP", "").ToString();
                    debuglog(parentKey.Name + "\\" + subkeyName + " " + name + " SP" + sp);
                }
            }
        }

        public static bool IsVC2017Redistx64installed()
        {
            debuglog("Finding installed VC++ 2017 Redist x64:");
            try
            {
                // Each subkey of this dependency list describes one installed package; only its
                // DisplayName value is examined.
                string keyPath = @"SOFTWARE\Classes\Installer\Dependencies";
                using (RegistryKey depKey = Registry.LocalMachine.OpenSubKey(keyPath))
                {
                    // If there is no dependency key at all, the redistributable counts as not
                    // installed.
                    if (depKey == null)
                    {
                        debuglog("VC++ 2017 Redist x64 is NOT installed");
                        return false;
                    }
                    // Iterate through subkeys
                    foreach (var subkeyName in depKey.GetSubKeyNames().Where(n => !n.ToLower().Contains("dotnet") && !n.ToLower().Contains("microsoft") ))
                    {
                        // Opened from LocalMachine by full path. Subkeys whose names contain
                        // "dotnet" or "microsoft", ignoring case, have already been filtered out.
                        using (RegistryKey subKey = Registry.LocalMachine.OpenSubKey(keyPath + @"\" + subkeyName))
                        {
                            string displayName = subKey.GetValue("DisplayName")?.ToString();
                            if (string.IsNullOrEmpty(displayName))
                                continue;

                            // All four fragments must appear in the DisplayName. A Visual C++
                            // Redistributable entry for x86, or one without "2015-", fails this
                            // test; it is only listed with the --- prefix when it contains both
                            // Visual C++ and Redistributable.
                            if (displayName.Contains("Visual C++") && displayName.Contains("Redistributable") && displayName.Contains("x64") && displayName.Contains("2015-") )
                            {
                                debuglog("Necessary VC++ Redist IS installed: " + displayName);
                                return true;
                            }
                            else
                            {
                                if (displayName.Contains("Visual C++") && displayName.Contains("Redistributable") )
                                {
                                    debuglog("---" + displayName);
                                }
                            }
                        }
                    }
                    debuglog("VC++ 2017 Redist x64 is NOT installed");
                }
            }
            catch (Exception exp)
            {
                debuglog("Error finding installed VC++ 2017 Redist x64: " + exp.ToString());
            }

            // Returns false when no entry matched or when reading the registry threw.
            return false;
        }

        public void ServiceMainDistribution()
        {
            debuglog("ServiceMainDistribution");

            // Sets the pause between distribution passes; it also bounds how quickly the shutdown
            // event is noticed.
            var delay = new TimeSpan(0, 0, 0, 2, 0);

            if (WCFserviceHost != null)
                WCFserviceHost.Close();
            // With typeof(MSCService), WCF constructs its own instances to serve calls. The
            // endpoints come from the application configuration.
            WCFserviceHost = new ServiceHost(typeof(MSCService));
            WCFserviceHost.Open();

            var last_wcf_recreation = DateTime.Now;
            var last_trial_or_expiration_check = DateTime.Now;
            while (true)
            {
                // The reload happens at the start of a pass, so the dispatch later in the same
                // pass already uses the new Config. The flag is cleared whether or not it was set.
                if (Distribution_Reread_Settings)
                {
                    Config.LoadSettings(true);
                }
                Distribution_Reread_Settings = false;

                // The licence warnings run at most once every five minutes, measured from the last
                // check.
                if (((DateTime.Now - last_trial_or_expiration_check).TotalMinutes > 5))
                {
                    License.Maybe_warn_about_5_days_trial_left();
                    License.Maybe_warn_about_license_expired();
                    last_trial_or_expiration_check = DateTime.Now;
                }

                // last_wcf_recreation is reset on every pass below, so the five-minute test only
                // fires when a single pass took longer than that, for example a slow NDR send. A
                // faulted or null host is rebuilt on the next pass.
                if (((DateTime.Now - last_wcf_recreation).TotalMinutes > 5) || (WCFserviceHost == null) || (WCFserviceHost.State == CommunicationState.Faulted))
                {
                    debuglog("Recreating service host because comm state faulted or longer than 5 minutes out sleeping");
                    try
                    {
                        if (WCFserviceHost != null)
                            WCFserviceHost.Close();
                        WCFserviceHost = new ServiceHost(typeof(MSCService));
                        WCFserviceHost.Open();
                    }
                    catch (Exception exp)
                    {
                        // Left null, so the condition above holds on the next pass and the
                        // recreation is tried again.
                        WCFserviceHost = null;
                        debuglog("Exception recreating wcf service after sleeping: " + exp.ToString());
                    }
                }
                last_wcf_recreation = DateTime.Now;
                try
                {
                    // Waits 2 seconds, or less if OnStop sets the event. An exception thrown by
                    // Execute_Distribution is logged and the loop carries on with the next pass.
                    if (MSC_shutdownEventDistribution.WaitOne(delay, true))
                        break;

                    Execute_Distribution();
                }
                catch (Exception e)
                {
                    debuglog("Exception in main loop: " + e.ToString());
                }
            }

            debuglog("Exiting main loop Distribution");
        }

        /// <summary>
        /// Builds a delivery-status report about failed_recipient and writes it into the ndrqueue
        /// folder, where the next Execute_Distribution pass sends it. rejectedEmail may be null, in
        /// which case no copy of the original is attached. The attribute lets the catch below also
        /// receive corrupted-state exceptions, such as access violations raised from native code.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        public void Send_NDR(Chilkat.Mime rejectedEmail, string errorstr, string failed_recipient, string original_envelope_sender)
        {
            if (Config.Allow_Internals_log)
                debuglog("Send_NDR, failed recipient: " + failed_recipient + ", original sender: " + original_envelope_sender);

            Chilkat.Mime email = new Chilkat.Mime();
            email.UnlockComponent(ChilkatUnlockCode);

            // One random boundary string is used both in the content-type header and as
            // Mime.Boundary, so the declared boundary matches the one actually used.
            string mime_sep = "--_" + Path.GetRandomFileName() + "_";
            string now = DateTime.Now.ToString();
            try
            {
                email.AddHeaderField("MIME-Version", "1.0");
                email.AddHeaderField("From", "Mail Delivery System MultiSendcon <" + Config.NDR_Sender + ">");
                // NDR_to chooses the addressee: 0 the original envelope sender, 1 the postmaster,
                // 2 both, joined by a semicolon. Any other value adds no To header at all.
                if (Config.NDR_to == 0)
                    email.AddHeaderField("To", original_envelope_sender);
                if (Config.NDR_to == 1)
                    email.AddHeaderField("To", Config.Postmaster);
                if (Config.NDR_to == 2)
                    email.AddHeaderField("To", original_envelope_sender + "; " + Config.Postmaster);
                email.AddHeaderField("Message-Id", "<multisendcon" + Path.GetRandomFileName() + ">");
                email.AddHeaderField("Subject", String.Format(Resources.str.strNDRSubject, errorstr));
                email.AddHeaderField("content-type", "multipart/report; report-type=delivery-status; boundary=\"" + mime_sep + "\";");
                email.Boundary = mime_sep;
                Chilkat.Mime mimepart = new Chilkat.Mime();
                // The first part is the plain-text explanation, filled with the machine name, the
                // failed recipient, the reason and the local time.
                string body = String.Format(Resources.str.strNDRBody,
                                                Environment.MachineName,
                                                failed_recipient,
                                                errorstr,
                                                now);
                mimepart.SetBodyFromPlainText(body);
                email.AppendPart(mimepart);
                // The second part attaches the rejected message, built through NewMessageRfc822,
                // so the sender can see what bounced.
                if (rejectedEmail != null)
                {
                    Chilkat.Mime rejectedmimepart = new Chilkat.Mime();
                    rejectedmimepart.NewMessageRfc822(rejectedEmail);
                    email.AppendPart(rejectedmimepart);
                }

                string path = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + "\\" + "ndrqueue";
                Directory.CreateDirectory(path);
                StreamWriter sw;
                string tmp_filename;
                // The file is written under the name from get_unique_message_filename and only
                // then renamed from .tmp to .eml. Execute_Distribution scans for *.eml only, so a
                // file still being written is not picked up.
                ccSMTP_Server.get_unique_message_filename(path, out sw, out tmp_filename);
                string email_str = email.GetMime();
                sw.Write(email_str);
                sw.Close();
                File.Move(tmp_filename, tmp_filename.Replace(".tmp", ".eml"));

            }
            catch (Exception exp)
            {
                // Fallback: the same report is rebuilt without the rejected message attached and
                // with the unformatted subject text. Exceptions thrown in this block propagate to
                // the caller.
                debuglog("Exception while trying to create mime file for this ndr: " + exp.ToString());

                Chilkat.Mime email2 = new Chilkat.Mime();
                email2.AddHeaderField("MIME-Version", "1.0");
                email2.AddHeaderField("From", "Mail Delivery System MultiSendcon <" + Config.NDR_Sender + ">");
                if (Config.NDR_to == 0)
                    email2.AddHeaderField("To", original_envelope_sender);
                if (Config.NDR_to == 1)
                    email2.AddHeaderField("To", Config.Postmaster);
                if (Config.NDR_to == 2)
                    email2.AddHeaderField("To", original_envelope_sender + "; " + Config.Postmaster);
                email2.AddHeaderField("Message-Id", "<multisendcon" + Path.GetRandomFileName() + ">");
                email2.AddHeaderField("Subject", Resources.str.strNDRSubject);
                email2.AddHeaderField("content-type", "multipart/report; report-type=delivery-status; boundary=\"" + mime_sep + "\";");
                email2.Boundary = mime_sep;
                Chilkat.Mime mimepart2 = new Chilkat.Mime();
                string body2 = String.Format(Resources.str.strNDRBody,
                                                Environment.MachineName,
                                                failed_recipient,
                                                errorstr,
                                                now);
                mimepart2.SetBodyFromPlainText(body2);
                email2.AppendPart(mimepart2);

                string path = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + "\\" + "ndrqueue";
                Directory.CreateDirectory(path);
                StreamWriter sw;
                string tmp_filename;
                ccSMTP_Server.get_unique_message_filename(path, out sw, out tmp_filename);
                string email_str = email2.GetMime();
                sw.Write(email_str);
                sw.Close();
                File.Move(tmp_filename, tmp_filename.Replace(".tmp", ".eml"));
            }
        }

        bool Send_out_Email_from_file(string filename, int minutes_to_next_retry)
        {
            // Returns false when Max_Threads workers are already registered; the caller leaves the
            // file for a later pass. The count includes only workers that have already run
            // GetThreadNumber_and_add_to_list.
            if (curSendThreads.Count() >= Config.Max_Threads)
            {
                return false;
            }
            else
            {
                // The file is marked before it is queued, so the next scan skips it even before
                // its worker starts.
                lock (lock_files_already_queued) Files_already_queued.Add(filename);
                SendThreadParameters par = new SendThreadParameters();
                par.filename = filename;
                par.minutes_to_next_retry = minutes_to_next_retry;
                // Each worker gets its own settings object, filled from Config by copy_from.
                par.Config = new cMultiSendconSettings();
                par.Config.copy_from(Config);
                debuglog("queuing file " + filename + " now, retry preset to " + minutes_to_next_retry.ToString());
                // The worker receives the filename, the retry preset and the settings. It assigns
                // its own thread number and list entry.
                ThreadPool.QueueUserWorkItem(new WaitCallback(iSend_out_Email_from_file), par);
                // Each dispatch blocks the calling thread for one second, so dispatching N files
                // in one pass takes at least N seconds.
                Thread.Sleep(1000);
                return true;
            }
        }

        int GetThreadNumber_and_add_to_list(string filename, int minutes_to_next_retry)
        {
            // Finds the smallest positive number not used by a running worker. With 1, 2 and 4 in
            // use, 1 and then 2 are found busy, and the next full scan finds 3 free. The scan
            // restarts after each bump because the list is not sorted.
            int threadnr = 1;
            lock (lock_cst)
            {
                bool changed_num;
                do
                {
                    changed_num = false;
                    foreach (SendThreadParameters t in curSendThreads)
                    {
                        if (t.thread_number == threadnr)
                        {
                            changed_num = true;
                            threadnr++;
                            break;
                        }
                    }

                } while (changed_num);
                // The list entry is a separate SendThreadParameters from the one the worker
                // received; thread_number is the only key used to find it again.
                SendThreadParameters sendThread = new SendThreadParameters();
                sendThread.thread_number = threadnr;
                sendThread.minutes_to_next_retry = minutes_to_next_retry;
                sendThread.filename = filename;
                sendThread.Config = new cMultiSendconSettings();
                sendThread.Config.copy_from(Config);
                curSendThreads.Add(sendThread);
            }
            debuglog(threadnr, curSendThreads.Count(), "--starting thread--");
            return threadnr;
        }

        void Remove_Thread_number_from_list(int thread_number)
        {
            debuglog(thread_number, curSendThreads.Count(), "--Ending thread--");
            lock (lock_cst)
            {
                // Single throws if no entry, or more than one entry, carries this number. Numbers
                // are unique because they are assigned while lock_cst is held.
                SendThreadParameters sendThread = curSendThreads.Single(r => r.thread_number == thread_number);
                curSendThreads.Remove(sendThread);
            }
        }

        /// <summary>
        /// Thread-pool worker for one queued file. It strips the X-MultiSendcon headers, settles
        /// the envelope sender, picks the first matching relay account and optionally rewrites the
        /// sender. It then sends either through the account's server or directly to the first
        /// recipient's MX hosts. Every return path deletes the file or moves it to retry or
        /// badmail, unregisters the thread number and releases the filename from
        /// Files_already_queued.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        void iSend_out_Email_from_file(Object obj)
        {
            string filename = ((SendThreadParameters)obj).filename;
            int minutes_to_next_retry = ((SendThreadParameters)obj).minutes_to_next_retry;
            // Registers this worker. From here on, every return path has to call
            // Remove_Thread_number_from_list.
            int thread_nr = GetThreadNumber_and_add_to_list(filename, minutes_to_next_retry);
            // The rest of the method reads settings from Config_local, not from the service's
            // shared Config.
            cMultiSendconSettings Config_local = new cMultiSendconSettings();
            Config_local.copy_from(((SendThreadParameters)obj).Config);

            debuglog(thread_nr, curSendThreads.Count(), "iSend_out v" + System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString(3) + " " + filename + ", preset retry: " + minutes_to_next_retry.ToString());
            Chilkat.MailMan mailman = new Chilkat.MailMan();
            // A failed unlock releases both registrations and returns without touching the file,
            // so a later scan dispatches it again.
            bool success = mailman.UnlockComponent(ChilkatUnlockCode);
            if (success != true)
            {
                debuglog(thread_nr, curSendThreads.Count(), "Component unlock failed");
                Remove_Thread_number_from_list(thread_nr);
                lock (lock_files_already_queued) Files_already_queued.Remove(filename);
                return;
            }

            // Applies until it is replaced by the account's Timeout just before sending.
            mailman.ReadTimeout = 90;

            // Filled from the marker headers below. all_recipients is joined with ", " for logs
            // and NDRs, orgrecipients with "," for the relay SendMime call, and first_recipient
            // holds the first recipient seen, used for account matching and direct delivery.
            string org_envelope_sender = "";
            string all_recipients = "";
            string orgrecipients = "";
            string org_heloname = "";
            string first_recipient = "";

            int debug_retry_counter = 0;
            // An IOException while copying the file into its .filtered copy is retried: up to 10
            // attempts, 5 seconds apart, so about 45 seconds. After that the original file goes to
            // badmail with an NDR.
            while (true)
            {
                try
                {
                    using (StreamWriter WriteFile = new StreamWriter(filename + ".filtered"))
                    using (StreamReader file = new StreamReader(filename))
                    {
                        bool read_header = true;
                        string line;
                        // Leading lines are consumed while each contains one of the three markers;
                        // the first other line ends the header block and is written out. Because
                        // ReadLine is evaluated before read_header in the condition, leaving the
                        // loop reads one more line.
                        while (((line = file.ReadLine()) != null) && (read_header == true))
                        {
                            if (line.IndexOf("X-MultiSendcon-Sender:") >= 0)
                            {
                                string strcheck = "X-MultiSendcon-Sender:";
                                // The value is everything after the marker's length, so the marker
                                // is expected at the start of the line. The sender value is not
                                // trimmed here; ExtractAddressfromEmailString is applied to it
                                // later.
                                org_envelope_sender = line.Substring(strcheck.Length);
                            }
                            else if (line.IndexOf("X-MultiSendcon-Recipient:") >= 0)
                            {
                                string strcheck = "X-MultiSendcon-Recipient:";
                                string rec = line.Substring(strcheck.Length).Trim();
                                if (first_recipient == "")
                                    first_recipient = rec;
                                if (all_recipients == "")
                                    all_recipients = rec;
                                else
                                    all_recipients = all_recipients + ", " + rec;
                                if (orgrecipients == "")
                                    orgrecipients = rec;
                                else
                                    orgrecipients = orgrecipients + "," + rec;
                            }
                            else if (line.IndexOf("X-MultiSendcon-HeloDomain:") >= 0)
                            {
                                string strcheck = "X-MultiSendcon-HeloDomain:";
                                org_heloname = line.Substring(strcheck.Length);
                            }
                            else
                            {
                                read_header = false;
                                WriteFile.WriteLine(line);
                            }
                        }
                        // Writes the line that the loop condition read while exiting. At end of
                        // file that line is null, and an empty line is written instead.
                        WriteFile.WriteLine(line);
                        while ((line = file.ReadLine()) != null)
                        {
                            WriteFile.WriteLine(line);
                        }
                        file.Close();
                        WriteFile.Close();
                    }
                    break;
                }
                catch (System.IO.IOException exp)
                {
                    debug_retry_counter++;
                    debuglog(thread_nr, curSendThreads.Count(), "Retry " + debug_retry_counter.ToString() + " of filtering out of headers from " + filename + " failed! Exception: " + exp.ToString());
                    // After the tenth failure the original goes to badmail under a random name. An
                    // NDR is sent to whatever recipients had been read so far, which may be none.
                    if (debug_retry_counter >= 10)
                    {
                        log(thread_nr, String.Format(Resources.str.strErrorReadFileException, filename, exp.ToString()));
                        Send_NDR(null, Resources.str.strNDRReasonFile, all_recipients, org_envelope_sender);
                        string path = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
                        path += "\\" + "badmail";
                        Directory.CreateDirectory(path);
                        string fileid = Path.GetRandomFileName() + ".eml";
                        log(thread_nr, Resources.str.strMovingBadmail);
                        lock (lock_files_already_queued)
                        {
                            try
                            {
                                // The move and the list cleanup happen under
                                // lock_files_already_queued, so the locked scan in
                                // Execute_Distribution sees the file gone and the name released at
                                // the same time.
                                File.Move(filename, path + "\\" + fileid);
                            }
                            catch
                            {
                                log(thread_nr, String.Format(Resources.str.strErrorMovingIntoBadmail, filename));
                            }
                            Remove_Thread_number_from_list(thread_nr);
                            Files_already_queued.Remove(filename);
                        }
                        return;
                    }
                    Thread.Sleep(5000);
                }
            }

            // The filtered copy is parsed twice: as Mime for what is sent and bounced, and as
            // Email for the From address and the header lookups.
            Chilkat.Mime email = new Chilkat.Mime();
            email.UnlockComponent(ChilkatUnlockCode);
            try
            {
                // A false return is turned into an exception, so a failed load and a throwing load
                // both take the badmail path below.
                success = email.LoadMimeFile(filename + ".filtered");
                if (!success) throw new IOException(filename + ".filtered");
            }
            catch
            {
                log(thread_nr, String.Format(Resources.str.strErrorReadFile, filename + ".filtered"));
                Send_NDR(null, Resources.str.strNDRReasonFile, all_recipients, org_envelope_sender);
                string path = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
                path += "\\" + "badmail";
                Directory.CreateDirectory(path);
                string fileid = Path.GetRandomFileName() + ".eml";
                log(thread_nr, Resources.str.strMovingBadmail);
                lock (lock_files_already_queued)
                {
                    try
                    {
                        File.Move(filename, path + "\\" + fileid);
                        // The .filtered copy is deleted together with the move; if the move fails,
                        // that copy remains next to the original.
                        File.Delete(filename + ".filtered");
                    }
                    catch
                    {
                        log(thread_nr, String.Format(Resources.str.strErrorMovingIntoBadmail, filename + ".filtered"));
                    }
                    Remove_Thread_number_from_list(thread_nr);
                    Files_already_queued.Remove(filename);
                }
                return;
            }
            Chilkat.Email chilkatEmail = new Chilkat.Email();
            // Once both objects are loaded, the .filtered copy is no longer needed and is deleted.
            // The original file stays until the worker finishes.
            chilkatEmail.LoadEml(filename + ".filtered");
            File.Delete(filename + ".filtered");

            // sender
            org_envelope_sender = Seldenix.Email_Utilities.ExtractAddressfromEmailString(org_envelope_sender);
            // Sender precedence: start from the X-MultiSendcon-Sender address. Use the From
            // address instead when Use_FROM_not_MAIL_FROM is set or the envelope sender is blank.
            // A non-empty x-changesender header overrides that, and EmptySender_Sender fills the
            // sender if it is still blank.
            if ((Config_local.Use_FROM_not_MAIL_FROM && chilkatEmail.FromAddress != "") ||
                ((org_envelope_sender.Trim() == "") && (chilkatEmail.FromAddress != "")))
            {
                org_envelope_sender = chilkatEmail.FromAddress;
            }

            string changesender = chilkatEmail.GetHeaderField("x-changesender");
            if (changesender != null)
                if (changesender != "")
                    org_envelope_sender = changesender;

            if ((org_envelope_sender.Trim() == "") && (Config_local.EmptySender_Sender != ""))
            {
                org_envelope_sender = Config_local.EmptySender_Sender;
            }

            SMTP_Relay_Account acc = null;

            string org_envelope_senderADR = org_envelope_sender;
            if (org_envelope_senderADR.IndexOf("<") >= 0)
                org_envelope_senderADR = org_envelope_senderADR.Substring(org_envelope_senderADR.IndexOf("<") + 1);
            if (org_envelope_senderADR.IndexOf(">") >= 0)
                org_envelope_senderADR = org_envelope_senderADR.Substring(0, org_envelope_senderADR.IndexOf(">"));
            org_envelope_senderADR = org_envelope_senderADR.Trim();

            // The same reduction is applied to the first recipient, which is the only recipient
            // used for account matching and MX lookup.
            string first_recipientADR = first_recipient;
            if (first_recipientADR.IndexOf("<") >= 0)
                first_recipientADR = first_recipientADR.Substring(first_recipientADR.IndexOf("<") + 1);
            if (first_recipientADR.IndexOf(">") >= 0)
                first_recipientADR = first_recipientADR.Substring(0, first_recipientADR.IndexOf(">"));
            first_recipientADR = first_recipientADR.Trim();

            // The accounts are copied into a local list while CFG_lock is held and then tried in
            // order. The first account whose sender pattern and recipient pattern both match wins,
            // so all recipients go through that one account.
            List<SMTP_Relay_Account> SMTP_Relay_Acc_Copy = new List<SMTP_Relay_Account>();
            lock (cMultiSendconSettings.CFG_lock)
            {
                SMTP_Relay_Acc_Copy.AddRange(Config_local.SMTP_Relay_Accounts);
            }

            foreach (SMTP_Relay_Account a in SMTP_Relay_Acc_Copy)
            {
                if (a.Sender_match_matches(org_envelope_senderADR) && a.Recipient_match_matches(first_recipientADR))
                {
                    if (Config_local.Allow_Internals_log)
                        debuglog(thread_nr, curSendThreads.Count(), "matched sender " + org_envelope_senderADR + " to " + a.Sender_match + " and recipient " + first_recipientADR + " to " + a.Recipient_match + " in account " + a.Descriptive_Name);
                    acc = a;
                    break;
                }
                else
                {
                    if (Config_local.Allow_Internals_log)
                        debuglog(thread_nr, curSendThreads.Count(), "no match: " + org_envelope_senderADR + " to " + a.Sender_match + " and recipient " + first_recipientADR + " to " + a.Recipient_match + " in account " + a.Descriptive_Name);
                }
            }

            // With no matching account, the message is bounced with its content attached and the
            // file is deleted; there is no retry.
            if (acc == null)
            {
                log(thread_nr, String.Format(Resources.str.strNoMatchingAccount, org_envelope_senderADR));
                Send_NDR(email, String.Format(Resources.str.strNoMatchingAccount, org_envelope_senderADR), all_recipients, org_envelope_sender);
                lock (lock_files_already_queued)
                {
                    File.Delete(filename);
                    Remove_Thread_number_from_list(thread_nr);
                    Files_already_queued.Remove(filename);
                }
                return;
            }

            // This is only for the log. With Seconds_between_uses at 30 and a last use 12 seconds
            // ago, it reports 18 seconds; the waiting itself is left to Waitfor_send_slot.
            if ((DateTime.Now - acc.LastUsed).TotalSeconds < acc.Seconds_between_uses)
            {
                log(thread_nr, String.Format(Resources.str.strWaitingMinWaittime, acc.Seconds_between_uses - (int)((DateTime.Now - acc.LastUsed).TotalSeconds)));
            }
            acc.Waitfor_send_slot();
            debuglog(thread_nr, curSendThreads.Count(), "Got slot");

            string envelope_sender = org_envelope_sender;

            // private sensitivity header check
            bool is_private = false;
            // A Sensitivity header containing "private" in any case marks the message as private,
            // which can prevent the account's sender replacement.
            string sensHeader = chilkatEmail.GetHeaderField("Sensitivity");
            if (sensHeader != null)
                is_private = sensHeader.ToLower().IndexOf("private") >= 0;

            // x-changesender takes priority over the account's replacement. From is set to it;
            // Return-Path and Disposition-Notification-To are rewritten only if already present,
            // and then with the extracted address.
            if (changesender != null && changesender != "")
            {
                email.SetHeaderField("From", changesender);
                if (email.GetHeaderField("Return-Path") != null)
                    email.SetHeaderField("Return-Path", Seldenix.Email_Utilities.ExtractAddressfromEmailString(changesender));
                if (email.GetHeaderField("Disposition-Notification-To") != null)
                    email.SetHeaderField("Disposition-Notification-To", "<" + Seldenix.Email_Utilities.ExtractAddressfromEmailString(changesender) + ">");
                envelope_sender = Seldenix.Email_Utilities.ExtractAddressfromEmailString(changesender);
                log(thread_nr, String.Format(Resources.str.strReplacingSenderChangesender, org_envelope_sender, changesender));
            }
            else if (acc.Sender_replacement)
            {
                // Only_replace_FROM_envelope changes just the SMTP envelope sender and leaves
                // every header as it is, private or not.
                if (acc.Only_replace_FROM_envelope)
                {
                    envelope_sender = acc.Sender_email_replacement;
                    log(thread_nr, String.Format(Resources.str.strReplacingOnlySMTPSenderFixedSender, org_envelope_sender, acc.Sender_email_replacement));
                }
                else if (!is_private || !acc.Override_replacement_if_private)
                {
                    // Headers are rewritten unless the message is private and the account has
                    // Override_replacement_if_private. Quotes are removed from the display name so
                    // the quoted From value stays well formed.
                    acc.Sender_name_replacement = acc.Sender_name_replacement.Replace("\"", "");
                    email.SetHeaderField("From", "\"" + acc.Sender_name_replacement + "\" <" + acc.Sender_email_replacement + ">");
                    if (email.GetHeaderField("Return-Path") != null)
                        email.SetHeaderField("Return-Path", acc.Sender_email_replacement);
                    if (email.GetHeaderField("Disposition-Notification-To") != null)
                        email.SetHeaderField("Disposition-Notification-To", "<" + acc.Sender_email_replacement + ">");
                    envelope_sender = acc.Sender_email_replacement;
                    log(thread_nr, String.Format(Resources.str.strReplacingSenderFixedSender, org_envelope_sender, acc.Sender_name_replacement + " <" + acc.Sender_email_replacement + ">"));
                }
                else
                {
                    log(thread_nr, Resources.str.strNotReplacingPrivate);
                }
            }

            // Relay mode: one SMTP session to the account's server, carrying all recipients.
            if (acc.type_relay)
            {
                mailman.SmtpHost = acc.Servername.Trim();
                mailman.SmtpPort = acc.IP_port;
                // SSLTLS selects the transport: 0 plain, 1 SmtpSsl, 2 StartTLS. Any other value
                // falls back to plain.
                switch (acc.SSLTLS)
                {
                    case 0:
                        mailman.SmtpSsl = false;
                        mailman.StartTLS = false;
                        break;
                    case 1:
                        mailman.SmtpSsl = true;
                        mailman.StartTLS = false;
                        break;
                    case 2:
                        mailman.SmtpSsl = false;
                        mailman.StartTLS = true;
                        break;
                    default:
                        mailman.SmtpSsl = false;
                        mailman.StartTLS = false;
                        break;
                }
                // The HELO name recorded in the X-MultiSendcon-HeloDomain header is used unless
                // the account sets its own HELOdomain, which wins.
                if (org_heloname != "")
                    mailman.HeloHostname = org_heloname.Trim();
                if (acc.HELOdomain.Trim() != "")
                    mailman.HeloHostname = acc.HELOdomain.Trim();
                mailman.SmtpUsername = acc.Username.Trim();
                mailman.SmtpPassword = acc.Password.Trim();
                // An empty or "default" LocalIPAddress leaves ClientIpAddress unset.
                if (acc.LocalIPAddress != "" && acc.LocalIPAddress != "default")
                    mailman.ClientIpAddress = acc.LocalIPAddress;

                // If GetMime throws, the message goes to badmail with an NDR. A failure while
                // archiving is only debug-logged and does not stop the send.
                string email_str = null;
                try
                {
                    email_str = email.GetMime();
                    try
                    {
                        if (Config_local.Enable_Archiving)
                        {
                            // The archive copy is written before sending, so it exists even when
                            // the send then fails.
                            string path = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + "\\" + "archive-out";
                            Directory.CreateDirectory(path);
                            string fileid = Path.GetRandomFileName() + ".eml";
                            log(String.Format(Resources.str.strArchivingAs, fileid));
                            using (StreamWriter outputFile = File.CreateText(path + "\\" + fileid))
                            {
                                outputFile.Write(email_str);
                                outputFile.Flush();
                                outputFile.Close();
                            }
                        }
                    }
                    catch
                    {
                        debuglog("Trouble archiving mime message.");
                    }
                }
                catch
                {
                    log(thread_nr, Resources.str.strNDRReasonFile);
                    Send_NDR(null, Resources.str.strNDRReasonFile, all_recipients, org_envelope_sender);
                    string path = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
                    path += "\\" + "badmail";
                    Directory.CreateDirectory(path);
                    string fileid = Path.GetRandomFileName() + ".eml";
                    log(thread_nr, Resources.str.strMovingBadmail);
                    lock (lock_files_already_queued)
                    {
                        try
                        {
                            File.Move(filename, path + "\\" + fileid);
                        }
                        catch
                        {
                            log(thread_nr, String.Format(Resources.str.strErrorMovingIntoBadmail, filename));
                        }
                        Remove_Thread_number_from_list(thread_nr);
                        Files_already_queued.Remove(filename);
                    }
                    return;
                }

                log(thread_nr, String.Format(Resources.str.strSendingOut,
                                                    Path.GetFileName(filename),
                                                    acc.Descriptive_Name,
                                                    envelope_sender,
                                                    all_recipients));
                mailman.AutoFix = false;
                mailman.ReadTimeout = acc.Timeout;
                // Sends the prepared MIME text to every address in orgrecipients, using the
                // envelope sender chosen above.
                success = mailman.SendMime(envelope_sender, orgrecipients, email_str);
                if (!success)
                {
                    string error_first_answer_str = Seldenix.Chilkat_Utilities.get_smtp_first_error_in_answers_from_mailman(mailman);
                    if (Config_local.Allow_Internals_log)
                        debuglog(thread_nr, curSendThreads.Count(), "SMTP log: " + mailman.SmtpSessionLog);
                    if (Config_local.Allow_Internals_log)
                        debuglog(thread_nr, curSendThreads.Count(), "LastError: " + mailman.LastErrorText);
                    // Any status outside 500–599 is treated as temporary. It is retried unless the
                    // error text contains "421 invalid sender domain" or the preset has reached
                    // 1440 minutes, the value every scheme in get_next_retry_minutes ends on.
                    if (mailman.LastSmtpStatus < 500 || mailman.LastSmtpStatus >= 600)
                    {
                        if (mailman.LastErrorText.IndexOf("421 invalid sender domain") < 0 && minutes_to_next_retry < 1440)
                        {
                            log(thread_nr, String.Format(Resources.str.strTempFailSend, error_first_answer_str));
                            string path = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
                            path += "\\" + "retry";
                            Directory.CreateDirectory(path);
                            string fileid = Path.GetRandomFileName() + ".eml";
                            // A "421 Too much load" answer shortens the next wait to 5 minutes,
                            // overriding the preset.
                            if (mailman.LastErrorText.IndexOf("421 Too much load") >= 0)
                            {
                                // This must be a very busy site - try again shortly
                                debuglog("Special treatment for 421 too much load: 5 minute retry");
                                minutes_to_next_retry = 5;
                            }
                            log(thread_nr, String.Format(Resources.str.strWillRetryInXMinutes, minutes_to_next_retry.ToString()));
                            lock (lock_files_already_queued)
                            {
                                // The file moves into retry under a random name, with an entry
                                // that is due after minutes_to_next_retry. Execute_Distribution
                                // then dispatches it with the scheme's following interval as the
                                // new preset.
                                File.Move(filename, path + "\\" + fileid);
                                Retry_Queue_Entry newretry = new Retry_Queue_Entry();
                                newretry.filename = path + "\\" + fileid;
                                newretry.first_found = DateTime.Now;
                                newretry.minutes_to_next_retry = minutes_to_next_retry;
                                Retry_Queue.Add(newretry);
                                Remove_Thread_number_from_list(thread_nr);
                                Files_already_queued.Remove(filename);
                            }
                            return;
                        }
                    }
                    // Permanent failure: a bounce carrying the server's first error and the
                    // original message, followed by deletion of the file.
                    log(thread_nr, String.Format(Resources.str.strCouldNotSendError, error_first_answer_str));
                    Send_NDR(email, String.Format(Resources.str.strSMTPErrorFrom, acc.Servername, error_first_answer_str), all_recipients, org_envelope_sender);
                    lock (lock_files_already_queued)
                    {
                        File.Delete(filename);
                        Remove_Thread_number_from_list(thread_nr);
                        Files_already_queued.Remove(filename);
                    }
                    return;
                }
                if (Config_local.Allow_Internals_log)
                    debuglog(thread_nr, curSendThreads.Count(), "SMTP log: " + mailman.SmtpSessionLog);
                if (Config_local.Allow_Internals_log)
                    debuglog(thread_nr, curSendThreads.Count(), "LastError: " + mailman.LastErrorText);
                // A failed close is only logged; the message still counts as sent.
                success = mailman.CloseSmtpConnection();
                if (!success)
                {
                    debuglog(thread_nr, curSendThreads.Count(), "Connection to SMTP server not closed cleanly.");
                }
                log(thread_nr, String.Format(Resources.str.strEmailSent, Path.GetFileName(filename)));
            }
            else
            {
                // Direct mode addresses only first_recipient and resolves the MX hosts for its
                // domain.
                string mailman_recipients = first_recipient;
                log(thread_nr, String.Format(Resources.str.strSendingOutDirect,
                                                    Path.GetFileName(filename),
                                                    acc.Descriptive_Name,
                                                    envelope_sender,
                                                    mailman_recipients));

                bool lookup_success = true;

                Chilkat.StringArray mxrecords = mailman.MxLookupAll(first_recipientADR);

                if ((mxrecords == null) || (mxrecords.Count == 0))
                {
                    log(thread_nr, String.Format(Resources.str.strDomainHasNoMX, Seldenix.Email_Utilities.ExtractDomain(first_recipientADR)));
                    if (mxrecords == null)
                        mxrecords = new Chilkat.StringArray();
                    mxrecords.Append(Seldenix.Email_Utilities.ExtractDomain(first_recipientADR));
                    mxrecords.Append("www." + Seldenix.Email_Utilities.ExtractDomain(first_recipientADR));
                    lookup_success = false;
                }

                if (acc.LocalIPAddress != "" && acc.LocalIPAddress != "default")
                    mailman.ClientIpAddress = acc.LocalIPAddress;

                int i = 0;
                bool try_next_mx = true;
                string attempted_mx = "";
                string error_first_answer_str = "";
                // Hosts are tried in the order they were returned. The loop only moves on while a
                // failed attempt leaves SmtpSessionLog empty, so a failure after any logged SMTP
                // exchange ends the loop at that host.
                while (try_next_mx && i < mxrecords.Count)
                {
                    attempted_mx = mxrecords.GetString(i);
                    mailman.SmtpHost = attempted_mx.Trim();
                    if (org_heloname != "")
                        mailman.HeloHostname = org_heloname.Trim();
                    if (acc.HELOdomain.Trim() != "")
                        mailman.HeloHostname = acc.HELOdomain.Trim();

                    // The MIME text and, if enabled, an archive copy are produced on each host
                    // attempt, so archiving writes one copy per host tried.
                    string email_str = null;
                    try
                    {
                        email_str = email.GetMime();
                        try
                        {
                            if (Config_local.Enable_Archiving)
                            {
                                string path = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + "\\" + "archive-out";
                                Directory.CreateDirectory(path);
                                string fileid = Path.GetRandomFileName() + ".eml";
                                log(String.Format(Resources.str.strArchivingAs, fileid));
                                using (StreamWriter outputFile = File.CreateText(path + "\\" + fileid))
                                {
                                    outputFile.Write(email_str);
                                    outputFile.Flush();
                                    outputFile.Close();
                                }
                            }
                        }
                        catch
                        {
                            debuglog("Trouble archiving mime message.");
                        }
                    }
                    catch
                    {
                        log(thread_nr, String.Format(Resources.str.strErrorReadFile, ""));
                        Send_NDR(null, Resources.str.strNDRReasonFile, all_recipients, org_envelope_sender);
                        string path = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
                        path += "\\" + "badmail";
                        Directory.CreateDirectory(path);
                        string fileid = Path.GetRandomFileName() + ".eml";
                        log(thread_nr, Resources.str.strMovingBadmail);
                        lock (lock_files_already_queued)
                        {
                            try
                            {
                                File.Move(filename, path + "\\" + fileid);
                            }
                            catch
                            {
                                log(thread_nr, String.Format(Resources.str.strErrorMovingIntoBadmail, filename));
                            }
                            Remove_Thread_number_from_list(thread_nr);
                            Files_already_queued.Remove(filename);
                        }
                        return;
                    }

                    success = false;
                    // If the account has any TLS setting, STARTTLS is tried first. On failure, or
                    // when SSLTLS is 0, the same host is tried again without TLS.
                    if (acc.SSLTLS != 0)
                    {
                        mailman.StartTLS = true;
                        mailman.AutoFix = false;
                        mailman.ReadTimeout = acc.Timeout;
                        success = mailman.SendMime(envelope_sender, mailman_recipients, email_str);
                    }
                    if (success == false)
                    {
                        debuglog(thread_nr, curSendThreads.Count(), "LastError: " + mailman.LastErrorText);
                        mailman.StartTLS = false;
                        mailman.AutoFix = false;
                        mailman.ReadTimeout = acc.Timeout;
                        success = mailman.SendMime(envelope_sender, mailman_recipients, email_str);
                    }
                    if (success)
                    {
                        try_next_mx = false;
                        debuglog(thread_nr, curSendThreads.Count(), "Success! LastError: " + mailman.LastErrorText);
                    }
                    else
                    {
                        error_first_answer_str = Seldenix.Chilkat_Utilities.get_smtp_first_error_in_answers_from_mailman(mailman);
                        debuglog(thread_nr, curSendThreads.Count(), "SMTP error from " + attempted_mx + ": " + error_first_answer_str);
                        i++;
                        try_next_mx = mailman.SmtpSessionLog.Trim() == "";
                    }
                }

                if (!success)
                {
                    if (Config_local.Allow_Internals_log)
                        debuglog(thread_nr, curSendThreads.Count(), "SMTP log: " + mailman.SmtpSessionLog);
                    if (Config_local.Allow_Internals_log)
                        debuglog(thread_nr, curSendThreads.Count(), "LastError: " + mailman.LastErrorText);
                    // After a failed MX lookup, a "[no connection]" result or a "Cannot get host
                    // by name" error found past the first character of LastErrorText is bounced at
                    // once, without a retry.
                    if (!lookup_success)
                    {
                        if (error_first_answer_str == "[no connection]" || mailman.LastErrorText.IndexOf("Cannot get host by name") > 0)
                        {
                            Send_NDR(email,
                                String.Format(Resources.str.strNDRReasonNoMX, attempted_mx), first_recipientADR, org_envelope_sender);
                            lock (lock_files_already_queued)
                            {
                                File.Delete(filename);
                                Remove_Thread_number_from_list(thread_nr);
                                Files_already_queued.Remove(filename);
                            }
                            return;
                        }
                    }
                    // Uses the same split between temporary and permanent failures as relay mode.
                    // Here the file is copied into retry and the original is then deleted in a
                    // second locked block.
                    if (mailman.LastSmtpStatus < 500 || mailman.LastSmtpStatus >= 600)
                    {
                        if (mailman.LastErrorText.IndexOf("421 invalid sender domain") < 0 && minutes_to_next_retry < 1440)
                        {
                            log(thread_nr, String.Format(Resources.str.strTempFailSendDirect, attempted_mx, error_first_answer_str));
                            string path = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
                            path += "\\" + "retry";
                            Directory.CreateDirectory(path);
                            string fileid = Path.GetRandomFileName() + ".eml";
                            if (mailman.LastErrorText.IndexOf("421 Too much load") >= 0)
                            {
                                // This must be a very busy site - try again shortly
                                debuglog("Special treatment for 421 too much load: 5 minute retry");
                                minutes_to_next_retry = 5;
                            }
                            log(thread_nr, String.Format(Resources.str.strWillRetryInXMinutes, minutes_to_next_retry.ToString()));
                            lock (lock_files_already_queued)
                            {
                                File.Copy(filename, path + "\\" + fileid);
                                Retry_Queue_Entry newretry = new Retry_Queue_Entry();
                                newretry.filename = path + "\\" + fileid;
                                newretry.first_found = DateTime.Now;
                                newretry.minutes_to_next_retry = minutes_to_next_retry;
                                Retry_Queue.Add(newretry);
                                debuglog(thread_nr, curSendThreads.Count(), "retry file " + newretry.filename + " added with " + newretry.minutes_to_next_retry.ToString() + " min interval");
                            }
                            lock (lock_files_already_queued)
                            {
                                File.Delete(filename);
                                Remove_Thread_number_from_list(thread_nr);
                                Files_already_queued.Remove(filename);
                            }
                            return;
                        }
                    }
                    log(thread_nr, String.Format(Resources.str.strCouldNotSendDirect, attempted_mx, error_first_answer_str));
                    // A permanent failure in direct mode names the last host tried, and the NDR
                    // reports only the first recipient.
                    Send_NDR(email, String.Format(Resources.str.strSMTPErrorFrom, attempted_mx, error_first_answer_str), first_recipientADR, org_envelope_sender);
                    lock (lock_files_already_queued)
                    {
                        File.Delete(filename);
                        Remove_Thread_number_from_list(thread_nr);
                        Files_already_queued.Remove(filename);
                    }
                    return;
                }
                else
                {
                    log(thread_nr, String.Format(Resources.str.strEmailSendVia, first_recipientADR, attempted_mx));
                    if (Config_local.Allow_Internals_log)
                        debuglog(thread_nr, curSendThreads.Count(), "SMTP log: " + mailman.SmtpSessionLog);
                    if (Config_local.Allow_Internals_log)
                        debuglog(thread_nr, curSendThreads.Count(), "LastError: " + mailman.LastErrorText);
                }
            }
            // Success in either mode: the original file is deleted and the worker is unregistered.
            lock (lock_files_already_queued)
            {
                File.Delete(filename);
                Remove_Thread_number_from_list(thread_nr);
                Files_already_queued.Remove(filename);
            }
        }

        public void Execute_Distribution()
        {
            // get files not in retry queue
            string path = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
            // Phase 1, new files in the queue folder. Under the lock, names not yet owned by a
            // worker are picked while running workers plus picked files stay below Max_Threads.
            // With Max_Threads at 4 and one worker running, at most 3 files are picked.
            path += "\\" + "queue";
            Directory.CreateDirectory(path);
            var files = new List<string>();
            String[] fileEntries;
            lock (lock_files_already_queued)
            {
                fileEntries = Directory.GetFiles(path, "*.eml");
                foreach (string filename in fileEntries)
                {
                    if (!Files_already_queued.Exists(x => x == filename) && curSendThreads.Count() + files.Count() < Config.Max_Threads)
                        files.Add(filename);
                }
                if (files.Count() > 0)
                    debuglog("Found " + files.Count() + " new eml files in queue (total " + fileEntries.Count() + ")");
            }

            // Dispatch happens outside the lock. A false return means the capacity filled up in
            // the meantime, and the file stays in the queue for the next pass.
            foreach (string filename in files)
            {
                if (!Send_out_Email_from_file(filename, 5))
                    debuglog("failed queuing file " + filename + " because all threads are busy.");
            }

            // retry
            path = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
            // Phase 2, the retry folder. The whole scan runs under lock_files_already_queued,
            // which also guards Retry_Queue against workers adding entries at the same time.
            path += "\\" + "retry";
            Directory.CreateDirectory(path);
            fileEntries = Directory.GetFiles(path, "*.eml");
            lock (lock_files_already_queued)
            foreach (string filename in fileEntries)
            {
                // Files owned by a worker, and files beyond the current capacity, are skipped in
                // this pass.
                if (!Files_already_queued.Exists(x => x == filename) && curSendThreads.Count() < Config.Max_Threads)
                {
                    Retry_Queue_Entry found_r = null;
                    foreach (Retry_Queue_Entry r in Retry_Queue)
                    {
                        // entries are named with a backslash, while GetFiles under Mono gives "/"
                        if (r.filename.Replace('\\', '/') == filename.Replace('\\', '/'))
                        {
                            found_r = r;
                            break;
                        }
                    }
                    // A file without an entry, as after a restart, gets one with a five-minute
                    // wait counted from now.
                    if (found_r == null)
                    {
                        debuglog("retry file " + filename + " not found in queue - now added with 5 min interval");
                        found_r = new Retry_Queue_Entry();
                        found_r.filename = filename;
                        found_r.first_found = DateTime.Now;
                        found_r.minutes_to_next_retry = 5;
                        Retry_Queue.Add(found_r);
                    }

                    // A file is due once first_found plus its interval has passed. It is
                    // dispatched with the next interval as its preset; under scheme 2, for
                    // example, 10 minutes leads to 45. The entry is removed only when dispatch
                    // succeeds, and the worker adds a new one if the send fails again.
                    if (DateTime.Now > found_r.first_found.AddMinutes(found_r.minutes_to_next_retry))
                    {
                        int next_retry_in_minutes = get_next_retry_minutes(Config.Retry_Scheme, found_r.minutes_to_next_retry);
                        log(String.Format(Resources.str.strRetryingNowAfter, Path.GetFileName(filename), found_r.minutes_to_next_retry.ToString(), next_retry_in_minutes.ToString()));
                        // Called while holding the lock. Send_out_Email_from_file takes the same
                        // lock again, which Monitor allows on the same thread, and workers that
                        // try to finish wait through its one-second pause.
                        if (Send_out_Email_from_file(filename, next_retry_in_minutes))
                        {
                            Retry_Queue.Remove(found_r);
                        }
                        else
                        {
                            debuglog("could not retry file " + filename + " because we're busy");
                        }
                    }
                }
            }

            // NDR queue
            path = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
            // Phase 3, the NDR queue. Bounces are sent one at a time on this thread to the
            // configured NDR server.
            path += "\\" + "ndrqueue";
            Directory.CreateDirectory(path);
            fileEntries = Directory.GetFiles(path, "*.eml");
            if (fileEntries.Count() > 0)
                debuglog("Found " + fileEntries.Count() + " eml files in NDR queue");
            foreach (string filename in fileEntries)
            {
                Chilkat.MailMan mailman = new Chilkat.MailMan();
                bool success = mailman.UnlockComponent(ChilkatUnlockCode);
                // A failed unlock ends the whole pass; the remaining NDR files wait for the next
                // pass.
                if (success != true)
                {
                    debuglog("Component unlock failed");
                    return;
                }
                mailman.ReadTimeout = 90;

                Chilkat.Mime email = new Chilkat.Mime();
                email.UnlockComponent(ChilkatUnlockCode);
                success = false;
                try
                {
                    success = email.LoadMimeFile(filename);
                }
                catch (Exception exp)
                {
                    debuglog("Exception when loading file from NDRQUEUE:\n" + exp.ToString());
                }
                // An unreadable NDR file goes to badmail, and break ends the pass, leaving any
                // later NDR files for the next one.
                if (!success)
                {
                    path = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
                    path += "\\" + "badmail";
                    Directory.CreateDirectory(path);
                    string fileid = Path.GetRandomFileName() + ".eml";
                    log(String.Format(Resources.str.strErrorReadFile, filename));
                    log(Resources.str.strNDRmovingToBadmail);
                    try
                    {
                        File.Move(filename, path + "\\" + fileid);
                    }
                    catch
                    {
                        log(String.Format(Resources.str.strErrorMovingIntoBadmail, filename));
                    }
                    break;
                }
                mailman.SmtpHost = Config.NDR_Servername.Trim();
                mailman.SmtpPort = Config.NDR_IPport;
                // Credentials are set only when NDR_Username is non-empty; otherwise the server is
                // used without logging in.
                if (Config.NDR_Username != "")
                {
                    mailman.SmtpUsername = Config.NDR_Username.Trim();
                    mailman.SmtpPassword = Config.NDR_Password.Trim();
                }
                string ndr_to = "";
                // some servlets don't find the Chilkat to parsing failed delivery notifications, so we do it ourself
                Chilkat.Email chilkatEmail = new Chilkat.Email();
                // The recipients are the To addresses joined with ", ", and the envelope sender is
                // the From address, which Send_NDR filled from NDR_Sender.
                chilkatEmail.LoadEml(filename);
                int to_count = chilkatEmail.NumTo;
                for (int i = 0; i < to_count; i++)
                {
                    if (i > 0)
                        ndr_to += ", ";
                    ndr_to += chilkatEmail.GetToAddr(i);
                }

                string ndr_envelope_sender = chilkatEmail.FromAddress;
                log(String.Format(Resources.str.strSendingBackNDRvia, Path.GetFileName(filename), ndr_to, mailman.SmtpHost));
                mailman.AutoFix = false;
                success = mailman.SendMime(ndr_envelope_sender, ndr_to, email.GetMime());
                // A failed NDR is not retried. It is moved to badmail and the pass ends.
                if (!success)
                {
                    string error_first_answer_str = Seldenix.Chilkat_Utilities.get_smtp_first_error_in_answers_from_mailman(mailman);
                    log(String.Format(Resources.str.strCouldNotSendNDR, error_first_answer_str));

                    if (Config.Allow_Internals_log)
                        debuglog("Full SMTP log:");
                    if (Config.Allow_Internals_log)
                        debuglog(mailman.SmtpSessionLog);
                    if (Config.Allow_Internals_log)
                        debuglog("LastError: " + mailman.LastErrorText);
                    path = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
                    path += "\\" + "badmail";
                    Directory.CreateDirectory(path);
                    string fileid = Path.GetRandomFileName() + ".eml";
                    log(Resources.str.strNDRmovingToBadmail);
                    try
                    {
                        File.Move(filename, path + "\\" + fileid);
                    }
                    catch
                    {
                        log(String.Format(Resources.str.strErrorMovingIntoBadmail, filename));

                    }
                    break;
                }
                success = mailman.CloseSmtpConnection();
                if (!success)
                {
                    debuglog("Connection to SMTP server not closed cleanly.");
                }
                log(Resources.str.strNDRsuccess);
                // The file is deleted only after a successful send, so a crash before this point
                // leaves it to be sent again.
                File.Delete(filename);
            }
        }

        /// <summary>
        /// Maps the interval just used to the next one along row Retry_Scheme of the table, in
        /// minutes; Retry_Scheme must be 0 to 4, or the lookup throws IndexOutOfRangeException.
        /// Only the first five columns are compared: a match at column i returns column i+1, and no
        /// match returns 1440. Under scheme 1 the sequence is 5, 10, 15, 30, 1440, and 1440 then
        /// matches column 4 and stays 1440.
        /// </summary>
        public static int get_next_retry_minutes(int Retry_Scheme, int minutes_to_this_retry)
        {
            int ret_minutes = 24 * 60; // 1440
            int[,] retry_scheme_table = {   {1440,1440,1440,1440,1440,1440},
                                            {5,10,15,30,1440,1440},
                                            {5,10,45,60,180,1440},
                                            {5,10,45,180,8*60,1440},
                                            {5,10,45,180,8*60,12*60}};
            for (int i = 0; i < 6; i++)
            {
                // This check runs before the comparison, so column 5 is never compared. Under
                // scheme 4, 720 exists only in column 5, so the step after it falls back to 1440.
                if (i == 5)
                {
                    ret_minutes = 24 * 60; // 1440
                    break; // not found
                }
                if (minutes_to_this_retry == retry_scheme_table[Retry_Scheme, i])
                {
                    ret_minutes = retry_scheme_table[Retry_Scheme, i + 1];
                    break;
                }
            }
            return ret_minutes;
        }

        public static void log(
            int thread_number,
            string whattolog)
        {
            // Prefixes the thread number with two digits; thread 3 gives "03: text".
            log(String.Format("{0:00}: {1}", thread_number, whattolog));
        }

        public static void log(string whattolog)
        {
            // Every line goes to internals.log first, then to the viewer lists, then to
            // MultiSendconService.log. An IOException while writing the file is sent to the
            // Windows event log; other exceptions reach the caller.
            debuglog(whattolog);

            lock (loglist_lock)
            {
                // Both lists drop their oldest entries beyond 1000 and 100 lines respectively. The
                // 1000 cap bounds memory when no viewer is draining loglist.
                loglist.Add(DateTime.Now.ToString() + ": " + whattolog);
                while (loglist.Count > 1000)
                    loglist.RemoveAt(0);
                loglist_last100.Add(DateTime.Now.ToString() + ": " + whattolog);
                while (loglist_last100.Count > 100)
                    loglist_last100.RemoveAt(0);
            }

            // log to file
            var logStr = whattolog;
            lock (fileLock)
            {
                try
                {
                    string processname = "MultiSendconService";
                    string path = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
                    string logfile = path + "\\" + processname + ".log";
                    string backuplogfile = logfile + ".old";
                    // Carries yesterday's date. In daily mode the current log is renamed to this
                    // name if no file with that name exists yet, so the first log call on a new
                    // day moves the earlier lines out.
                    string dailylogfile = path + "\\" + processname + DateTime.Now.AddDays(-1).ToString("yyyyMMdd") + ".log";

                    if (Logfile_options_configured && DailyLogfiles)
                    {
                        // check if daily logfile exists and rename the current logfile accordingly
                        if (!File.Exists(dailylogfile) && File.Exists(logfile))
                        {
                            File.Move(logfile, dailylogfile);
                        }

                        // delete older logfiles if not disabled in config
                        if (DeleteLogfilesAfterNrDays > 0)
                            for (int i = 0; i < 5; i++)
                            {
                                // Deletes the five dated files from DeleteLogfilesAfterNrDays to
                                // that number plus four days back. With 30, for example, the files
                                // dated 30 to 34 days ago go. Missing files and delete errors are
                                // ignored one by one.
                                try
                                {
                                    File.Delete(path + "\\" + processname + DateTime.Now.AddDays(0 - DeleteLogfilesAfterNrDays - i).ToString("yyyyMMdd") + ".log");
                                }
                                catch { }
                            }
                    }

                    // A plain append happens when the log was shortened within the last hour, when
                    // settings are not yet loaded, or in daily mode, which never shortens.
                    if ((DateTime.Now - last_time_shortened).TotalHours < 1 || !Logfile_options_configured || (Logfile_options_configured && DailyLogfiles))
                    {
                        // shortener is enabled and we are just too soon since last shortening 
                        // OR config is not yet loaded or error loading config

                        // just create folder and / or logfile if not existing and append
                        if (!Directory.Exists(path))
                            Directory.CreateDirectory(path);
                        if (!File.Exists(logfile))
                            File.CreateText(logfile).Close();

                        using (StreamWriter outputFile = File.AppendText(logfile))
                        {
                            outputFile.Write(DateTime.Now.ToString() + ": " + logStr + Environment.NewLine);
                            outputFile.Flush();
                            outputFile.Close();
                        }
                    }
                    else
                    {
                        // shortener is enabled and we are more than one hour since last shortening 
                        // shorten full logfile so that it contains MaxLogfileLines lines

                        last_time_shortened = DateTime.Now;
                        // create folder and / or logfile if not existing
                        if (!Directory.Exists(path))
                            Directory.CreateDirectory(path);
                        if (!File.Exists(logfile))
                            File.CreateText(logfile).Close();

                        // move full file to a new file, reopening it will create logfile that is empty
                        if (File.Exists(backuplogfile))
                            File.Delete(backuplogfile);
                        // Shortening: the full log is renamed to .old, a new empty log is created,
                        // and the tail of .old is copied back into it.
                        File.Move(logfile, backuplogfile);
                        File.CreateText(logfile).Close();

                        // count entries in the full backup file
                        int length = 0;
                        using (StreamReader r = new StreamReader(backuplogfile))
                        {
                            while (r.ReadLine() != null)
                                length++;
                        }

                        // copy last MaxLogfileLines entries to the new logfile
                        using (StreamWriter outputFile = File.AppendText(logfile))
                        {
                            int count = 0;
                            using (StreamReader r = new StreamReader(backuplogfile))
                            {
                                string line;
                                while ((line = r.ReadLine()) != null)
                                {
                                    // Keeps the lines whose index is above length minus
                                    // MaxLogfileLines. With 1200 lines and MaxLogfileLines at
                                    // 1000, indexes 201 to 1199 are kept, which is 999 lines, and
                                    // the new entry makes 1000. A shorter file is kept whole.
                                    if (count > (length - MaxLogfileLines))
                                        outputFile.WriteLine(line);
                                    count++;
                                }
                                r.Close();
                            }
                            // try to delete the backup file, resulting in a just shortened logfile
                            try
                            {
                                // A failed delete of the .old file is retried once after 500 ms.
                                // If it still fails, the file stays until the next shortening
                                // deletes it before its own rename.
                                File.Delete(backuplogfile);
                            }
                            catch
                            {
                                Thread.Sleep(500);
                                try
                                {
                                    File.Delete(backuplogfile);
                                }
                                catch
                                {
                                }
                            }
                            outputFile.WriteLine(DateTime.Now.ToString() + ": " + logStr);
                            outputFile.Flush();
                            outputFile.Close();
                        }
                    }
                }
                catch (IOException e)
                {
                    EventLog.WriteEntry("MultiSendconService", "Error trying to log \"" + whattolog + "\": " + e.ToString());
                }
            }
        }

        public static void debuglog(int thread_number, int numthreads, string whattolog)
        {
            // Formats the line as thread number over worker count; thread 2 with 5 workers running
            // gives "02/05: text".
            debuglog(String.Format("{0:00}/{1:00}: {2}", thread_number, numthreads, whattolog));
        }

        public static void debuglog(string whattolog)
        {
            // log to file
            const string debuglogfile = "\\internals.log";
            // internals.log is shortened at most once an hour, using the same rename-and-copy
            // scheme as log(), but with this fixed line count.
            const int maxlogfilelines = 25000;

            var logStr = whattolog;
            // debug_fileLock serialises every write to internals.log. Only an IOException is
            // caught, and it is written to the event log.
            lock (debug_fileLock)
            {
                try
                {
                    string path = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
                    string logfile = path + debuglogfile;
                    string backuplogfile = logfile + ".old";

                    if ((DateTime.Now - debug_last_time_shortened).TotalHours < 1)
                    {
                        // shortener is enabled and we are just too soon since last shortening 

                        // just create folder and / or logfile if not existing and append
                        if (!Directory.Exists(path))
                            Directory.CreateDirectory(path);
                        if (!File.Exists(logfile))
                            File.CreateText(logfile).Close();

                        using (StreamWriter outputFile = File.AppendText(logfile))
                        {
                            outputFile.Write(DateTime.Now.ToString() + ": " + logStr + Environment.NewLine);
                            outputFile.Flush();
                            outputFile.Close();
                        }
                    }
                    else
                    {
                        // shortener is enabled and we are more than one hour since last shortening 
                        // shorten full logfile so that it contains maxlogfilelines lines

                        debug_last_time_shortened = DateTime.Now;
                        // create folder and / or logfile if not existing
                        if (!Directory.Exists(path))
                            Directory.CreateDirectory(path);
                        if (!File.Exists(logfile))
                            File.CreateText(logfile).Close();

                        // move full file to a new file, reopening it will create logfile that is empty
                        if (File.Exists(backuplogfile))
                            File.Delete(backuplogfile);
                        File.Move(logfile, backuplogfile);
                        File.CreateText(logfile).Close();

                        // count entries in the full backup file
                        int length = 0;
                        using (StreamReader r = new StreamReader(backuplogfile))
                        {
                            while (r.ReadLine() != null)
                                length++;
                        }

                        // copy last maxlogfilelines entries to the new logfile
                        using (StreamWriter outputFile = File.AppendText(logfile))
                        {
                            int count = 0;
                            using (StreamReader r = new StreamReader(backuplogfile))
                            {
                                string line;
                                while ((line = r.ReadLine()) != null)
                                {
                                    // The same cut as in log(): a file longer than the limit keeps
                                    // 24999 old lines, and the new entry brings it to 25000.
                                    if (count > (length - maxlogfilelines))
                                        outputFile.WriteLine(line);
                                    count++;
                                }
                            }
                            // delete the backup file, resulting in a just shortened logfile
                            File.Delete(backuplogfile);

                            outputFile.WriteLine(DateTime.Now.ToString() + ": " + logStr);
                            outputFile.Flush();
                            outputFile.Close();
                        }
                    }
                }
                catch (IOException e)
                {
                    EventLog.WriteEntry("MultiSendconService", "Error trying to log \"" + whattolog + "\": " + e.ToString());
                }
            }
        }

        /// <summary>
        /// WCF call that returns freshly loaded settings and updates the static log options used by
        /// log(). The local Config shadows the field, so no instance state of the running service
        /// changes.
        /// </summary>
        public cMultiSendconSettings LoadConfig()
        {
            debuglog("WCF LoadConfig()");
            cMultiSendconSettings Config = new cMultiSendconSettings();
            Config.LoadSettings(true);
            DailyLogfiles = Config.DailyLogfiles;
            MaxLogfileLines = Config.MaxLogfileLines;
            DeleteLogfilesAfterNrDays = Config.DeleteLogfilesAfterNrDays;
            Logfile_options_configured = true;
            return Config;
        }

        /// <summary>
        /// WCF call. It stores the settings and then signals the running loops through static
        /// state: ccSMTP_Server.Reread_Settings with its new_connection_accepted event, and
        /// Distribution_Reread_Settings, which the distribution loop picks up on its next pass. The
        /// log options apply from the next log call; Logfile_options_configured is not changed
        /// here.
        /// </summary>
        public void SaveConfig(cMultiSendconSettings config)
        {
            debuglog("WCF SaveConfig()");
            config.SaveSettings();
            ccSMTP_Server.Reread_Settings = true;
            ccSMTP_Server.new_connection_accepted.Set();
            Distribution_Reread_Settings = true;
            DailyLogfiles = config.DailyLogfiles;
            MaxLogfileLines = config.MaxLogfileLines;
            DeleteLogfilesAfterNrDays = config.DeleteLogfilesAfterNrDays;
        }

        public string getVersion()
        {
            // Returns null until Start_Threads has set the version string.
            return Program_Versionstring;
        }

        public string getNextLogLine()
        {
            // Removes and returns the oldest pending line; an empty string means nothing is
            // pending.
            string logline = "";
            lock (loglist_lock)
            {
                if (loglist.Count > 0)
                {
                    logline = loglist[0];
                    loglist.RemoveAt(0);
                }
                return logline;
            }
        }

        public void Reconnect_to_log()
        {
            lock (loglist_lock)
            {
                // Replaces the pending list with a new list holding the last 100 lines, so a
                // reconnecting viewer sees recent history. Any unread lines not among those are
                // dropped.
                loglist = new List<string>();
                loglist.AddRange(loglist_last100);
            }
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.ServiceName = "MultiSendcon";
        }

        #endregion
    }
}
