/*
 * Runs the main window of the MultiSendcon Lite admin tool, which shows the log lines a service
 * streams over WCF and opens the configuration dialog. On load it connects a shared static service
 * client, fills in the title, loads the settings through cMultiSendconSettingsClient, checks the
 * license and then starts a 500 ms timer. Each tick pulls every pending log line into the text
 * box. On a connection failure the tick drops the client and builds a new one on the next tick,
 * and after a long run of failures it shows FormNoService and closes. The static log method
 * appends to a local file that is trimmed at most once an hour.
 */
namespace MultiSendconAdmin
{
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Drawing;
    using System.IO;
    using System.Reflection;
    using System.Security.AccessControl;
    using System.Text;
    using System.Windows.Forms;
    using System.Security.Principal;

    using Seldenix;

    public class AdminMain : Form
    {
        /// <summary>
        /// Shared by the load handler, the timer tick and the Configure button. The tick sets it to
        /// null after a failed call, so null here means the next tick will create a fresh client.
        /// </summary>
        static MSC_WCF_Service.MultiSendconWCFServiceClient WCFService = null;

        /// <summary>
        /// Built once in AdminMain_Load from Config, and handed to the configuration dialog along
        /// with Config.
        /// </summary>
        private Seldenix.Licensing License;

        /// <summary>
        /// Holds the client-side copy of the service settings, bound to the client that exists when
        /// the form loads.
        /// </summary>
        public cMultiSendconSettingsClient Config;

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Button btnConfigure;
        private System.Windows.Forms.TextBox logdisplay;
        private System.Windows.Forms.Button btnExit;
        private System.Windows.Forms.CheckBox cbStopUpdate;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.HelpProvider helpProvider1;
        private System.Windows.Forms.Timer TimerReadLog;

        //---------------------------------------------------------------------

        public AdminMain()
        {
            this.InitializeComponent();
        }

        //---------------------------------------------------------------------

        private void AdminMain_Load(object sender, EventArgs e)
        {
            // Inserts "Lite" once: a title of "MultiSendcon Admin" becomes "MultiSendcon Lite
            // Admin". A title that already contains "Lite" is left unchanged.
            if (Text.IndexOf("Lite")<0)
            {
                Text=Text.Replace("MultiSendcon ", "MultiSendcon Lite ");
            }
            cbStopUpdate.Checked=false;
            try
            {
                // Starts the failure count at zero so the tick handler's give-up limit counts only
                // failures after this load.
                Disconnect_Counter=0;
                // try to connect
                WCFService = new MSC_WCF_Service.MultiSendconWCFServiceClient();
                // The first real call to the service. If the service can't be reached it throws
                // here and control goes to the catch below.
                WCFService.Reconnect_to_log();

                // set version string (if it's still default)
                if (Text.IndexOf("(version)")>=0)
                {
                    Assembly asm = Assembly.GetExecutingAssembly();
                    Version vers = asm.GetName().Version;
                    string vs = "v" + vers.ToString(3);
                    Text=Text.Replace("(version)", vs);
                }
            }
            catch (Exception ex)
            {
                // With no service the form can do nothing useful, so it logs the error, shows the
                // notice modally and closes before Config, License or the timer are set up.
                log("Can't access WCFService: "+ex.ToString());

                FormNoService f = new FormNoService();
                f.ShowDialog();
                Close();
                return;
            }

            // Config is created only after the connection succeeded, so it always gets a non-null
            // client.
            Config=new cMultiSendconSettingsClient(WCFService);
            try
            {
                // LoadSettings catches and logs its own errors, so Config can keep its constructor
                // defaults and start-up still continues.
                Config.LoadSettings(true);
            }
            catch (Exception ex)
            {
                log("Error when loading configuration occured: "+ex.ToString());
            }
            // The license reads and writes through Config, so it has to be created after the
            // settings load.
            if (License==null)
            {
                License=new Seldenix.Licensing("MLTSNDLT", Config);
            }

            if (!License.At_Program_Start())
            {
                log("License expired!");
            }

            // The timer starts last, so no tick runs before the client, Config and License exist.
            TimerReadLog.Enabled=true;
        }

        //---------------------------------------------------------------------

        private void btnConfigure_Click(object sender, EventArgs e)
        {
            // Does nothing while the client is null, for example between a failed tick and the
            // next one.
            if (WCFService==null) return;

            // The dialog gets the same Config and License objects, so any changes it makes show up
            // here without reloading.
            FormConfig f = new FormConfig();
            f.Config=Config;
            f.License=License;
            f.ShowDialog();
            f.Dispose();
        }

        //---------------------------------------------------------------------

        public static string defaultTestFrom = "";
        public static string defaultTestTo = "";

        //---------------------------------------------------------------------

        static private DateTime last_time_shortened = DateTime.Now;
        /// <summary>
        /// Serializes log calls, so concurrent callers can't interleave writes with the rename and
        /// trim below.
        /// </summary>
        static private object fileLock = new object();

