/*
 * Edits one SMTP_Relay_Account as a non-relay account: Load copies its fields into the controls,
 * OK checks the input and writes the fields back into the same object, and Test hands a temporary
 * copy to FormTestSMTPrelay. The caller must set Account before showing the form, because Load
 * reads it at once, and must set Accountslist before OK is clicked with a name entered. The
 * sender, recipient and replacement groups are filled but hidden. On save, the values those groups
 * would hold are fixed to match-all and no replacement. Cancel relies on button1's
 * DialogResult.Cancel, so Account is only changed when OK passes validation.
 */
using System;
using System.Windows.Forms;
using System.Net;
using Seldenix;

namespace MultiSendconAdmin
{
    public class FormSMTP_Account_dns : System.Windows.Forms.Form
    {
        /// <summary>
        /// Edited in place: OK writes into this same object, so the caller sees the new values
        /// without any copy being returned.
        /// </summary>
        public MultiSendcon.SMTP_Relay_Account Account;
        /// <summary>
        /// Names that the descriptive name must not equal; any entry with an equal name (== is
        /// case-sensitive) blocks saving.
        /// </summary>
        public System.Collections.Generic.List<MultiSendcon.SMTP_Relay_Account> Accountslist;
        /// <summary>
        /// Reset at the start of each OK click and set by any failing check, so one bad field is
        /// enough to keep the dialog open.
        /// </summary>
        bool hasError;

        #region designer
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ComboBox cbLocalIP;
        private System.Windows.Forms.HelpProvider helpProvider1;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.ErrorProvider errorProvider1;
        private System.Windows.Forms.Button btnTest;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.TextBox tbDescriptiveName;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox tbHELOdomain;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.GroupBox groupReplace;
        private System.Windows.Forms.Label lblSenderReplacement;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.TextBox tbSenderReplacementEmail;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.RadioButton rbSenderReplacement;
        private System.Windows.Forms.RadioButton rbNoSenderReplacement;
        private System.Windows.Forms.TextBox tbSenderReplacementName;
        private System.Windows.Forms.GroupBox groupRecipient;
        private System.Windows.Forms.RadioButton rbSpecificRecipients;
        private System.Windows.Forms.RadioButton rbAllRecipients;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.TextBox tbRecipientsMask;
        private System.Windows.Forms.GroupBox groupSender;
        private System.Windows.Forms.RadioButton rbSpecificSenders;
        private System.Windows.Forms.RadioButton rbAllSenders;
        private System.Windows.Forms.Label lblSenderMask2;
        private System.Windows.Forms.TextBox tbSenderMask;
        private System.Windows.Forms.CheckBox cbReplacement_Private_Exception;
        private System.Windows.Forms.Label label15;
        private System.Windows.Forms.TextBox tbMinWait;
        private System.Windows.Forms.Label label14;
        private System.Windows.Forms.CheckBox cbStartTLS;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label13;
        private System.Windows.Forms.TextBox tbTimeout;
        private System.Windows.Forms.Label label16;
        #endregion designer

        /// <summary>
        /// Only builds the controls; Account and Accountslist are assigned afterwards, before the
        /// form loads.
        /// </summary>
        public FormSMTP_Account_dns()
        {
            InitializeComponent();
        }

