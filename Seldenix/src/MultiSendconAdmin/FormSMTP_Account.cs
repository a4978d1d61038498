/*
 * Load copies each Account field into the controls. OK reruns every check, marks each failing
 * control, and writes the controls back into Account only when all checks pass, then closes with
 * DialogResult.OK. Cancel relies on the designer's DialogResult.Cancel and leaves Account as it
 * was. Test builds a separate SMTP_Relay_Account from the current control values, so trial edits
 * never reach Account, and it shares the last test addresses with AdminMain in both directions.
 * The radio and text handlers only toggle enabled states and refresh the sender preview label.
 */
using System;
using System.Windows.Forms;
using System.Net;
using Seldenix;

namespace MultiSendconAdmin
{
    /// <summary>
    /// Dialog that edits one relay account in place; the relay counterpart of FormSMTP_Account_dns.
    /// Account must be set before the form loads and Accountslist before OK is pressed.
    /// </summary>
    public class FormSMTP_Account : System.Windows.Forms.Form
    {
        /// <summary>
        /// Read by Load to fill the controls, and written only by btnOK_Click, field by field,
        /// after every check has passed.
        /// </summary>
        public MultiSendcon.SMTP_Relay_Account Account;
        /// <summary>
        /// Only read, by the name check in btnOK_Click; entries are compared on Descriptive_Name
        /// alone and never changed here.
        /// </summary>
        public System.Collections.Generic.List<MultiSendcon.SMTP_Relay_Account> Accountslist;
        /// <summary>
        /// Set false at the start of each OK click; every later check can only turn it on.
        /// </summary>
        bool hasError;

        public FormSMTP_Account()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Setting Checked and Text here raises the radio and text handlers below; that is what
        /// first sets the enabled state of the mask and replacement controls, and fills the preview
        /// label when a replacement value is non-empty.
        /// </summary>
        private void FormSMTP_Account_Load(object sender, EventArgs e)
        {
            tbDescriptiveName.Text = Account.Descriptive_Name;
            tbServername.Text = Account.Servername;
            tbPort.Text = Account.IP_port.ToString();
            // 0 none, 1 SSL, 2 STARTTLS; other values show as none.
            cbSSLTLS.SelectedIndex = (Account.SSLTLS >= 0 && Account.SSLTLS <= 2) ? Account.SSLTLS : 0;
            tbUsername.Text = Account.Username;
            tbPassword.Text = Account.Password;

            // "default" goes in first, at index 0, so it stays selected whenever LocalIPAddress
            // matches no listed entry, and saving then stores "default".
            cbLocalIP.Items.Add("default");
            // Addresses come from resolving this machine's own host name; if that resolution
            // fails, the exception leaves Load.
            IPAddress[] localIPs = System.Net.Dns.GetHostEntry(Dns.GetHostName()).AddressList; // get network card's IP addresses
            // Only entries whose AddressFamily prints as InterNetwork, that is IPv4, are offered;
            // IPv6 addresses are skipped.
            foreach (IPAddress aIP in localIPs)
                if (aIP.AddressFamily.ToString() == "InterNetwork") // IPv4
                    cbLocalIP.Items.Add(aIP.ToString());
            cbLocalIP.SelectedIndex = 0;
            // Exact text match: a saved address still present in the list is found at its index,
            // while one no longer present leaves index 0.
            for (int i = 0; i < cbLocalIP.Items.Count; i++)
            {
                if (cbLocalIP.Items[i].ToString() == Account.LocalIPAddress)
                    cbLocalIP.SelectedIndex = i;
            }
            tbHELOdomain.Text = Account.HELOdomain;

            tbSenderMask.Text = Account.Sender_match;
            // Only the literal "*" means all; any other value, empty included, selects the
            // specific button, and the mask box gets the raw value either way.
            rbAllSenders.Checked = (Account.Sender_match == "*");
            rbSpecificSenders.Checked = !rbAllSenders.Checked;
            tbRecipientsMask.Text = Account.Recipient_match;
            rbAllRecipients.Checked = (Account.Recipient_match == "*");
            rbSpecificRecipients.Checked = !rbAllRecipients.Checked;
            // Both replacement buttons are set explicitly, so one of them always ends up checked.
            rbSenderReplacement.Checked = Account.Sender_replacement;
            rbNoSenderReplacement.Checked = !rbSenderReplacement.Checked;
            tbSenderReplacementName.Text = Account.Sender_name_replacement;
            tbSenderReplacementEmail.Text = Account.Sender_email_replacement;
            cbReplacement_Private_Exception.Checked = Account.Override_replacement_if_private;
            cbOnly_replace_FROM_envelope.Checked = Account.Only_replace_FROM_envelope;

            // Shown as plain integers; OK checks them again before saving.
            tbMinWait.Text = Account.Seconds_between_uses.ToString();
            tbTimeout.Text = Account.Timeout.ToString();
        }

