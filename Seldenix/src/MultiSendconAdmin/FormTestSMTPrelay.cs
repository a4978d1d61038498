/*
 * Sends a single plain-text test message through a Chilkat MailMan that is set up from the chosen
 * account, then shows the answer in a read-only box. Load copies the account description and the
 * two preset addresses into the controls. The Send handler validates both addresses, builds the
 * MIME message on the calling thread and runs the SMTP exchange on a pool thread. The closing
 * handler writes the two boxes back to the public fields. The answer box reports the host that was
 * contacted and the server reply on success, or the first error plus the library's error text on
 * failure.
 */
using System;
using System.Windows.Forms;
using System.Threading.Tasks;
using Seldenix;

namespace MultiSendconAdmin
{
    /// <summary>
    /// Sends one test message through active_SMTP from defaultFrom to defaultTo and shows the
    /// server's answer. The caller sets all three before showing it and reads the two addresses
    /// back afterwards, as they were last entered.
    /// </summary>
    public class FormTestSMTPrelay : System.Windows.Forms.Form
    {
        /// <summary>
        /// Must be assigned before the form loads, because Load and the Send handler read its
        /// members without a null check.
        /// </summary>
        public MultiSendcon.SMTP_Relay_Account active_SMTP;
        /// <summary>
        /// Both start empty and are overwritten on close with the raw, untrimmed box contents.
        /// </summary>
        public string defaultFrom = "";
        public string defaultTo = "";

        public FormTestSMTPrelay()
        {
            InitializeComponent();
        }

        private void FormTestSMTPrelay_Load(object sender, EventArgs e)
        {
            // type_relay selects the label text: a relay shows name, host and port, while direct
            // delivery shows only the name.
            if (active_SMTP.type_relay)
                lblAccount.Text = active_SMTP.Descriptive_Name + ": " + active_SMTP.Servername + ":" + active_SMTP.IP_port.ToString();
            else
                lblAccount.Text = active_SMTP.Descriptive_Name + ": direct delivery to the recipient's mail server";
            tbFrom.Text = defaultFrom;
            tbTo.Text = defaultTo;
        }

        private void FormTestSMTPrelay_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Runs on any close, including the Close button and Esc, so the caller gets the last
            // typed values back even when nothing was sent.
            defaultFrom = tbFrom.Text;
            defaultTo = tbTo.Text;
        }