        private void FormSMTP_Account_dns_Load(object sender, EventArgs e)
        {
            tbDescriptiveName.Text = Account.Descriptive_Name;
            // "default" sits at index 0, so it is the fallback when the stored address is not
            // found below.
            cbLocalIP.Items.Add("default");
            IPAddress[] localIPs = System.Net.Dns.GetHostEntry(Dns.GetHostName()).AddressList; // get network card's IP addresses
            // Host addresses come from a DNS lookup of the local host name; the AddressFamily enum
            // name is compared as text, so IPv6 addresses are skipped.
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
            groupSender.Visible = false; // addresses to replace, etc are not used
            groupRecipient.Visible = false;
            groupReplace.Visible = false;
            tbSenderMask.Text = Account.Sender_match;
            // "*" is the match-all value; anything else shows as a specific mask.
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

            tbMinWait.Text = Account.Seconds_between_uses.ToString();
            // Any nonzero SSLTLS shows as checked, and OK writes back 1, so a stored 2 is saved as
            // 1.
            cbStartTLS.Checked = Account.SSLTLS != 0;
            tbTimeout.Text = Account.Timeout.ToString();
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // Clears marks left by a previous failed attempt before the checks run again.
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
                // Each account in the list is compared, so the caller decides by what it puts in
                // the list which names count as taken.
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

            // Each |= keeps any earlier error; a true result from a check marks this field as
            // failing. The timeout must lie between 10 and 300.
            hasError |= Validation.IsNumber(tbMinWait, errorProvider1);
            hasError |= Validation.IsNumberMinMax(tbTimeout, 10, 300, errorProvider1);

            if (!hasError)
            {
                Account.Descriptive_Name = tbDescriptiveName.Text;
                // SelectedItem is not null here because Load always selects at least index 0.
                Account.LocalIPAddress = cbLocalIP.SelectedItem.ToString();

                // These values are fixed on every save, whatever the hidden controls show, so this
                // dialog always produces a match-all account without sender replacement.
                Account.type_relay = false;
                Account.HELOdomain = tbHELOdomain.Text;
                Account.Sender_match = "*";
                Account.Recipient_match = "*";
                Account.Sender_replacement = false;
                Account.Override_replacement_if_private = false;

                // Parsed only after the numeric checks above have passed.
                Account.Seconds_between_uses = Validation.String_to_Int32_or_zero(tbMinWait.Text);
                Account.SSLTLS = cbStartTLS.Checked ? 1 : 0;
                Account.Timeout = Validation.String_to_Int32_or_zero(tbTimeout.Text);

                // Setting DialogResult lets a ShowDialog caller tell a save apart from a cancel;
                // Close then ends the modal loop.
                DialogResult = DialogResult.OK;
                Close();
            }
        }

        /// <summary>
        /// Sends nothing from this form itself; it builds a fresh account with only the fields the
        /// test form is given, so unsaved edits here are tested without touching Account.
        /// </summary>
        private void btnTest_Click(object sender, EventArgs e)
        {
            FormTestSMTPrelay Form = new FormTestSMTPrelay();
            Form.active_SMTP = new MultiSendcon.SMTP_Relay_Account();
            Form.active_SMTP.Descriptive_Name = tbDescriptiveName.Text;
            // Reads the hidden sender mask box, which still holds the account's stored
            // Sender_match from Load.
            Form.active_SMTP.Sender_match = tbSenderMask.Text;
            Form.active_SMTP.LocalIPAddress = cbLocalIP.SelectedItem.ToString();
            Form.active_SMTP.type_relay = false;
            Form.defaultFrom = AdminMain.defaultTestFrom;
            Form.defaultTo = AdminMain.defaultTestTo;
            Form.ShowDialog();
            // Copies the addresses back into AdminMain's static fields so that the next test
            // dialog, from any form, starts with them.
            AdminMain.defaultTestFrom = Form.defaultFrom;
            AdminMain.defaultTestTo = Form.defaultTo;
            // A form shown with ShowDialog is not disposed when it closes, so it is released here.
            Form.Dispose();
        }

        /// <summary>
        /// Each radio pair has two handlers; a switch fires both, and each sets the same enabled
        /// state from its own button.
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
        }

        private void rbSenderReplacement_CheckedChanged(object sender, EventArgs e)
        {
            tbSenderReplacementName.Enabled = rbSenderReplacement.Checked;
            tbSenderReplacementEmail.Enabled = rbSenderReplacement.Checked;
        }

        private void tbSenderReplacementName_TextChanged(object sender, EventArgs e)
        {
            UpdateEmailandName();
        }

        private void tbSenderReplacementEmail_TextChanged(object sender, EventArgs e)
        {
            UpdateEmailandName();
        }

        private void UpdateEmailandName()
        {
            lblSenderReplacement.Text = "\"" + tbSenderReplacementName.Text + "\" <" + tbSenderReplacementEmail.Text + ">";
        }