        /// <summary>
        /// Counts consecutive failed service calls in the tick handler. Every successful call
        /// resets it to zero.
        /// </summary>
        static private int Disconnect_Counter = 0;

        //---------------------------------------------------------------------

        public static void log(string logstr)
        {
            string logstr2 = logstr;
            // Stores each entry on one line, which the line count and trimming below rely on.
            logstr2=logstr2.Replace("\n", "\\n");

            lock (fileLock)
            {
                // The log lives in the current user's ApplicationData folder; the ".old" file is a
                // temporary copy used only while trimming.
                const string fileName = @"\MultiSendcon.log";
                const int max_len = 10000;

                string s = logstr2;
                try {
                    string appdata = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);

                    string filePath = appdata+fileName;
                    string savePath = filePath+".old";

                    // last_time_shortened starts when the class is initialized, so the first trim
                    // happens only after an hour has passed. Until then each call simply appends.
                    System.TimeSpan span = System.DateTime.Now - last_time_shortened;
                    if (span.TotalHours < 1)
                    {
                        if (!System.IO.Directory.Exists(appdata))
                        {
                            System.IO.Directory.CreateDirectory(appdata);
                        }

                        if (!System.IO.File.Exists(filePath))
                        {
                            System.IO.File.CreateText(filePath).Close();
                        }

                        using (System.IO.StreamWriter w = System.IO.File.AppendText(filePath))
                        {
                            w.Write(System.DateTime.Now.ToString()+":"+s+System.Environment.NewLine);
                            w.Flush();
                            w.Close();
                        }
                    }
                    else
                    {
                        // Taking the timestamp first makes any call in the next hour take the
                        // plain append branch.
                        last_time_shortened = System.DateTime.Now;

                        if (!System.IO.Directory.Exists(appdata))
                        {
                            System.IO.Directory.CreateDirectory(appdata);
                        }

                        if (!System.IO.File.Exists(filePath))
                        {
                            System.IO.File.CreateText(filePath).Close();
                        }
                        // Rotates the file: removes any earlier ".old" copy, renames the log to
                        // ".old" and starts an empty log that the kept tail is copied into.
                        if (System.IO.File.Exists(savePath))
                        {
                            System.IO.File.Delete(savePath);
                        }
                        System.IO.File.Move(filePath, savePath);
                        System.IO.File.CreateText(filePath).Close();

                        // This first pass only counts lines; the second pass needs the total to
                        // know where the tail begins.
                        int lines = 0;
                        using (System.IO.StreamReader reader = new System.IO.StreamReader(savePath))
                        {
                            while (reader.ReadLine() != null) { lines++; }
                        }

                        using (System.IO.StreamWriter w = System.IO.File.AppendText(filePath))
                        {
                            // A line is copied when its zero-based index is greater than
                            // lines-max_len. With 12000 lines, indices 2001 to 11999 are kept
                            // (9999 lines), and the new entry brings the file to 10000. With fewer
                            // than max_len lines the threshold is negative and every line is kept.
                            int written = 0;
                            using (System.IO.StreamReader reader = new System.IO.StreamReader(savePath))
                            {
                                string line;
                                while ((line=reader.ReadLine())!=null)
                                {
                                    // keep only the last max_len lines
                                    if (written > lines-max_len)
                                    {
                                        w.WriteLine(line);
                                    }
                                    written++;
                                }
                            }
                            // The copy is deleted only after the reader is closed, because the
                            // file can't be deleted while it is still open.
                            System.IO.File.Delete(savePath);

                            w.WriteLine(System.DateTime.Now.ToString()+":"+s);
                            w.Flush();
                            w.Close();
                        }
                    }
                }
                catch (System.IO.IOException e)
                {
                    // Only IOException is caught here. It goes to the Windows event log under the
                    // source "MultiSendcon", because writing to the file is the thing that just
                    // failed.
                    System.Diagnostics.EventLog.WriteEntry("MultiSendcon", "Error trying to log \""+logstr2+"\": "+e.ToString());
                }
            }
        }

        //---------------------------------------------------------------------

        private void btnExit_Click(object sender, EventArgs e)
        {
            Close();
        }

        //---------------------------------------------------------------------

