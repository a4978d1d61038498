/*
 * Shows and edits the relay service's settings in a tabbed WinForms dialog. The caller must set
 * Config and License before the form loads. Load calls Config.LoadSettings, runs the license
 * check, fills the controls from Config, and lists the machine's live IPv4 addresses. Relay
 * accounts and IP ranges are changed directly in Config's lists through child dialogs and then
 * redrawn from them, so list box index i is the same entry as index i in the Config list. OK
 * validates the fields, copies the scalar values back into Config and calls SaveSettings; Cancel
 * only closes.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Seldenix;
using System.Net.NetworkInformation;
using MultiSendcon;
using System.Threading;
using System.Globalization;
using System.Resources;
using System.Diagnostics; // Process()

namespace MultiSendconAdmin
{
    public class FormConfig : System.Windows.Forms.Form
    {
        /// <summary>
        /// Settings object read in Load and written back on OK. The caller must assign it before
        /// showing the form, because Load dereferences it at once. Account and IP-range edits
        /// change its lists immediately, not only on OK.
        /// </summary>
        public cMultiSendconSettingsClient Config;

        /// <summary>
        /// License object queried at load, by Display_Licensestate and by the license button. It
        /// must be set before the form loads.
        /// </summary>
        public Seldenix.Licensing License;

        public FormConfig()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Rebuilds the relay list box from Config in list order, so every handler can use
        /// SelectedIndex as an index into SMTP_Relay_Accounts. Clearing drops the selection, so the
        /// button refresh that follows disables the buttons that need one until the caller
        /// reselects an item.
        /// </summary>
        private void Fill_List()
        {
            lbRelayAccounts.Items.Clear();
            foreach (SMTP_Relay_Account ac in Config.SMTP_Relay_Accounts)
                lbRelayAccounts.Items.Add(ac);
            Update_Button_State();
        }

        /// <summary>
        /// Same rebuild for the IP-range list. It refreshes the range buttons afterwards because
        /// clearing the list removes any selection.
        /// </summary>
        private void Fill_LimitIP_List()
        {
            lbIPranges.Items.Clear();
            foreach (Seldenix.cIPrange r in Config.LimitAccessIPranges)
                lbIPranges.Items.Add(r);
            Update_IP_Button_State();
        }

        /// <summary>
        /// Creates an account flagged type_relay = true and opens the relay-account dialog on it,
        /// passing the live account list. The result is appended only when the dialog returns OK.
        /// </summary>
        private void btnAdd_Click(object sender, EventArgs e)
        {
            SMTP_Relay_Account new_account = new SMTP_Relay_Account
            {
                type_relay = true
            };
            // add account
            FormSMTP_Account form_account = new FormSMTP_Account
            {
                Account = new_account,
                Accountslist = Config.SMTP_Relay_Accounts
            };
            if (form_account.ShowDialog() == DialogResult.OK)
            {
                Config.SMTP_Relay_Accounts.Add(form_account.Account);
                Fill_List();
            }
        }

        /// <summary>
        /// Same flow as btnAdd_Click, but the account has type_relay = false and is edited in the
        /// DNS-style dialog. Update_Button_State always disables this button, so this runs only if
        /// something else enables it.
        /// </summary>
        private void btnAddDirect_Click(object sender, EventArgs e)
        {
            SMTP_Relay_Account new_account = new SMTP_Relay_Account
            {
                type_relay = false
            };
            FormSMTP_Account_dns form_account = new FormSMTP_Account_dns
            {
                Account = new_account,
                Accountslist = Config.SMTP_Relay_Accounts
            };
            if (form_account.ShowDialog() == DialogResult.OK)
            {
                Config.SMTP_Relay_Accounts.Add(form_account.Account);
                Fill_List();
            }
        }

        /// <summary>
        /// Opens the dialog that matches the selected account's type_relay flag. Each dialog gets a
        /// list of the other accounts, built fresh rather than the live list.
        /// </summary>
        private void btnEdit_Click(object sender, EventArgs e)
        {
            if (lbRelayAccounts.SelectedItem == null)
                return;

            int i = lbRelayAccounts.SelectedIndex;
            SMTP_Relay_Account ac = Config.SMTP_Relay_Accounts[i];
            if (ac.type_relay)
            {
                FormSMTP_Account form_ac = new FormSMTP_Account
                {
                    Account = ac,
                    Accountslist = new System.Collections.Generic.List<SMTP_Relay_Account>()
                };
                // Copies every account except index i. With accounts [A,B,C] and B selected (i =
                // 1), the dialog sees [A,C].
                for (int j = 0; j < Config.SMTP_Relay_Accounts.Count; j++)
                    if (j != i)
                        form_ac.Accountslist.Add(Config.SMTP_Relay_Accounts[j]);
                if (form_ac.ShowDialog() == DialogResult.OK)
                {
                    // The relay dialog's result replaces the entry in place, which keeps the
                    // account's position in the list.
                    Config.SMTP_Relay_Accounts[i] = form_ac.Account;
                    Fill_List();
                }
            }
            else
            { 
                FormSMTP_Account_dns form_ac = new FormSMTP_Account_dns
                {
                    Account = ac,
                    Accountslist = new System.Collections.Generic.List<SMTP_Relay_Account>()
                };
                // Here the exclusion compares ToBase26(100) values rather than indexes. Any other
                // account whose value equals the edited one's is also left out of the dialog's
                // list.
                foreach (SMTP_Relay_Account a in Config.SMTP_Relay_Accounts)
                    if (a.ToBase26(100) != ac.ToBase26(100))
                        form_ac.Accountslist.Add(a);
                // On OK the Config entry is not reassigned; the list is only redrawn from Config.
                if (form_ac.ShowDialog() == DialogResult.OK)
                    Fill_List();
            }
        }

        /// <summary>
        /// Removes the selected account by index with no confirmation. Because Fill_List runs
        /// afterwards, the selection is gone and the selection-based buttons become disabled.
        /// </summary>
        private void btnDelete_Click(object sender, EventArgs e)
        {
            if (lbRelayAccounts.SelectedItem == null)
                return;

            int i = lbRelayAccounts.SelectedIndex;
            Config.SMTP_Relay_Accounts.RemoveAt(i);
            Fill_List();
        }

        /// <summary>
        /// Recomputes every relay-list button from the item count and the selection. Add is enabled
        /// only while the list is empty. Up needs a selection below the first row and Down needs
        /// one above the last, so with three items and index 2 selected, Up is on and Down is off.
        /// </summary>
        private void Update_Button_State()
        {
            btnAddDirect.Enabled = false;

            btnAdd.Enabled = (lbRelayAccounts.Items.Count == 0);
            btnDelete.Enabled = (lbRelayAccounts.Items.Count > 0 && lbRelayAccounts.SelectedIndices.Count > 0);
            btnEdit.Enabled = (lbRelayAccounts.Items.Count > 0 && lbRelayAccounts.SelectedItem != null);
            btnUp.Enabled = (lbRelayAccounts.Items.Count > 0 && lbRelayAccounts.SelectedItem != null && lbRelayAccounts.SelectedIndex > 0);
            btnDown.Enabled = (lbRelayAccounts.Items.Count > 0 && lbRelayAccounts.SelectedItem != null && lbRelayAccounts.SelectedIndex < lbRelayAccounts.Items.Count - 1);
            btnCopy.Enabled = (lbRelayAccounts.Items.Count > 0 && lbRelayAccounts.SelectedItem != null);
        }

        private void lbRelayAccounts_SelectedIndexChanged(object sender, EventArgs e)
        {
            Update_Button_State();
        }

        /// <summary>
        /// Loads settings before any control reads Config, so the form shows persisted values
        /// rather than defaults. The license check comes next. If At_Program_Start returns false,
        /// the expired-trial dialog is shown modally, and the rest of Load still runs.
        /// </summary>
        private void FormConfig_Load(object sender, EventArgs e)
        {
            // Inserts "Lite" into the caption unless it is already there. Replace only matches
            // "MultiSendcon" followed by a space.
            if (Text.IndexOf("Lite") < 0)
                Text = Text.Replace("MultiSendcon ", "MultiSendcon Lite ");
            Config.LoadSettings(true);

            if (!License.At_Program_Start())
            {
                Seldenix.TrialExpiredForm form = new Seldenix.TrialExpiredForm();
                form.ShowDialog();
            }
            else
            {
                License.Maybe_warn_about_5_days_trial_left();
            }

            tbIPport.Text = Config.LocalIPport.ToString();

            foreach (NetworkInterface ni in System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces())
            {
                if (ni.OperationalStatus == OperationalStatus.Up)
                {
                    foreach (System.Net.NetworkInformation.UnicastIPAddressInformation ip in ni.GetIPProperties().UnicastAddresses)
                    {
                        if (ip.Address.AddressFamily.ToString() == "InterNetwork")
                        {
                            if (ip.Address.ToString().Trim() != "127.0.0.1")
                            {
                                cbLocalIP.Items.Add(ip.Address.ToString());
                            }
                        }
                    }
                    Console.WriteLine("");
                }
            }
            // Selects the first listed address by default. The stored address replaces it only if
            // it is still on an interface that is up. Otherwise OK stores the first address in
            // place of the old one; with no address listed, OK asks for one.
            if (cbLocalIP.Items.Count > 0) cbLocalIP.SelectedIndex = 0;
            // If several list entries equal the stored address, the last match wins because the
            // loop does not stop early.
            for (int i = 0; i < cbLocalIP.Items.Count; i++)
                if (cbLocalIP.Items[i].ToString() == Config.LocalIPAddress)
                    cbLocalIP.SelectedIndex = i;

            tbNDR_SMTP_Server.Text = Config.NDR_Servername;
            tbNDR_Port.Text = Config.NDR_IPport.ToString();
            tbNDR_Username.Text = Config.NDR_Username;
            tbNDR_Password.Text = Config.NDR_Password;

            // Clears all three radio buttons first so that a stored NDR_to value outside 0 to 2
            // leaves none checked. The mapping is 0 = rbSender, 1 = rbPostmaster, 2 =
            // rbPostmasterSender, the same one btnOK_Click writes back.
            rbSender.Checked = false;
            rbPostmaster.Checked = false;
            rbPostmasterSender.Checked = false;
            switch(Config.NDR_to)
            {
                case 0: rbSender.Checked = true;
                    break;
                case 1:
                    rbPostmaster.Checked = true;
                    break;
                case 2:
                    rbPostmasterSender.Checked = true;
                    break;
            }
            tbPostmaster.Text = Config.Postmaster;
            tbNDRSender.Text = Config.NDR_Sender;

            cbLimitAccessIPs.Checked = Config.LimitAccessIPs;
            Fill_LimitIP_List();

            Fill_List();

            Display_Licensestate();

            cbFROMinsteadMAILFROM.Checked = Config.Use_FROM_not_MAIL_FROM;
            
            tbEmptySenderSender.Text = Config.EmptySender_Sender;

            cbNotifyExpire.Checked = Config.NotifyOnLicenseExpired;
            tbNotifyExpire.Text = Config.LicenseNotificationEmail;

            // comboRetry holds five resource items, so a stored Retry_Scheme outside 0 to 4 (other
            // than -1) makes the ComboBox throw ArgumentOutOfRangeException here.
            comboRetry.SelectedIndex = Config.Retry_Scheme;
            dbEnableArchive.Checked = Config.Enable_Archiving;
            tbMax_Threads.Text = Config.Max_Threads.ToString();
            cbInternalsLog.Checked = Config.Allow_Internals_log;

            rbUnlimitedLogfile.Checked = Config.DailyLogfiles;
            rbLimitLogfile.Checked = !Config.DailyLogfiles;
            tbLogfileLength.Text = Config.MaxLogfileLines.ToString();
            // A stored day count of zero means "don't delete", so the checkbox reflects whether it
            // is non-zero. The text box still shows the raw number, including 0.
            cbLogfileDeleteAfter.Checked = Config.DeleteLogfilesAfterNrDays != 0;
            tbLogfileDeleteAfter.Text = Config.DeleteLogfilesAfterNrDays.ToString();
        }

        /// <summary>
        /// Runs every check before deciding. Each check's result is OR-ed into error, and because
        /// |= does not short-circuit, every failing field gets its errorProvider mark in one pass.
        /// Nothing is copied into Config unless all checks pass. On failure the dialog stays open.
        /// </summary>
        private void btnOK_Click(object sender, EventArgs e)
        {
            errorProvider1.Clear();
            bool error = false;

            if (cbLocalIP.SelectedItem == null)
            {
                errorProvider1.SetError(cbLocalIP, "must select an IP");
                tcConfigpages.SelectedTab = tpMasterRelay;
                error = true;
            }

            error |= Validation.IsNumberNotZero(tbIPport, errorProvider1, tcConfigpages, tpMasterRelay);
            error |= Validation.NotEmpty(tbNDR_SMTP_Server, errorProvider1, tcConfigpages, tpNDR);
            error |= Validation.IsNumberNotZero(tbNDR_Port, errorProvider1, tcConfigpages, tpNDR);
            // The postmaster address is required only when the NDR target involves the postmaster.
            // That matches rbSender_CheckedChanged, which disables the box when rbSender is
            // checked.
            if (!rbSender.Checked)
                error |= Validation.IsEmail(tbPostmaster, errorProvider1, tcConfigpages, tpNDR);
            error |= Validation.IsEmail(tbNDRSender, errorProvider1, tcConfigpages, tpNDR);

            if (cbNotifyExpire.Checked)
            {
                error |= Validation.IsEmailNotDotLocal(tbNotifyExpire, errorProvider1, tcConfigpages, tpLicense);
            }

            // The empty-sender replacement address is optional. It is checked as an e-mail only
            // when the trimmed text is non-empty.
            if(tbEmptySenderSender.Text.Trim() != "")
                error |= Validation.IsEmail(tbEmptySenderSender, errorProvider1, tcConfigpages, tpMasterRelay);
            
            error |= Validation.IsNumberNotZero(tbMax_Threads, errorProvider1, tcConfigpages, tpAdvanced);

            // Only the logfile field that is active for the current mode is validated. A disabled
            // field may hold anything.
            if (rbLimitLogfile.Checked)
                error |= Validation.IsNumberNotZero(tbLogfileLength, errorProvider1, tcConfigpages, tpAdvanced);
            else if (cbLogfileDeleteAfter.Checked)
                error |= Validation.IsNumberNotZero(tbLogfileDeleteAfter, errorProvider1, tcConfigpages, tpAdvanced);

            if (!error)
            {
                Config.LocalIPAddress = cbLocalIP.SelectedItem.ToString();
                Config.LocalIPport = Validation.String_to_Int32_or_zero(tbIPport.Text);
                // Writes the parsed port back into the box, normalizing the text. For example,
                // "0025" is saved and redisplayed as "25".
                tbIPport.Text = Config.LocalIPport.ToString();

                Config.LimitAccessIPs = cbLimitAccessIPs.Checked;

                Config.NDR_Servername = tbNDR_SMTP_Server.Text;
                Config.NDR_IPport = Validation.String_to_Int32_or_zero(tbNDR_Port.Text);
                Config.NDR_Username = tbNDR_Username.Text;
                Config.NDR_Password = tbNDR_Password.Text;
                // Three independent ifs rather than else-if. Because the radio buttons are
                // grouped, at most one is checked. If none is, NDR_to keeps its previous value.
                if (rbSender.Checked)
                    Config.NDR_to = 0;
                if (rbPostmaster.Checked)
                    Config.NDR_to = 1;
                if(rbPostmasterSender.Checked)
                    Config.NDR_to = 2;
                Config.Postmaster = tbPostmaster.Text;
                Config.NDR_Sender = tbNDRSender.Text;
                Config.Use_FROM_not_MAIL_FROM = cbFROMinsteadMAILFROM.Checked;
                Config.EmptySender_Sender = tbEmptySenderSender.Text;
                Config.NotifyOnLicenseExpired = cbNotifyExpire.Checked;
                Config.LicenseNotificationEmail = tbNotifyExpire.Text;
                Config.Retry_Scheme = comboRetry.SelectedIndex;
                Config.Enable_Archiving = dbEnableArchive.Checked;
                // Clamps the thread count to the range 1 to 25 after parsing. An input of 40
                // becomes 25. The lower bound of 1 covers a parse result of zero or less.
                Config.Max_Threads = Validation.String_to_Int32_or_zero(tbMax_Threads.Text);
                if (Config.Max_Threads > 25)
                    Config.Max_Threads = 25;
                if (Config.Max_Threads < 1)
                    Config.Max_Threads = 1;
                Config.Allow_Internals_log = cbInternalsLog.Checked;

                Config.DailyLogfiles = rbUnlimitedLogfile.Checked;
                // In limited mode only MaxLogfileLines is stored, and DeleteLogfilesAfterNrDays
                // keeps its loaded value. In unlimited mode the day count is stored when deletion
                // is checked and reset to 0 when it isn't, which is how Load later reads deletion
                // as off.
                if (rbLimitLogfile.Checked)
                    Config.MaxLogfileLines = Validation.String_to_Int32_or_zero(tbLogfileLength.Text);
                else if (cbLogfileDeleteAfter.Checked)
                    Config.DeleteLogfilesAfterNrDays = Validation.String_to_Int32_or_zero(tbLogfileDeleteAfter.Text);
                else
                    Config.DeleteLogfilesAfterNrDays = 0;

                Config.SaveSettings();
                Close();
            }
        }

        /// <summary>
        /// Only closes the form. Account and IP-range changes already made in Config's lists stay
        /// in that object, but nothing is saved.
        /// </summary>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Maps the license state 0 to 3 to a localized label. Only state 2 disables the license
        /// button and appends Config.Code to the text. States 1 and 3 don't set ForeColor, so they
        /// keep whatever color the label already had. Any other value leaves the label and button
        /// untouched.
        /// </summary>
        public void Display_Licensestate()
        {
            switch (License.Licensestate())
            {
                case 0:
                    licensestate.Text = licensestrings.strLicensestate0;
                    licensestate.ForeColor = System.Drawing.Color.DarkRed;
                    btnEnterLicense.Enabled = true;
                    break;
                case 1:
                    licensestate.Text = licensestrings.strLicensestate1;
                    btnEnterLicense.Enabled = true;
                    break;
                case 2:
                    licensestate.Text = licensestrings.strLicensestate2 + " (" + Config.Code + ")";
                    licensestate.ForeColor = System.Drawing.Color.DarkGreen;
                    btnEnterLicense.Enabled = false;
                    break;
                case 3:
                    licensestate.Text = licensestrings.strLicensestate3;
                    btnEnterLicense.Enabled = true;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Runs activation and then online validation in that order, then redraws the label so the
        /// user sees the resulting state without reopening the form.
        /// </summary>
        private void btnEnterLicense_Click(object sender, EventArgs e)
        {
            License.Activate();
            License.Validate_license_online();
            Display_Licensestate();
        }

        /// <summary>
        /// A double-click behaves like Edit. Edit's own null-selection check covers a double-click
        /// on empty space.
        /// </summary>
        private void lbRelayAccounts_DoubleClick(object sender, EventArgs e)
        {
            btnEdit_Click(sender, e);
        }

        /// <summary>
        /// Swaps the selected account with the one above it in Config, rebuilds the list, then
        /// reselects the moved entry. With [A,B,C] and C selected (i = 2), the result is [A,C,B]
        /// with index 1 selected.
        /// </summary>
        private void btnUp_Click(object sender, EventArgs e)
        {
            if (lbRelayAccounts.Items.Count <= 0 || lbRelayAccounts.SelectedItem == null || lbRelayAccounts.SelectedIndex <= 0)
                return;

            int i = lbRelayAccounts.SelectedIndex;
            SMTP_Relay_Account ac = Config.SMTP_Relay_Accounts[i];
            Config.SMTP_Relay_Accounts[i] = Config.SMTP_Relay_Accounts[i - 1];
            Config.SMTP_Relay_Accounts[i - 1] = ac;
            Fill_List();
            lbRelayAccounts.SelectedIndex = i - 1;
        }

        /// <summary>
        /// Mirror of btnUp_Click. The guard stops at the last row, so index i + 1 always exists
        /// when the swap runs.
        /// </summary>
        private void btnDown_Click(object sender, EventArgs e)
        {
            if (lbRelayAccounts.Items.Count <= 0 || lbRelayAccounts.SelectedItem == null || lbRelayAccounts.SelectedIndex >= lbRelayAccounts.Items.Count - 1)
                return;

            int i = lbRelayAccounts.SelectedIndex;
            SMTP_Relay_Account ac = Config.SMTP_Relay_Accounts[i];
            Config.SMTP_Relay_Accounts[i] = Config.SMTP_Relay_Accounts[i + 1];
            Config.SMTP_Relay_Accounts[i + 1] = ac;
            Fill_List();
            lbRelayAccounts.SelectedIndex = i + 1;
        }

        /// <summary>
        /// When access limiting is unchecked, the range list and all three range buttons are
        /// disabled. When it is checked, Add is always available, while Remove and Edit also need a
        /// selected item.
        /// </summary>
        private void Update_IP_Button_State()
        {
            lbIPranges.Enabled = cbLimitAccessIPs.Checked;
            btnAddIPrange.Enabled = cbLimitAccessIPs.Checked;
            btnRemoveIPrange.Enabled = (cbLimitAccessIPs.Checked && lbIPranges.Items.Count > 0 && lbIPranges.SelectedIndices.Count > 0);
            btnEditIPrange.Enabled = (cbLimitAccessIPs.Checked && lbIPranges.Items.Count > 0 && lbIPranges.SelectedItem != null);
        }

        private void cbLimitAccessIPs_CheckedChanged(object sender, EventArgs e)
        {
            Update_IP_Button_State();
        }

        private void lbIPranges_SelectedIndexChanged(object sender, EventArgs e)
        {
            Update_IP_Button_State();
        }

        /// <summary>
        /// The range list is disabled while limiting is off. btnEditIPrange_Click repeats that
        /// check anyway.
        /// </summary>
        private void lbIPranges_DoubleClick(object sender, EventArgs e)
        {
            btnEditIPrange_Click(sender, e);
        }

        /// <summary>
        /// The range must be assigned before prefill is called, since prefill runs on the dialog's
        /// range field. On OK the returned range replaces the entry at the same index.
        /// </summary>
        private void btnEditIPrange_Click(object sender, EventArgs e)
        {
            if (!cbLimitAccessIPs.Checked || lbIPranges.Items.Count <= 0 || lbIPranges.SelectedItem == null)
                return;

            int i = lbIPranges.SelectedIndex;
            cIPrange r = Config.LimitAccessIPranges[i];
            IPrangeForm IPrangeform = new IPrangeForm();
            IPrangeform.range = r;
            IPrangeform.prefill();
            if (IPrangeform.ShowDialog() == DialogResult.OK)
            {
                Config.LimitAccessIPranges[i] = IPrangeform.range;
                Fill_LimitIP_List();
            }
        }

        /// <summary>
        /// Appends only on OK, but rebuilds the list either way. After a cancel the rebuild simply
        /// clears the selection.
        /// </summary>
        private void btnAddIPrange_Click(object sender, EventArgs e)
        {
            IPrangeForm IPrangeform = new IPrangeForm();
            if (IPrangeform.ShowDialog() == DialogResult.OK)
            {
                Config.LimitAccessIPranges.Add(IPrangeform.range);
            }
            Fill_LimitIP_List();
        }

        /// <summary>
        /// Removes by SelectedIndex after confirming that at least one index is selected.
        /// </summary>
        private void btnRemoveIPrange_Click(object sender, EventArgs e)
        {
            if (!cbLimitAccessIPs.Checked || lbIPranges.Items.Count <= 0 || lbIPranges.SelectedIndices.Count <= 0)
                return;

            int i = lbIPranges.SelectedIndex;
            Config.LimitAccessIPranges.RemoveAt(i);
            Fill_LimitIP_List();
        }

        /// <summary>
        /// Chooses the help page for the newly selected tab. The choice depends on the UI culture's
        /// two-letter language: German, French and Portuguese each get their own set of pages, and
        /// any other language falls back to the default set. Indexes 0 to 4 follow the order in
        /// which InitializeComponent adds the tabs: master relay, relay servers, NDR, license,
        /// advanced.
        /// </summary>
        private void tcConfigpages_SelectedIndexChanged(object sender, EventArgs e)
        {
            CultureInfo ci = System.Threading.Thread.CurrentThread.CurrentUICulture;

            if (ci.TwoLetterISOLanguageName == "de")
            {
                switch (tcConfigpages.SelectedIndex)
                {
                    case 0:
                        helpProvider1.HelpNamespace = "http://www.de.mailrelay-help.example/multisendcon/help/ConfigMasterRelay.htm";
                        break;
                    case 1:
                        helpProvider1.HelpNamespace = "http://www.de.mailrelay-help.example/multisendcon/help/ConfigRelayServers.htm";
                        break;
                    case 2:
                        helpProvider1.HelpNamespace = "http://www.de.mailrelay-help.example/multisendcon/help/ConfigNDRhandling.htm";
                        break;
                    case 3:
                        helpProvider1.HelpNamespace = "http://www.de.mailrelay-help.example/multisendcon/help/ConfigLicense.htm";
                        break;
                    case 4:
                        helpProvider1.HelpNamespace = "http://www.de.mailrelay-help.example/multisendcon/help/ConfigAdvanced.htm";
                        break;
                    default:
                        break;
                }
            }
            else
				if (ci.TwoLetterISOLanguageName == "fr")
            {
                switch (tcConfigpages.SelectedIndex)
                {
                    case 0:
                        helpProvider1.HelpNamespace = "http://www.mailrelay-help.example/fr/multisendcon/help/ConfigMasterRelay.htm";
                        break;
                    case 1:
                        helpProvider1.HelpNamespace = "http://www.mailrelay-help.example/fr/multisendcon/help/ConfigRelayServers.htm";
                        break;
                    case 2:
                        helpProvider1.HelpNamespace = "http://www.mailrelay-help.example/fr/multisendcon/help/ConfigNDRhandling.htm";
                        break;
                    case 3:
                        helpProvider1.HelpNamespace = "http://www.mailrelay-help.example/fr/multisendcon/help/ConfigLicense.htm";
                        break;
                    case 4:
                        helpProvider1.HelpNamespace = "http://www.mailrelay-help.example/fr/multisendcon/help/ConfigAdvanced.htm";
                        break;
                    default:
                        break;
                }
            }
            else
                if (ci.TwoLetterISOLanguageName == "pt")
            {
                switch (tcConfigpages.SelectedIndex)
                {
                    case 0:
                        helpProvider1.HelpNamespace = "http://www.mailrelay-help.example/br/multisendcon/help/ConfigMasterRelay.htm";
                        break;
                    case 1:
                        helpProvider1.HelpNamespace = "http://www.mailrelay-help.example/br/multisendcon/help/ConfigRelayServers.htm";
                        break;
                    case 2:
                        helpProvider1.HelpNamespace = "http://www.mailrelay-help.example/br/multisendcon/help/ConfigNDRhandling.htm";
                        break;
                    case 3:
                        helpProvider1.HelpNamespace = "http://www.mailrelay-help.example/br/multisendcon/help/ConfigLicense.htm";
                        break;
                    case 4:
                        helpProvider1.HelpNamespace = "http://www.mailrelay-help.example/br/multisendcon/help/ConfigAdvanced.htm";
                        break;
                    default:
                        break;
                }
            }
            else
            {
                switch (tcConfigpages.SelectedIndex)
                {
                    case 0:
                        helpProvider1.HelpNamespace = "http://www.mailrelay-help.example/multisendcon/help/ConfigMasterRelay.htm";
                        break;
                    case 1:
                        helpProvider1.HelpNamespace = "http://www.mailrelay-help.example/multisendcon/help/ConfigRelayServers.htm";
                        break;
                    case 2:
                        helpProvider1.HelpNamespace = "http://www.mailrelay-help.example/multisendcon/help/ConfigNDRhandling.htm";
                        break;
                    case 3:
                        helpProvider1.HelpNamespace = "http://www.mailrelay-help.example/multisendcon/help/ConfigLicense.htm";
                        break;
                    case 4:
                        helpProvider1.HelpNamespace = "http://www.mailrelay-help.example/multisendcon/help/ConfigAdvanced.htm";
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Hands HelpNamespace to Process.Start. It is set only on a tab change, so before the
        /// first change it holds whatever InitializeComponent's resources gave helpProvider1.
        /// </summary>
        private void btnHelp_Click(object sender, EventArgs e)
        {
            System.Diagnostics.Process.Start(helpProvider1.HelpNamespace);
        }

        /// <summary>
        /// Wired to all three NDR radio buttons in InitializeComponent. The postmaster box is
        /// therefore enabled exactly when a postmaster option is chosen, whichever button changed.
        /// </summary>
        private void rbSender_CheckedChanged(object sender, EventArgs e)
        {
            tbPostmaster.Enabled = !rbSender.Checked;
        }

        /// <summary>
        /// Appends a copy of the selected account with a numbered name. For "Relay (3)", the
        /// trailing ")" is dropped and characters are peeled back to "(", giving the number "3" and
        /// the stem "Relay (", so the first try is "Relay (4)". A name without that pattern, such
        /// as "Relay", becomes "Relay (" with a first try of "Relay (1)". The number then rises
        /// until the name is unused.
        /// </summary>
        private void btnCopy_Click(object sender, EventArgs e)
        {
            if (lbRelayAccounts.SelectedItem == null)
                return;

            int i = lbRelayAccounts.SelectedIndex;
            SMTP_Relay_Account ac = new SMTP_Relay_Account(Config.SMTP_Relay_Accounts[i]);

            string name = ac.Descriptive_Name;
            string number = "";
            int n = 0;

            // The pattern check needs a "(" somewhere and a ")" as the last character. That
            // guarantees the peeling loop stops at a "(" before the string runs out.
            if (name.IndexOf("(") >= 0 && name.Substring(name.Length - 1, 1) == ")")
            {
                name = name.Substring(0, name.Length - 1);
                while (name.Substring(name.Length - 1, 1) != "(")
                {
                    number = name.Substring(name.Length - 1, 1) + number;
                    name = name.Substring(0, name.Length - 1);
                }
                n = Validation.String_to_Int32_or_zero(number);
                n++;
            }
            else
            {
                name = name + " (";
                n = 1;
            }

            string newname = name + n.ToString() + ")";
            while (Descriptive_Name_exists(newname))
            {
                n++;
                newname = name + n.ToString() + ")";
            }
            name = newname;

            ac.Descriptive_Name = name;
            Config.SMTP_Relay_Accounts.Add(ac);            
            // The copy is appended at the end, but the selection is restored to the original
            // account's index, not to the new entry.
            int j = lbRelayAccounts.SelectedIndex;
            Fill_List();
            lbRelayAccounts.SelectedIndex = j;
        }

        /// <summary>
        /// Exact, case-sensitive comparison against every relay account's Descriptive_Name.
        /// </summary>
        private bool Descriptive_Name_exists(string newname)
        {
            foreach (SMTP_Relay_Account ac in Config.SMTP_Relay_Accounts)
            {
                if (ac.Descriptive_Name == newname)
                    return true;
            }
            return false;
        }

        private void rbLimitLogfile_CheckedChanged(object sender, EventArgs e)
        {
            rbsLogfile_CheckedChanged(sender, e);
        }

        private void rbUnlimitedLogfile_CheckedChanged(object sender, EventArgs e)
        {
            rbsLogfile_CheckedChanged(sender, e);
        }

        /// <summary>
        /// Shared by both logfile radio buttons and the delete-after checkbox. In limited mode only
        /// the line count is editable. In unlimited mode the delete option is editable, and its day
        /// box follows the checkbox.
        /// </summary>
        private void rbsLogfile_CheckedChanged(object sender, EventArgs e)
        {
            if (rbLimitLogfile.Checked)
            {
                tbLogfileLength.Enabled = true; // nombre de lignes logfile limitées
                cbLogfileDeleteAfter.Enabled = false;
                tbLogfileDeleteAfter.Enabled = false;
            }
            else
            {
                tbLogfileLength.Enabled = false;
                cbLogfileDeleteAfter.Enabled = true;
                tbLogfileDeleteAfter.Enabled = cbLogfileDeleteAfter.Checked;
            }
        }

        private void cbLogfileDeleteAfter_CheckedChanged(object sender, EventArgs e)
        {
            rbsLogfile_CheckedChanged(sender, e);
        }

        /// <summary>
        /// Disposes the designer's component container, which holds errorProvider1 and toolTip1,
        /// before the base form disposes its controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ListBox lbRelayAccounts;
        private System.Windows.Forms.Button btnAdd;
        private System.Windows.Forms.Button btnEdit;
        private System.Windows.Forms.Button btnDelete;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnEnterLicense;
        private System.Windows.Forms.Label licensestate;
        private System.Windows.Forms.TextBox tbIPport;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ComboBox cbLocalIP;
        /// <summary>
        /// Its HelpNamespace is also the address the Help button opens, and it changes with the
        /// selected tab.
        /// </summary>
        private System.Windows.Forms.HelpProvider helpProvider1;
        /// <summary>
        /// Marks invalid fields during btnOK_Click. It is cleared at the start of each OK attempt
        /// so that stale marks don't remain.
        /// </summary>
        private System.Windows.Forms.ErrorProvider errorProvider1;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.Button btnAddDirect;
        private System.Windows.Forms.Button btnDown;
        private System.Windows.Forms.Button btnUp;
        private System.Windows.Forms.TextBox tbPostmaster;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.RadioButton rbSender;
        private System.Windows.Forms.RadioButton rbPostmasterSender;
        private System.Windows.Forms.RadioButton rbPostmaster;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.TabControl tcConfigpages;
        private System.Windows.Forms.TabPage tpMasterRelay;
        private System.Windows.Forms.TabPage tpRelayServers;
        private System.Windows.Forms.TabPage tpNDR;
        private System.Windows.Forms.TabPage tpLicense;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.Label label13;
        private System.Windows.Forms.Label label14;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox tbNDR_SMTP_Server;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.TextBox tbNDR_Port;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TextBox tbNDR_Username;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.TextBox tbNDR_Password;
        private System.Windows.Forms.Label label15;
        private System.Windows.Forms.Label label16;
        private System.Windows.Forms.Button btnRemoveIPrange;
        private System.Windows.Forms.Button btnAddIPrange;
        private System.Windows.Forms.ListBox lbIPranges;
        private System.Windows.Forms.CheckBox cbLimitAccessIPs;
        private System.Windows.Forms.Button btnEditIPrange;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.Button btnHelp;
        private System.Windows.Forms.CheckBox cbFROMinsteadMAILFROM;
        private System.Windows.Forms.TextBox tbEmptySenderSender;
        private System.Windows.Forms.Label label17;
        private System.Windows.Forms.TextBox tbNotifyExpire;
        private System.Windows.Forms.CheckBox cbNotifyExpire;
        private System.Windows.Forms.Button btnCopy;
        private System.Windows.Forms.TextBox tbNDRSender;
        private System.Windows.Forms.Label label18;
        private System.Windows.Forms.Label label19;
        private System.Windows.Forms.ComboBox comboRetry;
        private System.Windows.Forms.TabPage tpAdvanced;
        private System.Windows.Forms.Label label21;
        private System.Windows.Forms.TextBox tbMax_Threads;
        private System.Windows.Forms.Label label20;
        private System.Windows.Forms.CheckBox dbEnableArchive;
        private System.Windows.Forms.CheckBox cbInternalsLog;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.Label label23;
        private System.Windows.Forms.TextBox tbLogfileDeleteAfter;
        private System.Windows.Forms.CheckBox cbLogfileDeleteAfter;
        private System.Windows.Forms.Label label22;
        private System.Windows.Forms.TextBox tbLogfileLength;
        private System.Windows.Forms.RadioButton rbUnlimitedLogfile;
        private System.Windows.Forms.RadioButton rbLimitLogfile;

        /// <summary>
        /// Builds the controls and places them on five tabs, then applies localized text, layout,
        /// tooltips and help strings from the form's resources. It wires each event handler used
        /// above. It also sets the defaults that apply before Load overwrites them: rbSender and
        /// rbLimitLogfile are checked, btnOK is the accept button, and btnCancel is the cancel
        /// button.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormConfig));
            this.lbRelayAccounts = new System.Windows.Forms.ListBox();
            this.btnAdd = new System.Windows.Forms.Button();
            this.btnEdit = new System.Windows.Forms.Button();
            this.btnDelete = new System.Windows.Forms.Button();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnEnterLicense = new System.Windows.Forms.Button();
            this.licensestate = new System.Windows.Forms.Label();
            this.btnDown = new System.Windows.Forms.Button();
            this.btnUp = new System.Windows.Forms.Button();
            this.btnAddDirect = new System.Windows.Forms.Button();
            this.tbIPport = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.cbLocalIP = new System.Windows.Forms.ComboBox();
            this.helpProvider1 = new System.Windows.Forms.HelpProvider();
            this.tbPostmaster = new System.Windows.Forms.TextBox();
            this.tbNDR_SMTP_Server = new System.Windows.Forms.TextBox();
            this.tbNDR_Port = new System.Windows.Forms.TextBox();
            this.tbNDR_Username = new System.Windows.Forms.TextBox();
            this.tbNDR_Password = new System.Windows.Forms.TextBox();
            this.label9 = new System.Windows.Forms.Label();
            this.rbSender = new System.Windows.Forms.RadioButton();
            this.rbPostmasterSender = new System.Windows.Forms.RadioButton();
            this.rbPostmaster = new System.Windows.Forms.RadioButton();
            this.label8 = new System.Windows.Forms.Label();
            this.tcConfigpages = new System.Windows.Forms.TabControl();
            this.tpMasterRelay = new System.Windows.Forms.TabPage();
            this.tbEmptySenderSender = new System.Windows.Forms.TextBox();
            this.label17 = new System.Windows.Forms.Label();
            this.label11 = new System.Windows.Forms.Label();
            this.label10 = new System.Windows.Forms.Label();
            this.btnEditIPrange = new System.Windows.Forms.Button();
            this.btnRemoveIPrange = new System.Windows.Forms.Button();
            this.btnAddIPrange = new System.Windows.Forms.Button();
            this.lbIPranges = new System.Windows.Forms.ListBox();
            this.cbLimitAccessIPs = new System.Windows.Forms.CheckBox();
            this.label13 = new System.Windows.Forms.Label();
            this.tpRelayServers = new System.Windows.Forms.TabPage();
            this.btnCopy = new System.Windows.Forms.Button();
            this.cbFROMinsteadMAILFROM = new System.Windows.Forms.CheckBox();
            this.label14 = new System.Windows.Forms.Label();
            this.label12 = new System.Windows.Forms.Label();
            this.tpNDR = new System.Windows.Forms.TabPage();
            this.label19 = new System.Windows.Forms.Label();
            this.comboRetry = new System.Windows.Forms.ComboBox();
            this.tbNDRSender = new System.Windows.Forms.TextBox();
            this.label18 = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.label3 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.label15 = new System.Windows.Forms.Label();
            this.tpLicense = new System.Windows.Forms.TabPage();
            this.tbNotifyExpire = new System.Windows.Forms.TextBox();
            this.cbNotifyExpire = new System.Windows.Forms.CheckBox();
            this.label16 = new System.Windows.Forms.Label();
            this.tpAdvanced = new System.Windows.Forms.TabPage();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.label23 = new System.Windows.Forms.Label();
            this.tbLogfileDeleteAfter = new System.Windows.Forms.TextBox();
            this.cbLogfileDeleteAfter = new System.Windows.Forms.CheckBox();
            this.label22 = new System.Windows.Forms.Label();
            this.tbLogfileLength = new System.Windows.Forms.TextBox();
            this.rbUnlimitedLogfile = new System.Windows.Forms.RadioButton();
            this.rbLimitLogfile = new System.Windows.Forms.RadioButton();
            this.cbInternalsLog = new System.Windows.Forms.CheckBox();
            this.label21 = new System.Windows.Forms.Label();
            this.tbMax_Threads = new System.Windows.Forms.TextBox();
            this.label20 = new System.Windows.Forms.Label();
            this.dbEnableArchive = new System.Windows.Forms.CheckBox();
            this.btnHelp = new System.Windows.Forms.Button();
            this.errorProvider1 = new System.Windows.Forms.ErrorProvider(this.components);
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.tcConfigpages.SuspendLayout();
            this.tpMasterRelay.SuspendLayout();
            this.tpRelayServers.SuspendLayout();
            this.tpNDR.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.tpLicense.SuspendLayout();
            this.tpAdvanced.SuspendLayout();
            this.groupBox2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).BeginInit();
            this.SuspendLayout();
            // 
            // lbRelayAccounts
            // 
            this.lbRelayAccounts.FormattingEnabled = true;
            this.helpProvider1.SetHelpString(this.lbRelayAccounts, resources.GetString("lbRelayAccounts.HelpString"));
            resources.ApplyResources(this.lbRelayAccounts, "lbRelayAccounts");
            this.lbRelayAccounts.Name = "lbRelayAccounts";
            this.helpProvider1.SetShowHelp(this.lbRelayAccounts, ((bool)(resources.GetObject("lbRelayAccounts.ShowHelp"))));
            this.toolTip1.SetToolTip(this.lbRelayAccounts, resources.GetString("lbRelayAccounts.ToolTip"));
            this.lbRelayAccounts.SelectedIndexChanged += new System.EventHandler(this.lbRelayAccounts_SelectedIndexChanged);
            this.lbRelayAccounts.DoubleClick += new System.EventHandler(this.lbRelayAccounts_DoubleClick);
            // 
            // btnAdd
            // 
            this.helpProvider1.SetHelpString(this.btnAdd, resources.GetString("btnAdd.HelpString"));
            resources.ApplyResources(this.btnAdd, "btnAdd");
            this.btnAdd.Name = "btnAdd";
            this.helpProvider1.SetShowHelp(this.btnAdd, ((bool)(resources.GetObject("btnAdd.ShowHelp"))));
            this.toolTip1.SetToolTip(this.btnAdd, resources.GetString("btnAdd.ToolTip"));
            this.btnAdd.UseVisualStyleBackColor = true;
            this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
            // 
            // btnEdit
            // 
            this.helpProvider1.SetHelpString(this.btnEdit, resources.GetString("btnEdit.HelpString"));
            resources.ApplyResources(this.btnEdit, "btnEdit");
            this.btnEdit.Name = "btnEdit";
            this.helpProvider1.SetShowHelp(this.btnEdit, ((bool)(resources.GetObject("btnEdit.ShowHelp"))));
            this.toolTip1.SetToolTip(this.btnEdit, resources.GetString("btnEdit.ToolTip"));
            this.btnEdit.UseVisualStyleBackColor = true;
            this.btnEdit.Click += new System.EventHandler(this.btnEdit_Click);
            // 
            // btnDelete
            // 
            this.helpProvider1.SetHelpString(this.btnDelete, resources.GetString("btnDelete.HelpString"));
            resources.ApplyResources(this.btnDelete, "btnDelete");
            this.btnDelete.Name = "btnDelete";
            this.helpProvider1.SetShowHelp(this.btnDelete, ((bool)(resources.GetObject("btnDelete.ShowHelp"))));
            this.toolTip1.SetToolTip(this.btnDelete, resources.GetString("btnDelete.ToolTip"));
            this.btnDelete.UseVisualStyleBackColor = true;
            this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
            // 
            // btnOK
            // 
            this.helpProvider1.SetHelpString(this.btnOK, resources.GetString("btnOK.HelpString"));
            resources.ApplyResources(this.btnOK, "btnOK");
            this.btnOK.Name = "btnOK";
            this.helpProvider1.SetShowHelp(this.btnOK, ((bool)(resources.GetObject("btnOK.ShowHelp"))));
            this.toolTip1.SetToolTip(this.btnOK, resources.GetString("btnOK.ToolTip"));
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.helpProvider1.SetHelpString(this.btnCancel, resources.GetString("btnCancel.HelpString"));
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.Name = "btnCancel";
            this.helpProvider1.SetShowHelp(this.btnCancel, ((bool)(resources.GetObject("btnCancel.ShowHelp"))));
            this.toolTip1.SetToolTip(this.btnCancel, resources.GetString("btnCancel.ToolTip"));
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // btnEnterLicense
            // 
            this.helpProvider1.SetHelpString(this.btnEnterLicense, resources.GetString("btnEnterLicense.HelpString"));
            resources.ApplyResources(this.btnEnterLicense, "btnEnterLicense");
            this.btnEnterLicense.Name = "btnEnterLicense";
            this.helpProvider1.SetShowHelp(this.btnEnterLicense, ((bool)(resources.GetObject("btnEnterLicense.ShowHelp"))));
            this.toolTip1.SetToolTip(this.btnEnterLicense, resources.GetString("btnEnterLicense.ToolTip"));
            this.btnEnterLicense.UseVisualStyleBackColor = true;
            this.btnEnterLicense.Click += new System.EventHandler(this.btnEnterLicense_Click);
            // 
            // licensestate
            // 
            resources.ApplyResources(this.licensestate, "licensestate");
            this.licensestate.Name = "licensestate";
            this.helpProvider1.SetShowHelp(this.licensestate, ((bool)(resources.GetObject("licensestate.ShowHelp"))));
            // 
            // btnDown
            // 
            this.helpProvider1.SetHelpString(this.btnDown, resources.GetString("btnDown.HelpString"));
            resources.ApplyResources(this.btnDown, "btnDown");
            this.btnDown.Name = "btnDown";
            this.helpProvider1.SetShowHelp(this.btnDown, ((bool)(resources.GetObject("btnDown.ShowHelp"))));
            this.toolTip1.SetToolTip(this.btnDown, resources.GetString("btnDown.ToolTip"));
            this.btnDown.UseVisualStyleBackColor = true;
            this.btnDown.Click += new System.EventHandler(this.btnDown_Click);
            // 
            // btnUp
            // 
            this.helpProvider1.SetHelpString(this.btnUp, resources.GetString("btnUp.HelpString"));
            resources.ApplyResources(this.btnUp, "btnUp");
            this.btnUp.Name = "btnUp";
            this.helpProvider1.SetShowHelp(this.btnUp, ((bool)(resources.GetObject("btnUp.ShowHelp"))));
            this.toolTip1.SetToolTip(this.btnUp, resources.GetString("btnUp.ToolTip"));
            this.btnUp.UseVisualStyleBackColor = true;
            this.btnUp.Click += new System.EventHandler(this.btnUp_Click);
            // 
            // btnAddDirect
            // 
            this.helpProvider1.SetHelpString(this.btnAddDirect, resources.GetString("btnAddDirect.HelpString"));
            resources.ApplyResources(this.btnAddDirect, "btnAddDirect");
            this.btnAddDirect.Name = "btnAddDirect";
            this.helpProvider1.SetShowHelp(this.btnAddDirect, ((bool)(resources.GetObject("btnAddDirect.ShowHelp"))));
            this.toolTip1.SetToolTip(this.btnAddDirect, resources.GetString("btnAddDirect.ToolTip"));
            this.btnAddDirect.UseVisualStyleBackColor = true;
            this.btnAddDirect.Click += new System.EventHandler(this.btnAddDirect_Click);
            // 
            // tbIPport
            // 
            this.helpProvider1.SetHelpString(this.tbIPport, resources.GetString("tbIPport.HelpString"));
            resources.ApplyResources(this.tbIPport, "tbIPport");
            this.tbIPport.Name = "tbIPport";
            this.helpProvider1.SetShowHelp(this.tbIPport, ((bool)(resources.GetObject("tbIPport.ShowHelp"))));
            this.toolTip1.SetToolTip(this.tbIPport, resources.GetString("tbIPport.ToolTip"));
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            this.helpProvider1.SetShowHelp(this.label2, ((bool)(resources.GetObject("label2.ShowHelp"))));
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            this.helpProvider1.SetShowHelp(this.label1, ((bool)(resources.GetObject("label1.ShowHelp"))));
            // 
            // cbLocalIP
            // 
            this.cbLocalIP.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbLocalIP.FormattingEnabled = true;
            this.helpProvider1.SetHelpString(this.cbLocalIP, resources.GetString("cbLocalIP.HelpString"));
            resources.ApplyResources(this.cbLocalIP, "cbLocalIP");
            this.cbLocalIP.Name = "cbLocalIP";
            this.helpProvider1.SetShowHelp(this.cbLocalIP, ((bool)(resources.GetObject("cbLocalIP.ShowHelp"))));
            this.toolTip1.SetToolTip(this.cbLocalIP, resources.GetString("cbLocalIP.ToolTip"));
            // 
            // helpProvider1
            // 
            resources.ApplyResources(this.helpProvider1, "helpProvider1");
            // 
            // tbPostmaster
            // 
            this.helpProvider1.SetHelpString(this.tbPostmaster, resources.GetString("tbPostmaster.HelpString"));
            resources.ApplyResources(this.tbPostmaster, "tbPostmaster");
            this.tbPostmaster.Name = "tbPostmaster";
            this.helpProvider1.SetShowHelp(this.tbPostmaster, ((bool)(resources.GetObject("tbPostmaster.ShowHelp"))));
            this.toolTip1.SetToolTip(this.tbPostmaster, resources.GetString("tbPostmaster.ToolTip"));
            // 
            // tbNDR_SMTP_Server
            // 
            this.helpProvider1.SetHelpString(this.tbNDR_SMTP_Server, resources.GetString("tbNDR_SMTP_Server.HelpString"));
            resources.ApplyResources(this.tbNDR_SMTP_Server, "tbNDR_SMTP_Server");
            this.tbNDR_SMTP_Server.Name = "tbNDR_SMTP_Server";
            this.helpProvider1.SetShowHelp(this.tbNDR_SMTP_Server, ((bool)(resources.GetObject("tbNDR_SMTP_Server.ShowHelp"))));
            this.toolTip1.SetToolTip(this.tbNDR_SMTP_Server, resources.GetString("tbNDR_SMTP_Server.ToolTip"));
            // 
            // tbNDR_Port
            // 
            this.helpProvider1.SetHelpString(this.tbNDR_Port, resources.GetString("tbNDR_Port.HelpString"));
            resources.ApplyResources(this.tbNDR_Port, "tbNDR_Port");
            this.tbNDR_Port.Name = "tbNDR_Port";
            this.helpProvider1.SetShowHelp(this.tbNDR_Port, ((bool)(resources.GetObject("tbNDR_Port.ShowHelp"))));
            this.toolTip1.SetToolTip(this.tbNDR_Port, resources.GetString("tbNDR_Port.ToolTip"));
            // 
            // tbNDR_Username
            // 
            this.helpProvider1.SetHelpString(this.tbNDR_Username, resources.GetString("tbNDR_Username.HelpString"));
            resources.ApplyResources(this.tbNDR_Username, "tbNDR_Username");
            this.tbNDR_Username.Name = "tbNDR_Username";
            this.helpProvider1.SetShowHelp(this.tbNDR_Username, ((bool)(resources.GetObject("tbNDR_Username.ShowHelp"))));
            this.toolTip1.SetToolTip(this.tbNDR_Username, resources.GetString("tbNDR_Username.ToolTip"));
            // 
            // tbNDR_Password
            // 
            this.helpProvider1.SetHelpString(this.tbNDR_Password, resources.GetString("tbNDR_Password.HelpString"));
            resources.ApplyResources(this.tbNDR_Password, "tbNDR_Password");
            this.tbNDR_Password.Name = "tbNDR_Password";
            this.helpProvider1.SetShowHelp(this.tbNDR_Password, ((bool)(resources.GetObject("tbNDR_Password.ShowHelp"))));
            this.toolTip1.SetToolTip(this.tbNDR_Password, resources.GetString("tbNDR_Password.ToolTip"));
            this.tbNDR_Password.UseSystemPasswordChar = true;
            // 
            // label9
            // 
            resources.ApplyResources(this.label9, "label9");
            this.label9.Name = "label9";
            this.helpProvider1.SetShowHelp(this.label9, ((bool)(resources.GetObject("label9.ShowHelp"))));
            // 
            // rbSender
            // 
            resources.ApplyResources(this.rbSender, "rbSender");
            this.rbSender.Checked = true;
            this.rbSender.Name = "rbSender";
            this.helpProvider1.SetShowHelp(this.rbSender, ((bool)(resources.GetObject("rbSender.ShowHelp"))));
            this.rbSender.TabStop = true;
            this.rbSender.UseVisualStyleBackColor = true;
            this.rbSender.CheckedChanged += new System.EventHandler(this.rbSender_CheckedChanged);
            // 
            // rbPostmasterSender
            // 
            resources.ApplyResources(this.rbPostmasterSender, "rbPostmasterSender");
            this.rbPostmasterSender.Name = "rbPostmasterSender";
            this.helpProvider1.SetShowHelp(this.rbPostmasterSender, ((bool)(resources.GetObject("rbPostmasterSender.ShowHelp"))));
            this.rbPostmasterSender.UseVisualStyleBackColor = true;
            this.rbPostmasterSender.CheckedChanged += new System.EventHandler(this.rbSender_CheckedChanged);
            // 
            // rbPostmaster
            // 
            resources.ApplyResources(this.rbPostmaster, "rbPostmaster");
            this.rbPostmaster.Name = "rbPostmaster";
            this.helpProvider1.SetShowHelp(this.rbPostmaster, ((bool)(resources.GetObject("rbPostmaster.ShowHelp"))));
            this.rbPostmaster.UseVisualStyleBackColor = true;
            this.rbPostmaster.CheckedChanged += new System.EventHandler(this.rbSender_CheckedChanged);
            // 
            // label8
            // 
            resources.ApplyResources(this.label8, "label8");
            this.label8.Name = "label8";
            this.helpProvider1.SetShowHelp(this.label8, ((bool)(resources.GetObject("label8.ShowHelp"))));
            // 
            // tcConfigpages
            // 
            this.tcConfigpages.Controls.Add(this.tpMasterRelay);
            this.tcConfigpages.Controls.Add(this.tpRelayServers);
            this.tcConfigpages.Controls.Add(this.tpNDR);
            this.tcConfigpages.Controls.Add(this.tpLicense);
            this.tcConfigpages.Controls.Add(this.tpAdvanced);
            resources.ApplyResources(this.tcConfigpages, "tcConfigpages");
            this.tcConfigpages.Name = "tcConfigpages";
            this.tcConfigpages.SelectedIndex = 0;
            this.helpProvider1.SetShowHelp(this.tcConfigpages, ((bool)(resources.GetObject("tcConfigpages.ShowHelp"))));
            this.tcConfigpages.SelectedIndexChanged += new System.EventHandler(this.tcConfigpages_SelectedIndexChanged);
            // 
            // tpMasterRelay
            // 
            this.tpMasterRelay.Controls.Add(this.tbEmptySenderSender);
            this.tpMasterRelay.Controls.Add(this.label17);
            this.tpMasterRelay.Controls.Add(this.label11);
            this.tpMasterRelay.Controls.Add(this.label10);
            this.tpMasterRelay.Controls.Add(this.btnEditIPrange);
            this.tpMasterRelay.Controls.Add(this.btnRemoveIPrange);
            this.tpMasterRelay.Controls.Add(this.btnAddIPrange);
            this.tpMasterRelay.Controls.Add(this.lbIPranges);
            this.tpMasterRelay.Controls.Add(this.cbLimitAccessIPs);
            this.tpMasterRelay.Controls.Add(this.label13);
            this.tpMasterRelay.Controls.Add(this.tbIPport);
            this.tpMasterRelay.Controls.Add(this.label1);
            this.tpMasterRelay.Controls.Add(this.label2);
            this.tpMasterRelay.Controls.Add(this.cbLocalIP);
            resources.ApplyResources(this.tpMasterRelay, "tpMasterRelay");
            this.tpMasterRelay.Name = "tpMasterRelay";
            this.helpProvider1.SetShowHelp(this.tpMasterRelay, ((bool)(resources.GetObject("tpMasterRelay.ShowHelp"))));
            this.tpMasterRelay.UseVisualStyleBackColor = true;
            // 
            // tbEmptySenderSender
            // 
            this.helpProvider1.SetHelpString(this.tbEmptySenderSender, resources.GetString("tbEmptySenderSender.HelpString"));
            resources.ApplyResources(this.tbEmptySenderSender, "tbEmptySenderSender");
            this.tbEmptySenderSender.Name = "tbEmptySenderSender";
            this.helpProvider1.SetShowHelp(this.tbEmptySenderSender, ((bool)(resources.GetObject("tbEmptySenderSender.ShowHelp"))));
            this.toolTip1.SetToolTip(this.tbEmptySenderSender, resources.GetString("tbEmptySenderSender.ToolTip"));
            // 
            // label17
            // 
            resources.ApplyResources(this.label17, "label17");
            this.label17.Name = "label17";
            this.helpProvider1.SetShowHelp(this.label17, ((bool)(resources.GetObject("label17.ShowHelp"))));
            // 
            // label11
            // 
            resources.ApplyResources(this.label11, "label11");
            this.label11.Name = "label11";
            this.helpProvider1.SetShowHelp(this.label11, ((bool)(resources.GetObject("label11.ShowHelp"))));
            // 
            // label10
            // 
            resources.ApplyResources(this.label10, "label10");
            this.label10.Name = "label10";
            this.helpProvider1.SetShowHelp(this.label10, ((bool)(resources.GetObject("label10.ShowHelp"))));
            // 
            // btnEditIPrange
            // 
            resources.ApplyResources(this.btnEditIPrange, "btnEditIPrange");
            this.btnEditIPrange.Name = "btnEditIPrange";
            this.helpProvider1.SetShowHelp(this.btnEditIPrange, ((bool)(resources.GetObject("btnEditIPrange.ShowHelp"))));
            this.btnEditIPrange.UseVisualStyleBackColor = true;
            this.btnEditIPrange.Click += new System.EventHandler(this.btnEditIPrange_Click);
            // 
            // btnRemoveIPrange
            // 
            resources.ApplyResources(this.btnRemoveIPrange, "btnRemoveIPrange");
            this.btnRemoveIPrange.Name = "btnRemoveIPrange";
            this.helpProvider1.SetShowHelp(this.btnRemoveIPrange, ((bool)(resources.GetObject("btnRemoveIPrange.ShowHelp"))));
            this.btnRemoveIPrange.UseVisualStyleBackColor = true;
            this.btnRemoveIPrange.Click += new System.EventHandler(this.btnRemoveIPrange_Click);
            // 
            // btnAddIPrange
            // 
            resources.ApplyResources(this.btnAddIPrange, "btnAddIPrange");
            this.btnAddIPrange.Name = "btnAddIPrange";
            this.helpProvider1.SetShowHelp(this.btnAddIPrange, ((bool)(resources.GetObject("btnAddIPrange.ShowHelp"))));
            this.btnAddIPrange.UseVisualStyleBackColor = true;
            this.btnAddIPrange.Click += new System.EventHandler(this.btnAddIPrange_Click);
            // 
            // lbIPranges
            // 
            this.lbIPranges.FormattingEnabled = true;
            resources.ApplyResources(this.lbIPranges, "lbIPranges");
            this.lbIPranges.Name = "lbIPranges";
            this.helpProvider1.SetShowHelp(this.lbIPranges, ((bool)(resources.GetObject("lbIPranges.ShowHelp"))));
            this.lbIPranges.SelectedIndexChanged += new System.EventHandler(this.lbIPranges_SelectedIndexChanged);
            this.lbIPranges.DoubleClick += new System.EventHandler(this.lbIPranges_DoubleClick);
            // 
            // cbLimitAccessIPs
            // 
            resources.ApplyResources(this.cbLimitAccessIPs, "cbLimitAccessIPs");
            this.cbLimitAccessIPs.Name = "cbLimitAccessIPs";
            this.helpProvider1.SetShowHelp(this.cbLimitAccessIPs, ((bool)(resources.GetObject("cbLimitAccessIPs.ShowHelp"))));
            this.cbLimitAccessIPs.UseVisualStyleBackColor = true;
            this.cbLimitAccessIPs.CheckedChanged += new System.EventHandler(this.cbLimitAccessIPs_CheckedChanged);
            // 
            // label13
            // 
            resources.ApplyResources(this.label13, "label13");
            this.label13.Name = "label13";
            this.helpProvider1.SetShowHelp(this.label13, ((bool)(resources.GetObject("label13.ShowHelp"))));
            // 
            // tpRelayServers
            // 
            this.tpRelayServers.Controls.Add(this.btnCopy);
            this.tpRelayServers.Controls.Add(this.cbFROMinsteadMAILFROM);
            this.tpRelayServers.Controls.Add(this.label14);
            this.tpRelayServers.Controls.Add(this.label12);
            this.tpRelayServers.Controls.Add(this.btnDown);
            this.tpRelayServers.Controls.Add(this.btnAdd);
            this.tpRelayServers.Controls.Add(this.btnUp);
            this.tpRelayServers.Controls.Add(this.btnDelete);
            this.tpRelayServers.Controls.Add(this.btnAddDirect);
            this.tpRelayServers.Controls.Add(this.lbRelayAccounts);
            this.tpRelayServers.Controls.Add(this.btnEdit);
            resources.ApplyResources(this.tpRelayServers, "tpRelayServers");
            this.tpRelayServers.Name = "tpRelayServers";
            this.helpProvider1.SetShowHelp(this.tpRelayServers, ((bool)(resources.GetObject("tpRelayServers.ShowHelp"))));
            this.tpRelayServers.UseVisualStyleBackColor = true;
            // 
            // btnCopy
            // 
            this.helpProvider1.SetHelpString(this.btnCopy, resources.GetString("btnCopy.HelpString"));
            resources.ApplyResources(this.btnCopy, "btnCopy");
            this.btnCopy.Name = "btnCopy";
            this.helpProvider1.SetShowHelp(this.btnCopy, ((bool)(resources.GetObject("btnCopy.ShowHelp"))));
            this.toolTip1.SetToolTip(this.btnCopy, resources.GetString("btnCopy.ToolTip"));
            this.btnCopy.UseVisualStyleBackColor = true;
            this.btnCopy.Click += new System.EventHandler(this.btnCopy_Click);
            // 
            // cbFROMinsteadMAILFROM
            // 
            resources.ApplyResources(this.cbFROMinsteadMAILFROM, "cbFROMinsteadMAILFROM");
            this.cbFROMinsteadMAILFROM.Name = "cbFROMinsteadMAILFROM";
            this.helpProvider1.SetShowHelp(this.cbFROMinsteadMAILFROM, ((bool)(resources.GetObject("cbFROMinsteadMAILFROM.ShowHelp"))));
            this.cbFROMinsteadMAILFROM.UseVisualStyleBackColor = true;
            // 
            // label14
            // 
            resources.ApplyResources(this.label14, "label14");
            this.label14.Name = "label14";
            this.helpProvider1.SetShowHelp(this.label14, ((bool)(resources.GetObject("label14.ShowHelp"))));
            // 
            // label12
            // 
            resources.ApplyResources(this.label12, "label12");
            this.label12.Name = "label12";
            this.helpProvider1.SetShowHelp(this.label12, ((bool)(resources.GetObject("label12.ShowHelp"))));
            // 
            // tpNDR
            // 
            this.tpNDR.Controls.Add(this.label19);
            this.tpNDR.Controls.Add(this.comboRetry);
            this.tpNDR.Controls.Add(this.tbNDRSender);
            this.tpNDR.Controls.Add(this.label18);
            this.tpNDR.Controls.Add(this.groupBox1);
            this.tpNDR.Controls.Add(this.label15);
            this.tpNDR.Controls.Add(this.tbPostmaster);
            this.tpNDR.Controls.Add(this.label9);
            this.tpNDR.Controls.Add(this.rbSender);
            this.tpNDR.Controls.Add(this.rbPostmasterSender);
            this.tpNDR.Controls.Add(this.rbPostmaster);
            this.tpNDR.Controls.Add(this.label8);
            resources.ApplyResources(this.tpNDR, "tpNDR");
            this.tpNDR.Name = "tpNDR";
            this.helpProvider1.SetShowHelp(this.tpNDR, ((bool)(resources.GetObject("tpNDR.ShowHelp"))));
            this.tpNDR.UseVisualStyleBackColor = true;
            // 
            // label19
            // 
            resources.ApplyResources(this.label19, "label19");
            this.label19.Name = "label19";
            this.helpProvider1.SetShowHelp(this.label19, ((bool)(resources.GetObject("label19.ShowHelp"))));
            // 
            // comboRetry
            // 
            this.comboRetry.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboRetry.FormattingEnabled = true;
            this.comboRetry.Items.AddRange(new object[] {
            resources.GetString("comboRetry.Items"),
            resources.GetString("comboRetry.Items1"),
            resources.GetString("comboRetry.Items2"),
            resources.GetString("comboRetry.Items3"),
            resources.GetString("comboRetry.Items4")});
            resources.ApplyResources(this.comboRetry, "comboRetry");
            this.comboRetry.Name = "comboRetry";
            this.helpProvider1.SetShowHelp(this.comboRetry, ((bool)(resources.GetObject("comboRetry.ShowHelp"))));
            // 
            // tbNDRSender
            // 
            this.helpProvider1.SetHelpString(this.tbNDRSender, resources.GetString("tbNDRSender.HelpString"));
            resources.ApplyResources(this.tbNDRSender, "tbNDRSender");
            this.tbNDRSender.Name = "tbNDRSender";
            this.helpProvider1.SetShowHelp(this.tbNDRSender, ((bool)(resources.GetObject("tbNDRSender.ShowHelp"))));
            this.toolTip1.SetToolTip(this.tbNDRSender, resources.GetString("tbNDRSender.ToolTip"));
            // 
            // label18
            // 
            resources.ApplyResources(this.label18, "label18");
            this.label18.Name = "label18";
            this.helpProvider1.SetShowHelp(this.label18, ((bool)(resources.GetObject("label18.ShowHelp"))));
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Controls.Add(this.tbNDR_SMTP_Server);
            this.groupBox1.Controls.Add(this.label6);
            this.groupBox1.Controls.Add(this.tbNDR_Port);
            this.groupBox1.Controls.Add(this.label4);
            this.groupBox1.Controls.Add(this.tbNDR_Username);
            this.groupBox1.Controls.Add(this.label7);
            this.groupBox1.Controls.Add(this.label5);
            this.groupBox1.Controls.Add(this.tbNDR_Password);
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            this.helpProvider1.SetShowHelp(this.groupBox1, ((bool)(resources.GetObject("groupBox1.ShowHelp"))));
            this.groupBox1.TabStop = false;
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            this.helpProvider1.SetShowHelp(this.label3, ((bool)(resources.GetObject("label3.ShowHelp"))));
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            this.helpProvider1.SetShowHelp(this.label6, ((bool)(resources.GetObject("label6.ShowHelp"))));
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.helpProvider1.SetHelpString(this.label4, resources.GetString("label4.HelpString"));
            this.label4.Name = "label4";
            this.helpProvider1.SetShowHelp(this.label4, ((bool)(resources.GetObject("label4.ShowHelp"))));
            // 
            // label7
            // 
            resources.ApplyResources(this.label7, "label7");
            this.label7.Name = "label7";
            this.helpProvider1.SetShowHelp(this.label7, ((bool)(resources.GetObject("label7.ShowHelp"))));
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            this.helpProvider1.SetShowHelp(this.label5, ((bool)(resources.GetObject("label5.ShowHelp"))));
            // 
            // label15
            // 
            resources.ApplyResources(this.label15, "label15");
            this.label15.Name = "label15";
            this.helpProvider1.SetShowHelp(this.label15, ((bool)(resources.GetObject("label15.ShowHelp"))));
            // 
            // tpLicense
            // 
            this.tpLicense.Controls.Add(this.tbNotifyExpire);
            this.tpLicense.Controls.Add(this.cbNotifyExpire);
            this.tpLicense.Controls.Add(this.label16);
            this.tpLicense.Controls.Add(this.btnEnterLicense);
            this.tpLicense.Controls.Add(this.licensestate);
            resources.ApplyResources(this.tpLicense, "tpLicense");
            this.tpLicense.Name = "tpLicense";
            this.helpProvider1.SetShowHelp(this.tpLicense, ((bool)(resources.GetObject("tpLicense.ShowHelp"))));
            this.tpLicense.UseVisualStyleBackColor = true;
            // 
            // tbNotifyExpire
            // 
            this.helpProvider1.SetHelpString(this.tbNotifyExpire, resources.GetString("tbNotifyExpire.HelpString"));
            resources.ApplyResources(this.tbNotifyExpire, "tbNotifyExpire");
            this.tbNotifyExpire.Name = "tbNotifyExpire";
            this.helpProvider1.SetShowHelp(this.tbNotifyExpire, ((bool)(resources.GetObject("tbNotifyExpire.ShowHelp"))));
            this.toolTip1.SetToolTip(this.tbNotifyExpire, resources.GetString("tbNotifyExpire.ToolTip"));
            // 
            // cbNotifyExpire
            // 
            resources.ApplyResources(this.cbNotifyExpire, "cbNotifyExpire");
            this.helpProvider1.SetHelpString(this.cbNotifyExpire, resources.GetString("cbNotifyExpire.HelpString"));
            this.cbNotifyExpire.Name = "cbNotifyExpire";
            this.helpProvider1.SetShowHelp(this.cbNotifyExpire, ((bool)(resources.GetObject("cbNotifyExpire.ShowHelp"))));
            this.toolTip1.SetToolTip(this.cbNotifyExpire, resources.GetString("cbNotifyExpire.ToolTip"));
            this.cbNotifyExpire.UseVisualStyleBackColor = true;
            // 
            // label16
            // 
            resources.ApplyResources(this.label16, "label16");
            this.label16.Name = "label16";
            this.helpProvider1.SetShowHelp(this.label16, ((bool)(resources.GetObject("label16.ShowHelp"))));
            // 
            // tpAdvanced
            // 
            this.tpAdvanced.Controls.Add(this.groupBox2);
            this.tpAdvanced.Controls.Add(this.cbInternalsLog);
            this.tpAdvanced.Controls.Add(this.label21);
            this.tpAdvanced.Controls.Add(this.tbMax_Threads);
            this.tpAdvanced.Controls.Add(this.label20);
            this.tpAdvanced.Controls.Add(this.dbEnableArchive);
            resources.ApplyResources(this.tpAdvanced, "tpAdvanced");
            this.tpAdvanced.Name = "tpAdvanced";
            this.helpProvider1.SetShowHelp(this.tpAdvanced, ((bool)(resources.GetObject("tpAdvanced.ShowHelp"))));
            this.tpAdvanced.UseVisualStyleBackColor = true;
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.label23);
            this.groupBox2.Controls.Add(this.tbLogfileDeleteAfter);
            this.groupBox2.Controls.Add(this.cbLogfileDeleteAfter);
            this.groupBox2.Controls.Add(this.label22);
            this.groupBox2.Controls.Add(this.tbLogfileLength);
            this.groupBox2.Controls.Add(this.rbUnlimitedLogfile);
            this.groupBox2.Controls.Add(this.rbLimitLogfile);
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Name = "groupBox2";
            this.helpProvider1.SetShowHelp(this.groupBox2, ((bool)(resources.GetObject("groupBox2.ShowHelp"))));
            this.groupBox2.TabStop = false;
            // 
            // label23
            // 
            resources.ApplyResources(this.label23, "label23");
            this.label23.Name = "label23";
            this.helpProvider1.SetShowHelp(this.label23, ((bool)(resources.GetObject("label23.ShowHelp"))));
            // 
            // tbLogfileDeleteAfter
            // 
            this.helpProvider1.SetHelpString(this.tbLogfileDeleteAfter, resources.GetString("tbLogfileDeleteAfter.HelpString"));
            resources.ApplyResources(this.tbLogfileDeleteAfter, "tbLogfileDeleteAfter");
            this.tbLogfileDeleteAfter.Name = "tbLogfileDeleteAfter";
            this.helpProvider1.SetShowHelp(this.tbLogfileDeleteAfter, ((bool)(resources.GetObject("tbLogfileDeleteAfter.ShowHelp"))));
            this.toolTip1.SetToolTip(this.tbLogfileDeleteAfter, resources.GetString("tbLogfileDeleteAfter.ToolTip"));
            // 
            // cbLogfileDeleteAfter
            // 
            resources.ApplyResources(this.cbLogfileDeleteAfter, "cbLogfileDeleteAfter");
            this.helpProvider1.SetHelpString(this.cbLogfileDeleteAfter, resources.GetString("cbLogfileDeleteAfter.HelpString"));
            this.cbLogfileDeleteAfter.Name = "cbLogfileDeleteAfter";
            this.helpProvider1.SetShowHelp(this.cbLogfileDeleteAfter, ((bool)(resources.GetObject("cbLogfileDeleteAfter.ShowHelp"))));
            this.toolTip1.SetToolTip(this.cbLogfileDeleteAfter, resources.GetString("cbLogfileDeleteAfter.ToolTip"));
            this.cbLogfileDeleteAfter.UseVisualStyleBackColor = true;
            this.cbLogfileDeleteAfter.CheckedChanged += new System.EventHandler(this.cbLogfileDeleteAfter_CheckedChanged);
            // 
            // label22
            // 
            resources.ApplyResources(this.label22, "label22");
            this.label22.Name = "label22";
            this.helpProvider1.SetShowHelp(this.label22, ((bool)(resources.GetObject("label22.ShowHelp"))));
            // 
            // tbLogfileLength
            // 
            this.helpProvider1.SetHelpString(this.tbLogfileLength, resources.GetString("tbLogfileLength.HelpString"));
            resources.ApplyResources(this.tbLogfileLength, "tbLogfileLength");
            this.tbLogfileLength.Name = "tbLogfileLength";
            this.helpProvider1.SetShowHelp(this.tbLogfileLength, ((bool)(resources.GetObject("tbLogfileLength.ShowHelp"))));
            this.toolTip1.SetToolTip(this.tbLogfileLength, resources.GetString("tbLogfileLength.ToolTip"));
            // 
            // rbUnlimitedLogfile
            // 
            resources.ApplyResources(this.rbUnlimitedLogfile, "rbUnlimitedLogfile");
            this.helpProvider1.SetHelpString(this.rbUnlimitedLogfile, resources.GetString("rbUnlimitedLogfile.HelpString"));
            this.rbUnlimitedLogfile.Name = "rbUnlimitedLogfile";
            this.helpProvider1.SetShowHelp(this.rbUnlimitedLogfile, ((bool)(resources.GetObject("rbUnlimitedLogfile.ShowHelp"))));
            this.rbUnlimitedLogfile.TabStop = true;
            this.toolTip1.SetToolTip(this.rbUnlimitedLogfile, resources.GetString("rbUnlimitedLogfile.ToolTip"));
            this.rbUnlimitedLogfile.UseVisualStyleBackColor = true;
            this.rbUnlimitedLogfile.CheckedChanged += new System.EventHandler(this.rbUnlimitedLogfile_CheckedChanged);
            // 
            // rbLimitLogfile
            // 
            resources.ApplyResources(this.rbLimitLogfile, "rbLimitLogfile");
            this.rbLimitLogfile.Checked = true;
            this.helpProvider1.SetHelpString(this.rbLimitLogfile, resources.GetString("rbLimitLogfile.HelpString"));
            this.rbLimitLogfile.Name = "rbLimitLogfile";
            this.helpProvider1.SetShowHelp(this.rbLimitLogfile, ((bool)(resources.GetObject("rbLimitLogfile.ShowHelp"))));
            this.rbLimitLogfile.TabStop = true;
            this.toolTip1.SetToolTip(this.rbLimitLogfile, resources.GetString("rbLimitLogfile.ToolTip"));
            this.rbLimitLogfile.UseVisualStyleBackColor = true;
            this.rbLimitLogfile.CheckedChanged += new System.EventHandler(this.rbLimitLogfile_CheckedChanged);
            // 
            // cbInternalsLog
            // 
            resources.ApplyResources(this.cbInternalsLog, "cbInternalsLog");
            this.helpProvider1.SetHelpString(this.cbInternalsLog, resources.GetString("cbInternalsLog.HelpString"));
            this.cbInternalsLog.Name = "cbInternalsLog";
            this.helpProvider1.SetShowHelp(this.cbInternalsLog, ((bool)(resources.GetObject("cbInternalsLog.ShowHelp"))));
            this.toolTip1.SetToolTip(this.cbInternalsLog, resources.GetString("cbInternalsLog.ToolTip"));
            this.cbInternalsLog.UseVisualStyleBackColor = true;
            // 
            // label21
            // 
            resources.ApplyResources(this.label21, "label21");
            this.label21.Name = "label21";
            this.helpProvider1.SetShowHelp(this.label21, ((bool)(resources.GetObject("label21.ShowHelp"))));
            // 
            // tbMax_Threads
            // 
            this.helpProvider1.SetHelpString(this.tbMax_Threads, resources.GetString("tbMax_Threads.HelpString"));
            resources.ApplyResources(this.tbMax_Threads, "tbMax_Threads");
            this.tbMax_Threads.Name = "tbMax_Threads";
            this.helpProvider1.SetShowHelp(this.tbMax_Threads, ((bool)(resources.GetObject("tbMax_Threads.ShowHelp"))));
            this.toolTip1.SetToolTip(this.tbMax_Threads, resources.GetString("tbMax_Threads.ToolTip"));
            // 
            // label20
            // 
            resources.ApplyResources(this.label20, "label20");
            this.label20.Name = "label20";
            this.helpProvider1.SetShowHelp(this.label20, ((bool)(resources.GetObject("label20.ShowHelp"))));
            // 
            // dbEnableArchive
            // 
            resources.ApplyResources(this.dbEnableArchive, "dbEnableArchive");
            this.dbEnableArchive.Name = "dbEnableArchive";
            this.helpProvider1.SetShowHelp(this.dbEnableArchive, ((bool)(resources.GetObject("dbEnableArchive.ShowHelp"))));
            this.dbEnableArchive.UseVisualStyleBackColor = true;
            // 
            // btnHelp
            // 
            resources.ApplyResources(this.btnHelp, "btnHelp");
            this.btnHelp.Name = "btnHelp";
            this.helpProvider1.SetShowHelp(this.btnHelp, ((bool)(resources.GetObject("btnHelp.ShowHelp"))));
            this.btnHelp.UseVisualStyleBackColor = true;
            this.btnHelp.Click += new System.EventHandler(this.btnHelp_Click);
            // 
            // errorProvider1
            // 
            this.errorProvider1.ContainerControl = this;
            // 
            // FormConfig
            // 
            this.AcceptButton = this.btnOK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.Controls.Add(this.btnHelp);
            this.Controls.Add(this.tcConfigpages);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.HelpButton = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormConfig";
            this.helpProvider1.SetShowHelp(this, ((bool)(resources.GetObject("$this.ShowHelp"))));
            this.Load += new System.EventHandler(this.FormConfig_Load);
            this.tcConfigpages.ResumeLayout(false);
            this.tpMasterRelay.ResumeLayout(false);
            this.tpMasterRelay.PerformLayout();
            this.tpRelayServers.ResumeLayout(false);
            this.tpRelayServers.PerformLayout();
            this.tpNDR.ResumeLayout(false);
            this.tpNDR.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.tpLicense.ResumeLayout(false);
            this.tpLicense.PerformLayout();
            this.tpAdvanced.ResumeLayout(false);
            this.tpAdvanced.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