        #region Dispose
        /// <summary>
        /// Disposes the designer container, which owns the error provider and tooltip, before the
        /// base form releases its controls.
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormSMTP_Account_dns));
            this.cbLocalIP = new System.Windows.Forms.ComboBox();
            this.label7 = new System.Windows.Forms.Label();
            this.errorProvider1 = new System.Windows.Forms.ErrorProvider(this.components);
            this.tbDescriptiveName = new System.Windows.Forms.TextBox();
            this.btnTest = new System.Windows.Forms.Button();
            this.tbHELOdomain = new System.Windows.Forms.TextBox();
            this.label9 = new System.Windows.Forms.Label();
            this.button1 = new System.Windows.Forms.Button();
            this.btnOK = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.tbSenderReplacementEmail = new System.Windows.Forms.TextBox();
            this.tbSenderReplacementName = new System.Windows.Forms.TextBox();
            this.tbRecipientsMask = new System.Windows.Forms.TextBox();
            this.tbSenderMask = new System.Windows.Forms.TextBox();
            this.groupReplace = new System.Windows.Forms.GroupBox();
            this.cbReplacement_Private_Exception = new System.Windows.Forms.CheckBox();
            this.lblSenderReplacement = new System.Windows.Forms.Label();
            this.label12 = new System.Windows.Forms.Label();
            this.label11 = new System.Windows.Forms.Label();
            this.rbSenderReplacement = new System.Windows.Forms.RadioButton();
            this.rbNoSenderReplacement = new System.Windows.Forms.RadioButton();
            this.groupRecipient = new System.Windows.Forms.GroupBox();
            this.rbSpecificRecipients = new System.Windows.Forms.RadioButton();
            this.rbAllRecipients = new System.Windows.Forms.RadioButton();
            this.label5 = new System.Windows.Forms.Label();
            this.groupSender = new System.Windows.Forms.GroupBox();
            this.rbSpecificSenders = new System.Windows.Forms.RadioButton();
            this.rbAllSenders = new System.Windows.Forms.RadioButton();
            this.lblSenderMask2 = new System.Windows.Forms.Label();
            this.tbMinWait = new System.Windows.Forms.TextBox();
            this.label15 = new System.Windows.Forms.Label();
            this.label14 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.cbStartTLS = new System.Windows.Forms.CheckBox();
            this.tbTimeout = new System.Windows.Forms.TextBox();
            this.label13 = new System.Windows.Forms.Label();
            this.label16 = new System.Windows.Forms.Label();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.helpProvider1 = new System.Windows.Forms.HelpProvider();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).BeginInit();
            this.groupReplace.SuspendLayout();
            this.groupRecipient.SuspendLayout();
            this.groupSender.SuspendLayout();
            this.SuspendLayout();
            // 
            // cbLocalIP
            // 
            this.cbLocalIP.FormattingEnabled = true;
            this.helpProvider1.SetHelpString(this.cbLocalIP, resources.GetString("cbLocalIP.HelpString"));
            resources.ApplyResources(this.cbLocalIP, "cbLocalIP");
            this.cbLocalIP.Name = "cbLocalIP";
            this.helpProvider1.SetShowHelp(this.cbLocalIP, ((bool)(resources.GetObject("cbLocalIP.ShowHelp"))));
            this.toolTip1.SetToolTip(this.cbLocalIP, resources.GetString("cbLocalIP.ToolTip"));
            // 
            // label7
            // 
            resources.ApplyResources(this.label7, "label7");
            this.label7.Name = "label7";
            this.helpProvider1.SetShowHelp(this.label7, ((bool)(resources.GetObject("label7.ShowHelp"))));
            // 
            // errorProvider1
            // 
            this.errorProvider1.ContainerControl = this;
            // 
            // tbDescriptiveName
            // 
            this.helpProvider1.SetHelpKeyword(this.tbDescriptiveName, resources.GetString("tbDescriptiveName.HelpKeyword"));
            this.helpProvider1.SetHelpString(this.tbDescriptiveName, resources.GetString("tbDescriptiveName.HelpString"));
            resources.ApplyResources(this.tbDescriptiveName, "tbDescriptiveName");
            this.tbDescriptiveName.Name = "tbDescriptiveName";
            this.helpProvider1.SetShowHelp(this.tbDescriptiveName, ((bool)(resources.GetObject("tbDescriptiveName.ShowHelp"))));
            this.toolTip1.SetToolTip(this.tbDescriptiveName, resources.GetString("tbDescriptiveName.ToolTip"));
            // 
            // btnTest
            // 
            this.helpProvider1.SetHelpString(this.btnTest, resources.GetString("btnTest.HelpString"));
            resources.ApplyResources(this.btnTest, "btnTest");
            this.btnTest.Name = "btnTest";
            this.helpProvider1.SetShowHelp(this.btnTest, ((bool)(resources.GetObject("btnTest.ShowHelp"))));
            this.toolTip1.SetToolTip(this.btnTest, resources.GetString("btnTest.ToolTip"));
            this.btnTest.UseVisualStyleBackColor = true;
            this.btnTest.Click += new System.EventHandler(this.btnTest_Click);
            // 
            // tbHELOdomain
            // 
            this.helpProvider1.SetHelpString(this.tbHELOdomain, resources.GetString("tbHELOdomain.HelpString"));
            resources.ApplyResources(this.tbHELOdomain, "tbHELOdomain");
            this.tbHELOdomain.Name = "tbHELOdomain";
            this.helpProvider1.SetShowHelp(this.tbHELOdomain, ((bool)(resources.GetObject("tbHELOdomain.ShowHelp"))));
            this.toolTip1.SetToolTip(this.tbHELOdomain, resources.GetString("tbHELOdomain.ToolTip"));
            // 
            // label9
            // 
            resources.ApplyResources(this.label9, "label9");
            this.label9.Name = "label9";
            this.helpProvider1.SetShowHelp(this.label9, ((bool)(resources.GetObject("label9.ShowHelp"))));
            // 
            // button1
            // 
            this.button1.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.button1, "button1");
            this.button1.Name = "button1";
            this.helpProvider1.SetShowHelp(this.button1, ((bool)(resources.GetObject("button1.ShowHelp"))));
            this.button1.UseVisualStyleBackColor = true;
            // 
            // btnOK
            // 
            resources.ApplyResources(this.btnOK, "btnOK");
            this.btnOK.Name = "btnOK";
            this.helpProvider1.SetShowHelp(this.btnOK, ((bool)(resources.GetObject("btnOK.ShowHelp"))));
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            this.helpProvider1.SetShowHelp(this.label1, ((bool)(resources.GetObject("label1.ShowHelp"))));
            // 
            // tbSenderReplacementEmail
            // 
            this.helpProvider1.SetHelpString(this.tbSenderReplacementEmail, resources.GetString("tbSenderReplacementEmail.HelpString"));
            resources.ApplyResources(this.tbSenderReplacementEmail, "tbSenderReplacementEmail");
            this.tbSenderReplacementEmail.Name = "tbSenderReplacementEmail";
            this.helpProvider1.SetShowHelp(this.tbSenderReplacementEmail, ((bool)(resources.GetObject("tbSenderReplacementEmail.ShowHelp"))));
            this.toolTip1.SetToolTip(this.tbSenderReplacementEmail, resources.GetString("tbSenderReplacementEmail.ToolTip"));
            this.tbSenderReplacementEmail.TextChanged += new System.EventHandler(this.tbSenderReplacementEmail_TextChanged);
            // 
            // tbSenderReplacementName
            // 
            this.helpProvider1.SetHelpString(this.tbSenderReplacementName, resources.GetString("tbSenderReplacementName.HelpString"));
            resources.ApplyResources(this.tbSenderReplacementName, "tbSenderReplacementName");
            this.tbSenderReplacementName.Name = "tbSenderReplacementName";
            this.helpProvider1.SetShowHelp(this.tbSenderReplacementName, ((bool)(resources.GetObject("tbSenderReplacementName.ShowHelp"))));
            this.toolTip1.SetToolTip(this.tbSenderReplacementName, resources.GetString("tbSenderReplacementName.ToolTip"));
            this.tbSenderReplacementName.TextChanged += new System.EventHandler(this.tbSenderReplacementName_TextChanged);
            // 
            // tbRecipientsMask
            // 
            this.helpProvider1.SetHelpString(this.tbRecipientsMask, resources.GetString("tbRecipientsMask.HelpString"));
            resources.ApplyResources(this.tbRecipientsMask, "tbRecipientsMask");
            this.tbRecipientsMask.Name = "tbRecipientsMask";
            this.helpProvider1.SetShowHelp(this.tbRecipientsMask, ((bool)(resources.GetObject("tbRecipientsMask.ShowHelp"))));
            this.toolTip1.SetToolTip(this.tbRecipientsMask, resources.GetString("tbRecipientsMask.ToolTip"));
            // 
            // tbSenderMask
            // 
            this.helpProvider1.SetHelpString(this.tbSenderMask, resources.GetString("tbSenderMask.HelpString"));
            resources.ApplyResources(this.tbSenderMask, "tbSenderMask");
            this.tbSenderMask.Name = "tbSenderMask";
            this.helpProvider1.SetShowHelp(this.tbSenderMask, ((bool)(resources.GetObject("tbSenderMask.ShowHelp"))));
            this.toolTip1.SetToolTip(this.tbSenderMask, resources.GetString("tbSenderMask.ToolTip"));
            // 
            // groupReplace
            // 
            this.groupReplace.Controls.Add(this.cbReplacement_Private_Exception);
            this.groupReplace.Controls.Add(this.lblSenderReplacement);
            this.groupReplace.Controls.Add(this.label12);
            this.groupReplace.Controls.Add(this.tbSenderReplacementEmail);
            this.groupReplace.Controls.Add(this.label11);
            this.groupReplace.Controls.Add(this.rbSenderReplacement);
            this.groupReplace.Controls.Add(this.rbNoSenderReplacement);
            this.groupReplace.Controls.Add(this.tbSenderReplacementName);
            resources.ApplyResources(this.groupReplace, "groupReplace");
            this.groupReplace.Name = "groupReplace";
            this.helpProvider1.SetShowHelp(this.groupReplace, ((bool)(resources.GetObject("groupReplace.ShowHelp"))));
            this.groupReplace.TabStop = false;
            // 
            // cbReplacement_Private_Exception
            // 
            resources.ApplyResources(this.cbReplacement_Private_Exception, "cbReplacement_Private_Exception");
            this.cbReplacement_Private_Exception.Name = "cbReplacement_Private_Exception";
            this.helpProvider1.SetShowHelp(this.cbReplacement_Private_Exception, ((bool)(resources.GetObject("cbReplacement_Private_Exception.ShowHelp"))));
            this.cbReplacement_Private_Exception.UseVisualStyleBackColor = true;
            // 
            // lblSenderReplacement
            // 
            resources.ApplyResources(this.lblSenderReplacement, "lblSenderReplacement");
            this.lblSenderReplacement.Name = "lblSenderReplacement";
            this.helpProvider1.SetShowHelp(this.lblSenderReplacement, ((bool)(resources.GetObject("lblSenderReplacement.ShowHelp"))));
            // 
            // label12
            // 
            resources.ApplyResources(this.label12, "label12");
            this.label12.Name = "label12";
            this.helpProvider1.SetShowHelp(this.label12, ((bool)(resources.GetObject("label12.ShowHelp"))));
            // 
            // label11
            // 
            resources.ApplyResources(this.label11, "label11");
            this.label11.Name = "label11";
            this.helpProvider1.SetShowHelp(this.label11, ((bool)(resources.GetObject("label11.ShowHelp"))));
            // 
            // rbSenderReplacement
            // 
            resources.ApplyResources(this.rbSenderReplacement, "rbSenderReplacement");
            this.rbSenderReplacement.Name = "rbSenderReplacement";
            this.helpProvider1.SetShowHelp(this.rbSenderReplacement, ((bool)(resources.GetObject("rbSenderReplacement.ShowHelp"))));
            this.rbSenderReplacement.TabStop = true;
            this.toolTip1.SetToolTip(this.rbSenderReplacement, resources.GetString("rbSenderReplacement.ToolTip"));
            this.rbSenderReplacement.UseVisualStyleBackColor = true;
            this.rbSenderReplacement.CheckedChanged += new System.EventHandler(this.rbSenderReplacement_CheckedChanged);
            // 
            // rbNoSenderReplacement
            // 
            resources.ApplyResources(this.rbNoSenderReplacement, "rbNoSenderReplacement");
            this.rbNoSenderReplacement.Name = "rbNoSenderReplacement";
            this.helpProvider1.SetShowHelp(this.rbNoSenderReplacement, ((bool)(resources.GetObject("rbNoSenderReplacement.ShowHelp"))));
            this.rbNoSenderReplacement.TabStop = true;
            this.toolTip1.SetToolTip(this.rbNoSenderReplacement, resources.GetString("rbNoSenderReplacement.ToolTip"));
            this.rbNoSenderReplacement.UseVisualStyleBackColor = true;
            this.rbNoSenderReplacement.CheckedChanged += new System.EventHandler(this.rbNoSenderReplacement_CheckedChanged);
            // 
            // groupRecipient
            // 
            this.groupRecipient.Controls.Add(this.rbSpecificRecipients);
            this.groupRecipient.Controls.Add(this.rbAllRecipients);
            this.groupRecipient.Controls.Add(this.label5);
            this.groupRecipient.Controls.Add(this.tbRecipientsMask);
            resources.ApplyResources(this.groupRecipient, "groupRecipient");
            this.groupRecipient.Name = "groupRecipient";
            this.helpProvider1.SetShowHelp(this.groupRecipient, ((bool)(resources.GetObject("groupRecipient.ShowHelp"))));
            this.groupRecipient.TabStop = false;
            // 
            // rbSpecificRecipients
            // 
            resources.ApplyResources(this.rbSpecificRecipients, "rbSpecificRecipients");
            this.rbSpecificRecipients.Name = "rbSpecificRecipients";
            this.helpProvider1.SetShowHelp(this.rbSpecificRecipients, ((bool)(resources.GetObject("rbSpecificRecipients.ShowHelp"))));
            this.rbSpecificRecipients.TabStop = true;
            this.toolTip1.SetToolTip(this.rbSpecificRecipients, resources.GetString("rbSpecificRecipients.ToolTip"));
            this.rbSpecificRecipients.UseVisualStyleBackColor = true;
            this.rbSpecificRecipients.CheckedChanged += new System.EventHandler(this.rbSpecificRecipients_CheckedChanged);
            // 
            // rbAllRecipients
            // 
            resources.ApplyResources(this.rbAllRecipients, "rbAllRecipients");
            this.rbAllRecipients.Name = "rbAllRecipients";
            this.helpProvider1.SetShowHelp(this.rbAllRecipients, ((bool)(resources.GetObject("rbAllRecipients.ShowHelp"))));
            this.rbAllRecipients.TabStop = true;
            this.toolTip1.SetToolTip(this.rbAllRecipients, resources.GetString("rbAllRecipients.ToolTip"));
            this.rbAllRecipients.UseVisualStyleBackColor = true;
            this.rbAllRecipients.CheckedChanged += new System.EventHandler(this.rbAllRecipients_CheckedChanged);
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            this.helpProvider1.SetShowHelp(this.label5, ((bool)(resources.GetObject("label5.ShowHelp"))));
            // 
            // groupSender
            // 
            this.groupSender.Controls.Add(this.rbSpecificSenders);
            this.groupSender.Controls.Add(this.rbAllSenders);
            this.groupSender.Controls.Add(this.lblSenderMask2);
            this.groupSender.Controls.Add(this.tbSenderMask);
            resources.ApplyResources(this.groupSender, "groupSender");
            this.groupSender.Name = "groupSender";
            this.helpProvider1.SetShowHelp(this.groupSender, ((bool)(resources.GetObject("groupSender.ShowHelp"))));
            this.groupSender.TabStop = false;
            // 
            // rbSpecificSenders
            // 
            resources.ApplyResources(this.rbSpecificSenders, "rbSpecificSenders");
            this.rbSpecificSenders.Name = "rbSpecificSenders";
            this.helpProvider1.SetShowHelp(this.rbSpecificSenders, ((bool)(resources.GetObject("rbSpecificSenders.ShowHelp"))));
            this.rbSpecificSenders.TabStop = true;
            this.toolTip1.SetToolTip(this.rbSpecificSenders, resources.GetString("rbSpecificSenders.ToolTip"));
            this.rbSpecificSenders.UseVisualStyleBackColor = true;
            this.rbSpecificSenders.CheckedChanged += new System.EventHandler(this.rbSpecificSenders_CheckedChanged);
            // 
            // rbAllSenders
            // 
            resources.ApplyResources(this.rbAllSenders, "rbAllSenders");
            this.rbAllSenders.Name = "rbAllSenders";
            this.helpProvider1.SetShowHelp(this.rbAllSenders, ((bool)(resources.GetObject("rbAllSenders.ShowHelp"))));
            this.rbAllSenders.TabStop = true;
            this.toolTip1.SetToolTip(this.rbAllSenders, resources.GetString("rbAllSenders.ToolTip"));
            this.rbAllSenders.UseVisualStyleBackColor = true;
            this.rbAllSenders.CheckedChanged += new System.EventHandler(this.rbAllSenders_CheckedChanged);
            // 
            // lblSenderMask2
            // 
            resources.ApplyResources(this.lblSenderMask2, "lblSenderMask2");
            this.lblSenderMask2.Name = "lblSenderMask2";
            this.helpProvider1.SetShowHelp(this.lblSenderMask2, ((bool)(resources.GetObject("lblSenderMask2.ShowHelp"))));
            // 
            // tbMinWait
            // 
            this.helpProvider1.SetHelpString(this.tbMinWait, resources.GetString("tbMinWait.HelpString"));
            resources.ApplyResources(this.tbMinWait, "tbMinWait");
            this.tbMinWait.Name = "tbMinWait";
            this.helpProvider1.SetShowHelp(this.tbMinWait, ((bool)(resources.GetObject("tbMinWait.ShowHelp"))));
            this.toolTip1.SetToolTip(this.tbMinWait, resources.GetString("tbMinWait.ToolTip"));
            // 
            // label15
            // 
            resources.ApplyResources(this.label15, "label15");
            this.label15.Name = "label15";
            this.helpProvider1.SetShowHelp(this.label15, ((bool)(resources.GetObject("label15.ShowHelp"))));
            // 
            // label14
            // 
            resources.ApplyResources(this.label14, "label14");
            this.label14.Name = "label14";
            this.helpProvider1.SetShowHelp(this.label14, ((bool)(resources.GetObject("label14.ShowHelp"))));
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            this.helpProvider1.SetShowHelp(this.label2, ((bool)(resources.GetObject("label2.ShowHelp"))));
            // 
            // cbStartTLS
            // 
            resources.ApplyResources(this.cbStartTLS, "cbStartTLS");
            this.helpProvider1.SetHelpString(this.cbStartTLS, resources.GetString("cbStartTLS.HelpString"));
            this.cbStartTLS.Name = "cbStartTLS";
            this.helpProvider1.SetShowHelp(this.cbStartTLS, ((bool)(resources.GetObject("cbStartTLS.ShowHelp"))));
            this.toolTip1.SetToolTip(this.cbStartTLS, resources.GetString("cbStartTLS.ToolTip"));
            this.cbStartTLS.UseVisualStyleBackColor = true;
            // 
            // tbTimeout
            // 
            this.helpProvider1.SetHelpString(this.tbTimeout, resources.GetString("tbTimeout.HelpString"));
            resources.ApplyResources(this.tbTimeout, "tbTimeout");
            this.tbTimeout.Name = "tbTimeout";
            this.helpProvider1.SetShowHelp(this.tbTimeout, ((bool)(resources.GetObject("tbTimeout.ShowHelp"))));
            this.toolTip1.SetToolTip(this.tbTimeout, resources.GetString("tbTimeout.ToolTip"));
            // 
            // label13
            // 
            resources.ApplyResources(this.label13, "label13");
            this.label13.Name = "label13";
            this.helpProvider1.SetShowHelp(this.label13, ((bool)(resources.GetObject("label13.ShowHelp"))));
            // 
            // label16
            // 
            resources.ApplyResources(this.label16, "label16");
            this.label16.Name = "label16";
            this.helpProvider1.SetShowHelp(this.label16, ((bool)(resources.GetObject("label16.ShowHelp"))));
            // 
            // helpProvider1
            // 
            resources.ApplyResources(this.helpProvider1, "helpProvider1");
            // 
            // FormSMTP_Account_dns
            // 
            this.AcceptButton = this.btnOK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.label13);
            this.Controls.Add(this.tbTimeout);
            this.Controls.Add(this.label16);
            this.Controls.Add(this.cbStartTLS);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label15);
            this.Controls.Add(this.tbMinWait);
            this.Controls.Add(this.label14);
            this.Controls.Add(this.groupReplace);
            this.Controls.Add(this.groupRecipient);
            this.Controls.Add(this.groupSender);
            this.Controls.Add(this.tbHELOdomain);
            this.Controls.Add(this.label9);
            this.Controls.Add(this.cbLocalIP);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.btnTest);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.tbDescriptiveName);
            this.Controls.Add(this.label1);
            this.HelpButton = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormSMTP_Account_dns";
            this.helpProvider1.SetShowHelp(this, ((bool)(resources.GetObject("$this.ShowHelp"))));
            this.Load += new System.EventHandler(this.FormSMTP_Account_dns_Load);
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).EndInit();
            this.groupReplace.ResumeLayout(false);
            this.groupReplace.PerformLayout();
            this.groupRecipient.ResumeLayout(false);
            this.groupRecipient.PerformLayout();
            this.groupSender.ResumeLayout(false);
            this.groupSender.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion Windows Form Designer generated code        
    }
}