        private void TimerReadLog_Tick(object sender, EventArgs e)
        {
            bool changed = false;

            // While the box is ticked no calls are made, so lines stay queued in the service and
            // arrive on a later tick.
            if (cbStopUpdate.Checked) { return; }

            while (true)
            {
                string s = "";
                try 
                {
                // Recreates the client after an earlier failure set it to null.
                if (WCFService==null)
                {
                    WCFService = new MSC_WCF_Service.MultiSendconWCFServiceClient();
                }
                // Each call returns one queued line. The loop keeps calling until the service
                // returns an empty string, so a single tick drains the whole backlog.
                s = WCFService.getNextLogLine();
                // Any successful call ends a failure streak.
                Disconnect_Counter=0;
                }
                catch (Exception ex)
                {
                    log("Can't access WCFService: "+ex.ToString());

                    // The form gives up after the 26th failure in a row. At no more than one
                    // failure per 500 ms tick, that is at least about 13 seconds.
                    Disconnect_Counter++;
                    if (Disconnect_Counter > 25)
                    {
                        TimerReadLog.Enabled=false;
                        FormNoService f = new FormNoService();
                        f.ShowDialog();
                        Close();
                        return;
                    }

                    // Abort, not Close, is used on a client that has faulted. Setting it to null
                    // makes the next tick build a new one.
                    if (WCFService!=null) WCFService.Abort();
                    WCFService = null;

                    // Adds a visible gap marker to the display and ends this tick, so each tick
                    // makes at most one failed call.
                    s="- - -";
                    logdisplay.Text+=s+Environment.NewLine;
                    changed=true;
                    break;
                }
                // An empty string means nothing more is queued.
                if (s=="") { break; }
                
                logdisplay.Text+=s+Environment.NewLine;
                changed=true;
            }
            if (changed)
            {
                // Moves the caret to the end so the newest lines are visible. This is skipped when
                // nothing was added, so the user's scroll position stays put.
                logdisplay.SelectionStart = logdisplay.TextLength;
                logdisplay.ScrollToCaret();
            }
        }

        //---------------------------------------------------------------------

        private void cbStopUpdate_CheckedChanged(object sender, EventArgs e)
        {

        }

        //---------------------------------------------------------------------

        protected override void Dispose(bool disposing)
        {
            // Releases the timer and tooltip, which were created inside the components container.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        //---------------------------------------------------------------------

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AdminMain));
            this.btnConfigure = new System.Windows.Forms.Button();
            this.logdisplay = new System.Windows.Forms.TextBox();
            this.btnExit = new System.Windows.Forms.Button();
            this.TimerReadLog = new System.Windows.Forms.Timer(this.components);
            this.cbStopUpdate = new System.Windows.Forms.CheckBox();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.helpProvider1 = new System.Windows.Forms.HelpProvider();
            this.SuspendLayout();
            // 
            // btnConfigure
            // 
            resources.ApplyResources(this.btnConfigure, "btnConfigure");
            this.btnConfigure.Name = "btnConfigure";
            this.helpProvider1.SetShowHelp(this.btnConfigure, ((bool)(resources.GetObject("btnConfigure.ShowHelp"))));
            this.toolTip1.SetToolTip(this.btnConfigure, resources.GetString("btnConfigure.ToolTip"));
            this.btnConfigure.UseVisualStyleBackColor = true;
            this.btnConfigure.Click += new System.EventHandler(this.btnConfigure_Click);
            // 
            // logdisplay
            // 
            resources.ApplyResources(this.logdisplay, "logdisplay");
            this.logdisplay.BackColor = System.Drawing.SystemColors.Window;
            this.logdisplay.Name = "logdisplay";
            this.logdisplay.ReadOnly = true;
            this.helpProvider1.SetShowHelp(this.logdisplay, ((bool)(resources.GetObject("logdisplay.ShowHelp"))));
            this.toolTip1.SetToolTip(this.logdisplay, resources.GetString("logdisplay.ToolTip"));
            // 
            // btnExit
            // 
            resources.ApplyResources(this.btnExit, "btnExit");
            this.btnExit.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnExit.Name = "btnExit";
            this.helpProvider1.SetShowHelp(this.btnExit, ((bool)(resources.GetObject("btnExit.ShowHelp"))));
            this.toolTip1.SetToolTip(this.btnExit, resources.GetString("btnExit.ToolTip"));
            this.btnExit.UseVisualStyleBackColor = true;
            this.btnExit.Click += new System.EventHandler(this.btnExit_Click);
            // 
            // TimerReadLog
            // 
            this.TimerReadLog.Interval = 500;
            this.TimerReadLog.Tick += new System.EventHandler(this.TimerReadLog_Tick);
            // 
            // cbStopUpdate
            // 
            resources.ApplyResources(this.cbStopUpdate, "cbStopUpdate");
            this.cbStopUpdate.Name = "cbStopUpdate";
            this.helpProvider1.SetShowHelp(this.cbStopUpdate, ((bool)(resources.GetObject("cbStopUpdate.ShowHelp"))));
            this.toolTip1.SetToolTip(this.cbStopUpdate, resources.GetString("cbStopUpdate.ToolTip"));
            this.cbStopUpdate.UseVisualStyleBackColor = true;
            this.cbStopUpdate.CheckedChanged += new System.EventHandler(this.cbStopUpdate_CheckedChanged);
            // 
            // helpProvider1
            // 
            resources.ApplyResources(this.helpProvider1, "helpProvider1");
            // 
            // AdminMain
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.cbStopUpdate);
            this.Controls.Add(this.btnExit);
            this.Controls.Add(this.logdisplay);
            this.Controls.Add(this.btnConfigure);
            this.Name = "AdminMain";
            this.helpProvider1.SetShowHelp(this, ((bool)(resources.GetObject("$this.ShowHelp"))));
            this.Load += new System.EventHandler(this.AdminMain_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