        /// <summary>
        /// btnOK has no DialogResult in the designer, so a failed check leaves the dialog open with
        /// its error marks and Account unchanged.
        /// </summary>
        private void btnOK_Click(object sender, EventArgs e)
        {
            // Clears the marks from the previous click so that only current failures show.
            errorProvider1.Clear();
            hasError = false;

            // The duplicate search runs only for a non-empty name.
            if (tbDescriptiveName.Text.Length == 0)
            {
                errorProvider1.SetError(tbDescriptiveName, "must have a value");
                hasError = true;
            }
            else
            {
                bool exists = false;
                // Case-sensitive exact comparison that stops at the first hit, so "Relay" and
                // "relay" count as different names.
                foreach (var smtp in Accountslist)
                {
                    if (smtp.Descriptive_Name == tbDescriptiveName.Text)
                    {
                        exists = true;
                        break;
                    }
                }

                // A duplicate gets both an error mark and a message box, unlike the other checks.
                if (exists)
                {
                    errorProvider1.SetError(tbDescriptiveName, "Name already used - please change to unique value");
                    MessageBox.Show("Descriptive name already used for another account - please change to unique value", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    hasError = true;
                }
            }

            // Each helper's result is ORed in, so true counts as a failure; the non-short-circuit
            // |= runs all four, and every bad field is marked in one click.
            hasError |= Validation.NotEmpty(tbServername, errorProvider1);
            // Port is checked against 1 and 65535, so text such as "0" or "70000" fails.
            hasError |= Validation.IsNumberMinMax(tbPort, 1, 65535, errorProvider1);
            // The wait between uses only has to be numeric; no bounds are checked.
            hasError |= Validation.IsNumber(tbMinWait, errorProvider1);
            // The timeout bounds 10 and 300 match the seconds label beside the box.
            hasError |= Validation.IsNumberMinMax(tbTimeout, 10, 300, errorProvider1);

            // Account changes only when every check passes.
            if (!hasError)
            {
                Account.Descriptive_Name = tbDescriptiveName.Text;
                Account.Servername = tbServername.Text;
                // The port, wait and timeout text has just passed the numeric checks before these
                // conversions.
                Account.IP_port = Validation.String_to_Int32_or_zero(tbPort.Text);
                // Load shows any out-of-range stored value as 0, so saving the dialog without
                // touching this box turns such a value into 0.
                Account.SSLTLS = cbSSLTLS.SelectedIndex;
                Account.Username = tbUsername.Text;
                Account.Password = tbPassword.Text;
                // SelectedItem is never null here: Load always selects index 0 or a match, and the
                // DropDownList style allows no free text.
                Account.LocalIPAddress = cbLocalIP.SelectedItem.ToString();
                Account.HELOdomain = tbHELOdomain.Text;
                // With All checked, "*" is stored whatever the mask box holds.
                Account.Sender_match = rbAllSenders.Checked ? "*" : tbSenderMask.Text;
                Account.Recipient_match = rbAllRecipients.Checked ? "*" : tbRecipientsMask.Text;
                Account.Sender_replacement = rbSenderReplacement.Checked;
                // Name and address are saved even when replacement is off, so Load shows them
                // again if replacement is turned back on.
                Account.Sender_name_replacement = tbSenderReplacementName.Text;
                Account.Sender_email_replacement = tbSenderReplacementEmail.Text;
                Account.Override_replacement_if_private = cbReplacement_Private_Exception.Checked;
                Account.Only_replace_FROM_envelope = cbOnly_replace_FROM_envelope.Checked;
                Account.Seconds_between_uses = Validation.String_to_Int32_or_zero(tbMinWait.Text);
                Account.Timeout = Validation.String_to_Int32_or_zero(tbTimeout.Text);

                // Only this path returns DialogResult.OK; Cancel returns DialogResult.Cancel
                // through button1.
                DialogResult = DialogResult.OK;
                Close();
            }
        }

        /// <summary>
        /// Tests the server settings as they stand in the dialog, without saving them.
        /// </summary>
        private void btnTest_Click(object sender, EventArgs e)
        {
            // Only connection fields are copied; the sender and recipient masks, the replacement
            // settings and the wait between uses play no part in the test.
            FormTestSMTPrelay Form = new FormTestSMTPrelay();
            Form.active_SMTP = new MultiSendcon.SMTP_Relay_Account();
            Form.active_SMTP.Descriptive_Name = tbDescriptiveName.Text;
            Form.active_SMTP.Servername = tbServername.Text;
            // Values are not validated before a test; the port and timeout go through the same
            // conversion as on save.
            Form.active_SMTP.IP_port = Validation.String_to_Int32_or_zero(tbPort.Text);
            Form.active_SMTP.SSLTLS = cbSSLTLS.SelectedIndex;
            Form.active_SMTP.Username = tbUsername.Text;
            Form.active_SMTP.Password = tbPassword.Text;
            Form.active_SMTP.LocalIPAddress = cbLocalIP.SelectedItem.ToString();
            Form.active_SMTP.HELOdomain = tbHELOdomain.Text;
            Form.active_SMTP.Timeout = Validation.String_to_Int32_or_zero(tbTimeout.Text);
            // The last test addresses are kept in AdminMain, offered here, and read back after the
            // dialog closes, so the next test starts with them.
            Form.defaultFrom = AdminMain.defaultTestFrom;
            Form.defaultTo = AdminMain.defaultTestTo;
            Form.ShowDialog();
            AdminMain.defaultTestFrom = Form.defaultFrom;
            AdminMain.defaultTestTo = Form.defaultTo;
            // Disposed only after its address fields have been read back.
            Form.Dispose();
        }

        /// <summary>
        /// Each pair of radio handlers sets the same state from either button, so it does not
        /// matter which of the two events fires first.
        /// </summary>
        private void rbAllSenders_CheckedChanged(object sender, EventArgs e)
        {
            tbSenderMask.Enabled = !rbAllSenders.Checked;
        }

        private void rbSpecificSenders_CheckedChanged(object sender, EventArgs e)
        {
            tbSenderMask.Enabled = rbSpecificSenders.Checked;
        }

        private void rbAllRecipients_CheckedChanged(object sender, EventArgs e)
        {
            tbRecipientsMask.Enabled = !rbAllRecipients.Checked;
        }

        private void rbSpecificRecipients_CheckedChanged(object sender, EventArgs e)
        {
            tbRecipientsMask.Enabled = rbSpecificRecipients.Checked;
        }

        private void rbNoSenderReplacement_CheckedChanged(object sender, EventArgs e)
        {
            tbSenderReplacementName.Enabled = !rbNoSenderReplacement.Checked;
            tbSenderReplacementEmail.Enabled = !rbNoSenderReplacement.Checked;
            cbReplacement_Private_Exception.Enabled = !rbNoSenderReplacement.Checked;
            cbOnly_replace_FROM_envelope.Enabled = !rbNoSenderReplacement.Checked;
        }

        private void rbSenderReplacement_CheckedChanged(object sender, EventArgs e)
        {
            tbSenderReplacementName.Enabled = rbSenderReplacement.Checked;
            tbSenderReplacementEmail.Enabled = rbSenderReplacement.Checked;
            cbReplacement_Private_Exception.Enabled = rbSenderReplacement.Checked;
            cbOnly_replace_FROM_envelope.Enabled = rbSenderReplacement.Checked;
        }

        /// <summary>
        /// Both text boxes feed one preview, so typing in either one refreshes it.
        /// </summary>
        private void tbSenderReplacementName_TextChanged(object sender, EventArgs e)
        {
            UpdateEmailandName();
        }

        private void tbSenderReplacementEmail_TextChanged(object sender, EventArgs e)
        {
            UpdateEmailandName();
        }

        /// <summary>
        /// For example, the name Sales with an empty address shows "Sales" &lt;&gt;; the address is
        /// not checked here.
        /// </summary>
        private void UpdateEmailandName()
        {
            lblSenderReplacement.Text = "\"" + tbSenderReplacementName.Text + "\" <" + tbSenderReplacementEmail.Text + ">";
        }

        #region Dispose
        /// <summary>
        /// components owns errorProvider1, which is released along with it.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion Dispose

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.errorProvider1 = new System.Windows.Forms.ErrorProvider(this.components);
            this.label1 = new System.Windows.Forms.Label();
            this.tbDescriptiveName = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.tbServername = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.tbPort = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.cbSSLTLS = new System.Windows.Forms.ComboBox();
            this.label6 = new System.Windows.Forms.Label();
            this.tbUsername = new System.Windows.Forms.TextBox();
            this.label8 = new System.Windows.Forms.Label();
            this.tbPassword = new System.Windows.Forms.TextBox();
            this.label7 = new System.Windows.Forms.Label();
            this.cbLocalIP = new System.Windows.Forms.ComboBox();
            this.label9 = new System.Windows.Forms.Label();
            this.tbHELOdomain = new System.Windows.Forms.TextBox();
            this.label14 = new System.Windows.Forms.Label();
            this.tbMinWait = new System.Windows.Forms.TextBox();
            this.label15 = new System.Windows.Forms.Label();
            this.label13 = new System.Windows.Forms.Label();
            this.tbTimeout = new System.Windows.Forms.TextBox();
            this.label16 = new System.Windows.Forms.Label();
            this.groupSender = new System.Windows.Forms.GroupBox();
            this.rbAllSenders = new System.Windows.Forms.RadioButton();
            this.rbSpecificSenders = new System.Windows.Forms.RadioButton();
            this.tbSenderMask = new System.Windows.Forms.TextBox();
            this.groupRecipient = new System.Windows.Forms.GroupBox();
            this.rbAllRecipients = new System.Windows.Forms.RadioButton();
            this.rbSpecificRecipients = new System.Windows.Forms.RadioButton();
            this.tbRecipientsMask = new System.Windows.Forms.TextBox();
            this.groupReplace = new System.Windows.Forms.GroupBox();
            this.rbNoSenderReplacement = new System.Windows.Forms.RadioButton();
            this.rbSenderReplacement = new System.Windows.Forms.RadioButton();
            this.label11 = new System.Windows.Forms.Label();
            this.tbSenderReplacementName = new System.Windows.Forms.TextBox();
            this.label12 = new System.Windows.Forms.Label();
            this.tbSenderReplacementEmail = new System.Windows.Forms.TextBox();
            this.lblSenderReplacement = new System.Windows.Forms.Label();
            this.cbReplacement_Private_Exception = new System.Windows.Forms.CheckBox();
            this.cbOnly_replace_FROM_envelope = new System.Windows.Forms.CheckBox();
            this.btnTest = new System.Windows.Forms.Button();
            this.btnOK = new System.Windows.Forms.Button();
            this.button1 = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).BeginInit();
            this.groupSender.SuspendLayout();
            this.groupRecipient.SuspendLayout();
            this.groupReplace.SuspendLayout();
            this.SuspendLayout();
            // 
            // errorProvider1
            // 
            this.errorProvider1.ContainerControl = this;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 15);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(104, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Descriptive name:";
            // 
            // tbDescriptiveName
            // 
            this.tbDescriptiveName.Location = new System.Drawing.Point(130, 12);
            this.tbDescriptiveName.Name = "tbDescriptiveName";
            this.tbDescriptiveName.Size = new System.Drawing.Size(190, 20);
            this.tbDescriptiveName.TabIndex = 1;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(12, 41);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(74, 13);
            this.label3.TabIndex = 2;
            this.label3.Text = "SMTP server:";
            // 
            // tbServername
            // 
            this.tbServername.Location = new System.Drawing.Point(130, 38);
            this.tbServername.Name = "tbServername";
            this.tbServername.Size = new System.Drawing.Size(190, 20);
            this.tbServername.TabIndex = 3;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(12, 67);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(32, 13);
            this.label4.TabIndex = 4;
            this.label4.Text = "Port:";
            // 
            // tbPort
            // 
            this.tbPort.Location = new System.Drawing.Point(130, 64);
            this.tbPort.Name = "tbPort";
            this.tbPort.Size = new System.Drawing.Size(60, 20);
            this.tbPort.TabIndex = 5;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(12, 93);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(68, 13);
            this.label2.TabIndex = 6;
            this.label2.Text = "Encryption:";
            // 
            // cbSSLTLS
            // 
            this.cbSSLTLS.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbSSLTLS.FormattingEnabled = true;
            this.cbSSLTLS.Items.AddRange(new object[] {
            "none",
            "SSL",
            "STARTTLS"});
            this.cbSSLTLS.Location = new System.Drawing.Point(130, 90);
            this.cbSSLTLS.Name = "cbSSLTLS";
            this.cbSSLTLS.Size = new System.Drawing.Size(120, 21);
            this.cbSSLTLS.TabIndex = 7;
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(12, 119);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(62, 13);
            this.label6.TabIndex = 8;
            this.label6.Text = "User name:";
            // 
            // tbUsername
            // 
            this.tbUsername.Location = new System.Drawing.Point(130, 116);
            this.tbUsername.Name = "tbUsername";
            this.tbUsername.Size = new System.Drawing.Size(190, 20);
            this.tbUsername.TabIndex = 9;
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(12, 145);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(56, 13);
            this.label8.TabIndex = 10;
            this.label8.Text = "Password:";
            // 
            // tbPassword
            // 
            this.tbPassword.Location = new System.Drawing.Point(130, 142);
            this.tbPassword.Name = "tbPassword";
            this.tbPassword.Size = new System.Drawing.Size(190, 20);
            this.tbPassword.TabIndex = 11;
            this.tbPassword.UseSystemPasswordChar = true;
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(12, 171);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(104, 13);
            this.label7.TabIndex = 12;
            this.label7.Text = "Local IP address:";
            // 
            // cbLocalIP
            // 
            this.cbLocalIP.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbLocalIP.FormattingEnabled = true;
            this.cbLocalIP.Location = new System.Drawing.Point(130, 168);
            this.cbLocalIP.Name = "cbLocalIP";
            this.cbLocalIP.Size = new System.Drawing.Size(150, 21);
            this.cbLocalIP.TabIndex = 13;
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(12, 197);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(74, 13);
            this.label9.TabIndex = 14;
            this.label9.Text = "HELO domain:";
            // 
            // tbHELOdomain
            // 
            this.tbHELOdomain.Location = new System.Drawing.Point(130, 194);
            this.tbHELOdomain.Name = "tbHELOdomain";
            this.tbHELOdomain.Size = new System.Drawing.Size(190, 20);
            this.tbHELOdomain.TabIndex = 15;
            // 
            // label14
            // 
            this.label14.AutoSize = true;
            this.label14.Location = new System.Drawing.Point(12, 223);
            this.label14.Name = "label14";
            this.label14.Size = new System.Drawing.Size(110, 13);
            this.label14.TabIndex = 16;
            this.label14.Text = "Wait between uses:";
            // 
            // tbMinWait
            // 
            this.tbMinWait.Location = new System.Drawing.Point(130, 220);
            this.tbMinWait.Name = "tbMinWait";
            this.tbMinWait.Size = new System.Drawing.Size(60, 20);
            this.tbMinWait.TabIndex = 17;
            // 
            // label15
            // 
            this.label15.AutoSize = true;
            this.label15.Location = new System.Drawing.Point(214, 223);
            this.label15.Name = "label15";
            this.label15.Size = new System.Drawing.Size(44, 13);
            this.label15.TabIndex = 18;
            this.label15.Text = "seconds";
            // 
            // label13
            // 
            this.label13.AutoSize = true;
            this.label13.Location = new System.Drawing.Point(12, 249);
            this.label13.Name = "label13";
            this.label13.Size = new System.Drawing.Size(50, 13);
            this.label13.TabIndex = 19;
            this.label13.Text = "Timeout:";
            // 
            // tbTimeout
            // 
            this.tbTimeout.Location = new System.Drawing.Point(130, 246);
            this.tbTimeout.Name = "tbTimeout";
            this.tbTimeout.Size = new System.Drawing.Size(60, 20);
            this.tbTimeout.TabIndex = 20;
            // 
            // label16
            // 
            this.label16.AutoSize = true;
            this.label16.Location = new System.Drawing.Point(214, 249);
            this.label16.Name = "label16";
            this.label16.Size = new System.Drawing.Size(110, 13);
            this.label16.TabIndex = 21;
            this.label16.Text = "seconds (10 - 300)";
            // 
            // groupSender
            // 
            this.groupSender.Controls.Add(this.rbAllSenders);
            this.groupSender.Controls.Add(this.rbSpecificSenders);
            this.groupSender.Controls.Add(this.tbSenderMask);
            this.groupSender.Location = new System.Drawing.Point(350, 6);
            this.groupSender.Name = "groupSender";
            this.groupSender.Size = new System.Drawing.Size(360, 96);
            this.groupSender.TabIndex = 22;
            this.groupSender.TabStop = false;
            this.groupSender.Text = "Senders";
            // 
            // rbAllSenders
            // 
            this.rbAllSenders.AutoSize = true;
            this.rbAllSenders.Location = new System.Drawing.Point(10, 19);
            this.rbAllSenders.Name = "rbAllSenders";
            this.rbAllSenders.Size = new System.Drawing.Size(86, 17);
            this.rbAllSenders.TabIndex = 0;
            this.rbAllSenders.TabStop = true;
            this.rbAllSenders.Text = "All senders";
            this.rbAllSenders.UseVisualStyleBackColor = true;
            this.rbAllSenders.CheckedChanged += new System.EventHandler(this.rbAllSenders_CheckedChanged);
            // 
            // rbSpecificSenders
            // 
            this.rbSpecificSenders.AutoSize = true;
            this.rbSpecificSenders.Location = new System.Drawing.Point(10, 42);
            this.rbSpecificSenders.Name = "rbSpecificSenders";
            this.rbSpecificSenders.Size = new System.Drawing.Size(152, 17);
            this.rbSpecificSenders.TabIndex = 1;
            this.rbSpecificSenders.TabStop = true;
            this.rbSpecificSenders.Text = "Only senders matching:";
            this.rbSpecificSenders.UseVisualStyleBackColor = true;
            this.rbSpecificSenders.CheckedChanged += new System.EventHandler(this.rbSpecificSenders_CheckedChanged);
            // 
            // tbSenderMask
            // 
            this.tbSenderMask.Location = new System.Drawing.Point(30, 68);
            this.tbSenderMask.Name = "tbSenderMask";
            this.tbSenderMask.Size = new System.Drawing.Size(315, 20);
            this.tbSenderMask.TabIndex = 2;
            // 
            // groupRecipient
            // 
            this.groupRecipient.Controls.Add(this.rbAllRecipients);
            this.groupRecipient.Controls.Add(this.rbSpecificRecipients);
            this.groupRecipient.Controls.Add(this.tbRecipientsMask);
            this.groupRecipient.Location = new System.Drawing.Point(350, 108);
            this.groupRecipient.Name = "groupRecipient";
            this.groupRecipient.Size = new System.Drawing.Size(360, 96);
            this.groupRecipient.TabIndex = 23;
            this.groupRecipient.TabStop = false;
            this.groupRecipient.Text = "Recipients";
            // 
            // rbAllRecipients
            // 
            this.rbAllRecipients.AutoSize = true;
            this.rbAllRecipients.Location = new System.Drawing.Point(10, 19);
            this.rbAllRecipients.Name = "rbAllRecipients";
            this.rbAllRecipients.Size = new System.Drawing.Size(104, 17);
            this.rbAllRecipients.TabIndex = 0;
            this.rbAllRecipients.TabStop = true;
            this.rbAllRecipients.Text = "All recipients";
            this.rbAllRecipients.UseVisualStyleBackColor = true;
            this.rbAllRecipients.CheckedChanged += new System.EventHandler(this.rbAllRecipients_CheckedChanged);
            // 
            // rbSpecificRecipients
            // 
            this.rbSpecificRecipients.AutoSize = true;
            this.rbSpecificRecipients.Location = new System.Drawing.Point(10, 42);
            this.rbSpecificRecipients.Name = "rbSpecificRecipients";
            this.rbSpecificRecipients.Size = new System.Drawing.Size(170, 17);
            this.rbSpecificRecipients.TabIndex = 1;
            this.rbSpecificRecipients.TabStop = true;
            this.rbSpecificRecipients.Text = "Only recipients matching:";
            this.rbSpecificRecipients.UseVisualStyleBackColor = true;
            this.rbSpecificRecipients.CheckedChanged += new System.EventHandler(this.rbSpecificRecipients_CheckedChanged);
            // 
            // tbRecipientsMask
            // 
            this.tbRecipientsMask.Location = new System.Drawing.Point(30, 68);
            this.tbRecipientsMask.Name = "tbRecipientsMask";
            this.tbRecipientsMask.Size = new System.Drawing.Size(315, 20);
            this.tbRecipientsMask.TabIndex = 2;
            // 
            // groupReplace
            // 
            this.groupReplace.Controls.Add(this.rbNoSenderReplacement);
            this.groupReplace.Controls.Add(this.rbSenderReplacement);
            this.groupReplace.Controls.Add(this.label11);
            this.groupReplace.Controls.Add(this.tbSenderReplacementName);
            this.groupReplace.Controls.Add(this.label12);
            this.groupReplace.Controls.Add(this.tbSenderReplacementEmail);
            this.groupReplace.Controls.Add(this.lblSenderReplacement);
            this.groupReplace.Controls.Add(this.cbReplacement_Private_Exception);
            this.groupReplace.Controls.Add(this.cbOnly_replace_FROM_envelope);
            this.groupReplace.Location = new System.Drawing.Point(350, 210);
            this.groupReplace.Name = "groupReplace";
            this.groupReplace.Size = new System.Drawing.Size(360, 190);
            this.groupReplace.TabIndex = 24;
            this.groupReplace.TabStop = false;
            this.groupReplace.Text = "Sender replacement";
            // 
            // rbNoSenderReplacement
            // 
            this.rbNoSenderReplacement.AutoSize = true;
            this.rbNoSenderReplacement.Location = new System.Drawing.Point(10, 19);
            this.rbNoSenderReplacement.Name = "rbNoSenderReplacement";
            this.rbNoSenderReplacement.Size = new System.Drawing.Size(146, 17);
            this.rbNoSenderReplacement.TabIndex = 0;
            this.rbNoSenderReplacement.TabStop = true;
            this.rbNoSenderReplacement.Text = "Do not replace sender";
            this.rbNoSenderReplacement.UseVisualStyleBackColor = true;
            this.rbNoSenderReplacement.CheckedChanged += new System.EventHandler(this.rbNoSenderReplacement_CheckedChanged);
            // 
            // rbSenderReplacement
            // 
            this.rbSenderReplacement.AutoSize = true;
            this.rbSenderReplacement.Location = new System.Drawing.Point(10, 42);
            this.rbSenderReplacement.Name = "rbSenderReplacement";
            this.rbSenderReplacement.Size = new System.Drawing.Size(128, 17);
            this.rbSenderReplacement.TabIndex = 1;
            this.rbSenderReplacement.TabStop = true;
            this.rbSenderReplacement.Text = "Replace sender by:";
            this.rbSenderReplacement.UseVisualStyleBackColor = true;
            this.rbSenderReplacement.CheckedChanged += new System.EventHandler(this.rbSenderReplacement_CheckedChanged);
            // 
            // label11
            // 
            this.label11.AutoSize = true;
            this.label11.Location = new System.Drawing.Point(30, 73);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(32, 13);
            this.label11.TabIndex = 2;
            this.label11.Text = "Name:";
            // 
            // tbSenderReplacementName
            // 
            this.tbSenderReplacementName.Location = new System.Drawing.Point(90, 70);
            this.tbSenderReplacementName.Name = "tbSenderReplacementName";
            this.tbSenderReplacementName.Size = new System.Drawing.Size(255, 20);
            this.tbSenderReplacementName.TabIndex = 3;
            this.tbSenderReplacementName.TextChanged += new System.EventHandler(this.tbSenderReplacementName_TextChanged);
            // 
            // label12
            // 
            this.label12.AutoSize = true;
            this.label12.Location = new System.Drawing.Point(30, 99);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(50, 13);
            this.label12.TabIndex = 4;
            this.label12.Text = "Address:";
            // 
            // tbSenderReplacementEmail
            // 
            this.tbSenderReplacementEmail.Location = new System.Drawing.Point(90, 96);
            this.tbSenderReplacementEmail.Name = "tbSenderReplacementEmail";
            this.tbSenderReplacementEmail.Size = new System.Drawing.Size(255, 20);
            this.tbSenderReplacementEmail.TabIndex = 5;
            this.tbSenderReplacementEmail.TextChanged += new System.EventHandler(this.tbSenderReplacementEmail_TextChanged);
            // 
            // lblSenderReplacement
            // 
            this.lblSenderReplacement.Location = new System.Drawing.Point(90, 121);
            this.lblSenderReplacement.Name = "lblSenderReplacement";
            this.lblSenderReplacement.Size = new System.Drawing.Size(255, 23);
            this.lblSenderReplacement.TabIndex = 6;
            // 
            // cbReplacement_Private_Exception
            // 
            this.cbReplacement_Private_Exception.AutoSize = true;
            this.cbReplacement_Private_Exception.Location = new System.Drawing.Point(10, 141);
            this.cbReplacement_Private_Exception.Name = "cbReplacement_Private_Exception";
            this.cbReplacement_Private_Exception.Size = new System.Drawing.Size(272, 17);
            this.cbReplacement_Private_Exception.TabIndex = 7;
            this.cbReplacement_Private_Exception.Text = "Leave private senders to be replaced later";
            this.cbReplacement_Private_Exception.UseVisualStyleBackColor = true;
            // 
            // cbOnly_replace_FROM_envelope
            // 
            this.cbOnly_replace_FROM_envelope.AutoSize = true;
            this.cbOnly_replace_FROM_envelope.Location = new System.Drawing.Point(10, 164);
            this.cbOnly_replace_FROM_envelope.Name = "cbOnly_replace_FROM_envelope";
            this.cbOnly_replace_FROM_envelope.Size = new System.Drawing.Size(284, 17);
            this.cbOnly_replace_FROM_envelope.TabIndex = 8;
            this.cbOnly_replace_FROM_envelope.Text = "Replace only the envelope sender (MAIL FROM)";
            this.cbOnly_replace_FROM_envelope.UseVisualStyleBackColor = true;
            // 
            // btnTest
            // 
            this.btnTest.Location = new System.Drawing.Point(12, 410);
            this.btnTest.Name = "btnTest";
            this.btnTest.Size = new System.Drawing.Size(75, 23);
            this.btnTest.TabIndex = 25;
            this.btnTest.Text = "Test...";
            this.btnTest.UseVisualStyleBackColor = true;
            this.btnTest.Click += new System.EventHandler(this.btnTest_Click);
            // 
            // btnOK
            // 
            this.btnOK.Location = new System.Drawing.Point(554, 410);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 23);
            this.btnOK.TabIndex = 26;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // button1
            // 
            this.button1.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.button1.Location = new System.Drawing.Point(635, 410);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(75, 23);
            this.button1.TabIndex = 27;
            this.button1.Text = "Cancel";
            this.button1.UseVisualStyleBackColor = true;
            // 
            // FormSMTP_Account
            // 
            this.AcceptButton = this.btnOK;
            this.CancelButton = this.button1;
            this.ClientSize = new System.Drawing.Size(724, 446);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.tbDescriptiveName);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.tbServername);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.tbPort);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.cbSSLTLS);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.tbUsername);
            this.Controls.Add(this.label8);
            this.Controls.Add(this.tbPassword);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.cbLocalIP);
            this.Controls.Add(this.label9);
            this.Controls.Add(this.tbHELOdomain);
            this.Controls.Add(this.label14);
            this.Controls.Add(this.tbMinWait);
            this.Controls.Add(this.label15);
            this.Controls.Add(this.label13);
            this.Controls.Add(this.tbTimeout);
            this.Controls.Add(this.label16);
            this.Controls.Add(this.groupSender);
            this.Controls.Add(this.groupRecipient);
            this.Controls.Add(this.groupReplace);
            this.Controls.Add(this.btnTest);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.button1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormSMTP_Account";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Relay server account";
            this.Load += new System.EventHandler(this.FormSMTP_Account_Load);
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).EndInit();
            this.groupSender.ResumeLayout(false);
            this.groupSender.PerformLayout();
            this.groupRecipient.ResumeLayout(false);
            this.groupRecipient.PerformLayout();
            this.groupReplace.ResumeLayout(false);
            this.groupReplace.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion Windows Form Designer generated code

        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Holds the marks set by the Validation helpers and the duplicate-name check; cleared at
        /// the start of each OK click.
        /// </summary>
        private System.Windows.Forms.ErrorProvider errorProvider1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox tbDescriptiveName;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox tbServername;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TextBox tbPort;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.ComboBox cbSSLTLS;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.TextBox tbUsername;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.TextBox tbPassword;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.ComboBox cbLocalIP;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.TextBox tbHELOdomain;
        private System.Windows.Forms.Label label14;
        private System.Windows.Forms.TextBox tbMinWait;
        private System.Windows.Forms.Label label15;
        private System.Windows.Forms.Label label13;
        private System.Windows.Forms.TextBox tbTimeout;
        private System.Windows.Forms.Label label16;
        private System.Windows.Forms.GroupBox groupSender;
        private System.Windows.Forms.RadioButton rbAllSenders;
        private System.Windows.Forms.RadioButton rbSpecificSenders;
        private System.Windows.Forms.TextBox tbSenderMask;
        private System.Windows.Forms.GroupBox groupRecipient;
        private System.Windows.Forms.RadioButton rbAllRecipients;
        private System.Windows.Forms.RadioButton rbSpecificRecipients;
        private System.Windows.Forms.TextBox tbRecipientsMask;
        private System.Windows.Forms.GroupBox groupReplace;
        private System.Windows.Forms.RadioButton rbNoSenderReplacement;
        private System.Windows.Forms.RadioButton rbSenderReplacement;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.TextBox tbSenderReplacementName;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.TextBox tbSenderReplacementEmail;
        private System.Windows.Forms.Label lblSenderReplacement;
        private System.Windows.Forms.CheckBox cbReplacement_Private_Exception;
        private System.Windows.Forms.CheckBox cbOnly_replace_FROM_envelope;
        private System.Windows.Forms.Button btnTest;
        private System.Windows.Forms.Button btnOK;
        /// <summary>
        /// The Cancel button: its DialogResult closes the dialog without saving, and as
        /// CancelButton it also answers Escape.
        /// </summary>
        private System.Windows.Forms.Button button1;
    }
}