        private async void btnSend_Click(object sender, EventArgs e)
        {
            errorProvider1.Clear();
            bool hasError = Validation.IsEmail(tbFrom, errorProvider1);
            // The |= keeps the second check running when the first fails, so both boxes get their
            // error mark in one click, whereas || would skip tbTo.
            hasError |= Validation.IsEmail(tbTo, errorProvider1);
            if (hasError)
                return;

            // Validation tested the trimmed text, so the addresses are trimmed the same way before
            // use.
            string from = tbFrom.Text.Trim();
            string to = tbTo.Text.Trim();
            MultiSendcon.SMTP_Relay_Account acc = active_SMTP;
            Chilkat.MailMan mailman = new Chilkat.MailMan();
            Chilkat.Mime email = new Chilkat.Mime();
            email.AddHeaderField("From", from);
            email.AddHeaderField("To", to);
            email.AddHeaderField("Date", Email_Utilities.GetRFC822Date(DateTime.Now));
            email.AddHeaderField("Subject", "MultiSendcon test message");
            email.SetBodyFromPlainText("This test message was sent by MultiSendcon Admin through the account \"" + acc.Descriptive_Name + "\".");

            // The button stays disabled until the answer is shown, so a second click cannot start
            // another send in the meantime.
            btnSend.Enabled = false;
            tbAnswer.Text = "Sending...";
            // MX lookup, connection and the SMTP session block, so they run on a pool thread to
            // keep the dialog responsive, and the result is SendMime's return value.
            bool success = await Task.Run(() =>
            {
                // Same settings as the service uses for the account.
                if (acc.type_relay)
                {
                    mailman.SmtpHost = acc.Servername.Trim();
                    mailman.SmtpPort = acc.IP_port;
                    // An SSLTLS value of 1 selects implicit TLS and 2 selects STARTTLS; any other
                    // value leaves both off, which means plain SMTP.
                    mailman.SmtpSsl = (acc.SSLTLS == 1);
                    mailman.StartTLS = (acc.SSLTLS == 2);
                    mailman.SmtpUsername = acc.Username.Trim();
                    mailman.SmtpPassword = acc.Password.Trim();
                }
                else
                {
                    // For direct delivery the first MX record of the recipient's domain becomes
                    // the host, and when none comes back the domain part of the address itself is
                    // tried.
                    Chilkat.StringArray mxrecords = mailman.MxLookupAll(to);
                    mailman.SmtpHost = (mxrecords != null && mxrecords.Count > 0) ? mxrecords.GetString(0) : Email_Utilities.ExtractDomain(to);
                }
                if (acc.HELOdomain.Trim() != "")
                    mailman.HeloHostname = acc.HELOdomain.Trim();
                // An empty value or the literal "default" leaves the library's own choice of local
                // address in place.
                if (acc.LocalIPAddress != "" && acc.LocalIPAddress != "default")
                    mailman.ClientIpAddress = acc.LocalIPAddress;
                mailman.ReadTimeout = acc.Timeout;
                return mailman.SendMime(from, to, email.GetMime());
            });

            // SmtpHost names the host actually contacted, which for direct delivery is the MX
            // result rather than anything the user typed.
            if (success)
                tbAnswer.Text = "Test message sent to " + mailman.SmtpHost + ". Server answer:\r\n" + Chilkat_Utilities.get_smtp_answer_from_mailman(mailman);
            else
                tbAnswer.Text = "Test message NOT sent via " + mailman.SmtpHost + ". Server answer:\r\n" + Chilkat_Utilities.get_smtp_first_error_in_answers_from_mailman(mailman)
                    + "\r\n\r\n" + mailman.LastErrorText;
            btnSend.Enabled = true;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.errorProvider1 = new System.Windows.Forms.ErrorProvider(this.components);
            this.lblAccount = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.tbFrom = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.tbTo = new System.Windows.Forms.TextBox();
            this.btnSend = new System.Windows.Forms.Button();
            this.tbAnswer = new System.Windows.Forms.TextBox();
            this.button1 = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).BeginInit();
            this.SuspendLayout();
            // 
            // errorProvider1
            // 
            this.errorProvider1.ContainerControl = this;
            // 
            // lblAccount
            // 
            this.lblAccount.Location = new System.Drawing.Point(12, 12);
            this.lblAccount.Name = "lblAccount";
            this.lblAccount.Size = new System.Drawing.Size(440, 16);
            this.lblAccount.TabIndex = 0;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 41);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(32, 13);
            this.label1.TabIndex = 1;
            this.label1.Text = "From:";
            // 
            // tbFrom
            // 
            this.tbFrom.Location = new System.Drawing.Point(60, 38);
            this.tbFrom.Name = "tbFrom";
            this.tbFrom.Size = new System.Drawing.Size(280, 20);
            this.tbFrom.TabIndex = 2;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(12, 67);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(20, 13);
            this.label2.TabIndex = 3;
            this.label2.Text = "To:";
            // 
            // tbTo
            // 
            this.tbTo.Location = new System.Drawing.Point(60, 64);
            this.tbTo.Name = "tbTo";
            this.tbTo.Size = new System.Drawing.Size(280, 20);
            this.tbTo.TabIndex = 4;
            // 
            // btnSend
            // 
            this.btnSend.Location = new System.Drawing.Point(365, 62);
            this.btnSend.Name = "btnSend";
            this.btnSend.Size = new System.Drawing.Size(87, 23);
            this.btnSend.TabIndex = 5;
            this.btnSend.Text = "Send test";
            this.btnSend.UseVisualStyleBackColor = true;
            this.btnSend.Click += new System.EventHandler(this.btnSend_Click);
            // 
            // tbAnswer
            // 
            this.tbAnswer.Location = new System.Drawing.Point(12, 96);
            this.tbAnswer.Multiline = true;
            this.tbAnswer.Name = "tbAnswer";
            this.tbAnswer.ReadOnly = true;
            this.tbAnswer.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.tbAnswer.Size = new System.Drawing.Size(440, 120);
            this.tbAnswer.TabIndex = 6;
            // 
            // button1
            // 
            this.button1.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.button1.Location = new System.Drawing.Point(377, 226);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(75, 23);
            this.button1.TabIndex = 7;
            this.button1.Text = "Close";
            this.button1.UseVisualStyleBackColor = true;
            // 
            // FormTestSMTPrelay
            // 
            this.AcceptButton = this.btnSend;
            this.CancelButton = this.button1;
            this.ClientSize = new System.Drawing.Size(464, 261);
            this.Controls.Add(this.lblAccount);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.tbFrom);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.tbTo);
            this.Controls.Add(this.btnSend);
            this.Controls.Add(this.tbAnswer);
            this.Controls.Add(this.button1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormTestSMTPrelay";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Test SMTP account";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormTestSMTPrelay_FormClosing);
            this.Load += new System.EventHandler(this.FormTestSMTPrelay_Load);
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion Windows Form Designer generated code

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ErrorProvider errorProvider1;
        private System.Windows.Forms.Label lblAccount;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox tbFrom;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox tbTo;
        private System.Windows.Forms.Button btnSend;
        private System.Windows.Forms.TextBox tbAnswer;
        private System.Windows.Forms.Button button1;
    }
}
