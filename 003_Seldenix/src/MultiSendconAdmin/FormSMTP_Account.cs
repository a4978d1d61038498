using System;
using System.Drawing;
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
        public MultiSendcon.SMTP_Relay_Account Account;
        public System.Collections.Generic.List<MultiSendcon.SMTP_Relay_Account> Accountslist;
        bool hasError;

        #region designer
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ErrorProvider errorProvider1;
        private System.Windows.Forms.TextBox tbDescriptiveName, tbServername, tbPort, tbUsername, tbPassword, tbHELOdomain, tbMinWait, tbTimeout;
        private System.Windows.Forms.ComboBox cbSSLTLS, cbLocalIP;
        private System.Windows.Forms.RadioButton rbAllSenders, rbSpecificSenders, rbAllRecipients, rbSpecificRecipients, rbNoSenderReplacement, rbSenderReplacement;
        private System.Windows.Forms.TextBox tbSenderMask, tbRecipientsMask, tbSenderReplacementName, tbSenderReplacementEmail;
        private System.Windows.Forms.CheckBox cbReplacement_Private_Exception, cbOnly_replace_FROM_envelope;
        private System.Windows.Forms.Label lblSenderReplacement;
        private System.Windows.Forms.Button btnTest, btnOK, button1;
        #endregion designer

        public FormSMTP_Account()
        {
            InitializeComponent();
        }

        private void FormSMTP_Account_Load(object sender, EventArgs e)
        {
            tbDescriptiveName.Text = Account.Descriptive_Name;
            tbServername.Text = Account.Servername;
            tbPort.Text = Account.IP_port.ToString();
            // 0 none, 1 SSL, 2 STARTTLS; other values show as none.
            cbSSLTLS.SelectedIndex = (Account.SSLTLS >= 0 && Account.SSLTLS <= 2) ? Account.SSLTLS : 0;
            tbUsername.Text = Account.Username;
            tbPassword.Text = Account.Password;

            cbLocalIP.Items.Add("default");
            IPAddress[] localIPs = System.Net.Dns.GetHostEntry(Dns.GetHostName()).AddressList; // get network card's IP addresses
            foreach (IPAddress aIP in localIPs)
                if (aIP.AddressFamily.ToString() == "InterNetwork") // IPv4
                    cbLocalIP.Items.Add(aIP.ToString());
            cbLocalIP.SelectedIndex = 0;
            for (int i = 0; i < cbLocalIP.Items.Count; i++)
            {
                if (cbLocalIP.Items[i].ToString() == Account.LocalIPAddress)
                    cbLocalIP.SelectedIndex = i;
            }
            tbHELOdomain.Text = Account.HELOdomain;

            tbSenderMask.Text = Account.Sender_match;
            rbAllSenders.Checked = (Account.Sender_match == "*");
            rbSpecificSenders.Checked = !rbAllSenders.Checked;
            tbRecipientsMask.Text = Account.Recipient_match;
            rbAllRecipients.Checked = (Account.Recipient_match == "*");
            rbSpecificRecipients.Checked = !rbAllRecipients.Checked;
            rbSenderReplacement.Checked = Account.Sender_replacement;
            rbNoSenderReplacement.Checked = !rbSenderReplacement.Checked;
            tbSenderReplacementName.Text = Account.Sender_name_replacement;
            tbSenderReplacementEmail.Text = Account.Sender_email_replacement;
            cbReplacement_Private_Exception.Checked = Account.Override_replacement_if_private;
            cbOnly_replace_FROM_envelope.Checked = Account.Only_replace_FROM_envelope;

            tbMinWait.Text = Account.Seconds_between_uses.ToString();
            tbTimeout.Text = Account.Timeout.ToString();
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            errorProvider1.Clear();
            hasError = false;

            if (tbDescriptiveName.Text.Length == 0)
            {
                errorProvider1.SetError(tbDescriptiveName, "must have a value");
                hasError = true;
            }
            else
            {
                bool exists = false;
                foreach (var smtp in Accountslist)
                {
                    if (smtp.Descriptive_Name == tbDescriptiveName.Text)
                    {
                        exists = true;
                        break;
                    }
                }

                if (exists)
                {
                    errorProvider1.SetError(tbDescriptiveName, "Name already used - please change to unique value");
                    MessageBox.Show("Descriptive name already used for another account - please change to unique value", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    hasError = true;
                }
            }

            hasError |= Validation.NotEmpty(tbServername, errorProvider1);
            hasError |= Validation.IsNumberMinMax(tbPort, 1, 65535, errorProvider1);
            hasError |= Validation.IsNumber(tbMinWait, errorProvider1);
            hasError |= Validation.IsNumberMinMax(tbTimeout, 10, 300, errorProvider1);

            // Account changes only when every check passes.
            if (!hasError)
            {
                Account.Descriptive_Name = tbDescriptiveName.Text;
                Account.Servername = tbServername.Text;
                Account.IP_port = Validation.String_to_Int32_or_zero(tbPort.Text);
                Account.SSLTLS = cbSSLTLS.SelectedIndex;
                Account.Username = tbUsername.Text;
                Account.Password = tbPassword.Text;
                Account.LocalIPAddress = cbLocalIP.SelectedItem.ToString();
                Account.HELOdomain = tbHELOdomain.Text;
                Account.Sender_match = rbAllSenders.Checked ? "*" : tbSenderMask.Text;
                Account.Recipient_match = rbAllRecipients.Checked ? "*" : tbRecipientsMask.Text;
                Account.Sender_replacement = rbSenderReplacement.Checked;
                Account.Sender_name_replacement = tbSenderReplacementName.Text;
                Account.Sender_email_replacement = tbSenderReplacementEmail.Text;
                Account.Override_replacement_if_private = cbReplacement_Private_Exception.Checked;
                Account.Only_replace_FROM_envelope = cbOnly_replace_FROM_envelope.Checked;
                Account.Seconds_between_uses = Validation.String_to_Int32_or_zero(tbMinWait.Text);
                Account.Timeout = Validation.String_to_Int32_or_zero(tbTimeout.Text);

                DialogResult = DialogResult.OK;
                Close();
            }
        }

        /// <summary>
        /// Tests the server settings as they stand in the dialog, without saving them.
        /// </summary>
        private void btnTest_Click(object sender, EventArgs e)
        {
            FormTestSMTPrelay Form = new FormTestSMTPrelay();
            Form.active_SMTP = new MultiSendcon.SMTP_Relay_Account();
            Form.active_SMTP.Descriptive_Name = tbDescriptiveName.Text;
            Form.active_SMTP.Servername = tbServername.Text;
            Form.active_SMTP.IP_port = Validation.String_to_Int32_or_zero(tbPort.Text);
            Form.active_SMTP.SSLTLS = cbSSLTLS.SelectedIndex;
            Form.active_SMTP.Username = tbUsername.Text;
            Form.active_SMTP.Password = tbPassword.Text;
            Form.active_SMTP.LocalIPAddress = cbLocalIP.SelectedItem.ToString();
            Form.active_SMTP.HELOdomain = tbHELOdomain.Text;
            Form.active_SMTP.Timeout = Validation.String_to_Int32_or_zero(tbTimeout.Text);
            Form.defaultFrom = AdminMain.defaultTestFrom;
            Form.defaultTo = AdminMain.defaultTestTo;
            Form.ShowDialog();
            AdminMain.defaultTestFrom = Form.defaultFrom;
            AdminMain.defaultTestTo = Form.defaultTo;
        }

        private void UpdateEmailandName()
        {
            lblSenderReplacement.Text = "\"" + tbSenderReplacementName.Text + "\" <" + tbSenderReplacementEmail.Text + ">";
        }

        #region Dispose
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion Dispose

        #region layout
        private T Put<T>(Control parent, T c, int x, int y, int width, string text) where T : Control
        {
            c.Location = new Point(x, y);
            if (width > 0)
                c.Width = width;
            else
                c.AutoSize = true;
            if (text != null)
                c.Text = text;
            parent.Controls.Add(c);
            return c;
        }

        private TextBox Row(string label, int y, int width)
        {
            Put(this, new Label(), 12, y + 3, 0, label);
            return Put(this, new TextBox(), 130, y, width, null);
        }

        private GroupBox Group(string text, int y, int height, string all, string specific, out RadioButton rbAll, out RadioButton rbSpecific)
        {
            GroupBox g = Put(this, new GroupBox(), 350, y, 360, text);
            g.Height = height;
            rbAll = Put(g, new RadioButton(), 10, 19, 0, all);
            rbSpecific = Put(g, new RadioButton(), 10, 42, 0, specific);
            return g;
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.errorProvider1 = new System.Windows.Forms.ErrorProvider(this.components);
            this.errorProvider1.ContainerControl = this;
            this.SuspendLayout();

            tbDescriptiveName = Row("Descriptive name:", 12, 190);
            tbServername = Row("SMTP server:", 38, 190);
            tbPort = Row("Port:", 64, 60);
            Put(this, new Label(), 12, 93, 0, "Encryption:");
            cbSSLTLS = Put(this, new ComboBox(), 130, 90, 120, null);
            cbSSLTLS.DropDownStyle = ComboBoxStyle.DropDownList;
            cbSSLTLS.Items.AddRange(new object[] { "none", "SSL", "STARTTLS" });
            tbUsername = Row("User name:", 116, 190);
            tbPassword = Row("Password:", 142, 190);
            tbPassword.UseSystemPasswordChar = true;
            Put(this, new Label(), 12, 171, 0, "Local IP address:");
            cbLocalIP = Put(this, new ComboBox(), 130, 168, 150, null);
            cbLocalIP.DropDownStyle = ComboBoxStyle.DropDownList;
            tbHELOdomain = Row("HELO domain:", 194, 190);
            tbMinWait = Row("Wait between uses:", 220, 60);
            Put(this, new Label(), 214, 223, 0, "seconds");
            tbTimeout = Row("Timeout:", 246, 60);
            Put(this, new Label(), 214, 249, 0, "seconds (10 - 300)");

            Group("Senders", 6, 96, "All senders", "Only senders matching:", out rbAllSenders, out rbSpecificSenders);
            tbSenderMask = Put(rbAllSenders.Parent, new TextBox(), 30, 68, 315, null);
            Group("Recipients", 108, 96, "All recipients", "Only recipients matching:", out rbAllRecipients, out rbSpecificRecipients);
            tbRecipientsMask = Put(rbAllRecipients.Parent, new TextBox(), 30, 68, 315, null);
            GroupBox g = Group("Sender replacement", 210, 190, "Do not replace sender", "Replace sender by:", out rbNoSenderReplacement, out rbSenderReplacement);
            Put(g, new Label(), 30, 73, 0, "Name:");
            tbSenderReplacementName = Put(g, new TextBox(), 90, 70, 255, null);
            Put(g, new Label(), 30, 99, 0, "Address:");
            tbSenderReplacementEmail = Put(g, new TextBox(), 90, 96, 255, null);
            lblSenderReplacement = Put(g, new Label(), 90, 121, 255, "");
            cbReplacement_Private_Exception = Put(g, new CheckBox(), 10, 141, 0, "Leave private senders to be replaced later");
            cbOnly_replace_FROM_envelope = Put(g, new CheckBox(), 10, 164, 0, "Replace only the envelope sender (MAIL FROM)");

            btnTest = Put(this, new Button(), 12, 410, 75, "Test...");
            btnOK = Put(this, new Button(), 554, 410, 75, "OK");
            button1 = Put(this, new Button(), 635, 410, 75, "Cancel");
            button1.DialogResult = System.Windows.Forms.DialogResult.Cancel;

            // Each handler goes on both buttons of its pair, so whichever Load changes sets the state.
            EventHandler senders = (s, e) => tbSenderMask.Enabled = rbSpecificSenders.Checked;
            rbAllSenders.CheckedChanged += senders;
            rbSpecificSenders.CheckedChanged += senders;
            EventHandler recipients = (s, e) => tbRecipientsMask.Enabled = rbSpecificRecipients.Checked;
            rbAllRecipients.CheckedChanged += recipients;
            rbSpecificRecipients.CheckedChanged += recipients;
            EventHandler replace = (s, e) =>
                tbSenderReplacementName.Enabled = tbSenderReplacementEmail.Enabled = cbReplacement_Private_Exception.Enabled = cbOnly_replace_FROM_envelope.Enabled = rbSenderReplacement.Checked;
            rbNoSenderReplacement.CheckedChanged += replace;
            rbSenderReplacement.CheckedChanged += replace;
            tbSenderReplacementName.TextChanged += (s, e) => UpdateEmailandName();
            tbSenderReplacementEmail.TextChanged += (s, e) => UpdateEmailandName();
            btnTest.Click += new System.EventHandler(this.btnTest_Click);
            btnOK.Click += new System.EventHandler(this.btnOK_Click);

            this.AcceptButton = this.btnOK;
            this.CancelButton = this.button1;
            this.ClientSize = new System.Drawing.Size(724, 446);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Name = "FormSMTP_Account";
            this.Text = "Relay server account";
            this.Load += new System.EventHandler(this.FormSMTP_Account_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion layout
    }
}
