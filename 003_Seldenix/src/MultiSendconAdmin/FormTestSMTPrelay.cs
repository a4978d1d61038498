using System;
using System.Drawing;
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
        public MultiSendcon.SMTP_Relay_Account active_SMTP;
        public string defaultFrom = "";
        public string defaultTo = "";

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ErrorProvider errorProvider1;
        private System.Windows.Forms.Label lblAccount;
        private System.Windows.Forms.TextBox tbFrom, tbTo, tbAnswer;
        private System.Windows.Forms.Button btnSend, button1;

        public FormTestSMTPrelay()
        {
            InitializeComponent();
        }

        private void FormTestSMTPrelay_Load(object sender, EventArgs e)
        {
            if (active_SMTP.type_relay)
                lblAccount.Text = active_SMTP.Descriptive_Name + ": " + active_SMTP.Servername + ":" + active_SMTP.IP_port.ToString();
            else
                lblAccount.Text = active_SMTP.Descriptive_Name + ": direct delivery to the recipient's mail server";
            tbFrom.Text = defaultFrom;
            tbTo.Text = defaultTo;
        }

        private void FormTestSMTPrelay_FormClosing(object sender, FormClosingEventArgs e)
        {
            defaultFrom = tbFrom.Text;
            defaultTo = tbTo.Text;
        }

        private async void btnSend_Click(object sender, EventArgs e)
        {
            errorProvider1.Clear();
            bool hasError = Validation.IsEmail(tbFrom, errorProvider1);
            hasError |= Validation.IsEmail(tbTo, errorProvider1);
            if (hasError)
                return;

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

            btnSend.Enabled = false;
            tbAnswer.Text = "Sending...";
            bool success = await Task.Run(() =>
            {
                // Same settings as the service uses for the account.
                if (acc.type_relay)
                {
                    mailman.SmtpHost = acc.Servername.Trim();
                    mailman.SmtpPort = acc.IP_port;
                    mailman.SmtpSsl = (acc.SSLTLS == 1);
                    mailman.StartTLS = (acc.SSLTLS == 2);
                    mailman.SmtpUsername = acc.Username.Trim();
                    mailman.SmtpPassword = acc.Password.Trim();
                }
                else
                {
                    Chilkat.StringArray mxrecords = mailman.MxLookupAll(to);
                    mailman.SmtpHost = (mxrecords != null && mxrecords.Count > 0) ? mxrecords.GetString(0) : Email_Utilities.ExtractDomain(to);
                }
                if (acc.HELOdomain.Trim() != "")
                    mailman.HeloHostname = acc.HELOdomain.Trim();
                if (acc.LocalIPAddress != "" && acc.LocalIPAddress != "default")
                    mailman.ClientIpAddress = acc.LocalIPAddress;
                mailman.ReadTimeout = acc.Timeout;
                return mailman.SendMime(from, to, email.GetMime());
            });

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

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.errorProvider1 = new System.Windows.Forms.ErrorProvider(this.components);
            this.errorProvider1.ContainerControl = this;
            this.lblAccount = new Label { Location = new Point(12, 12), Size = new Size(440, 16) };
            Label label1 = new Label { Location = new Point(12, 41), AutoSize = true, Text = "From:" };
            this.tbFrom = new TextBox { Location = new Point(60, 38), Width = 280 };
            Label label2 = new Label { Location = new Point(12, 67), AutoSize = true, Text = "To:" };
            this.tbTo = new TextBox { Location = new Point(60, 64), Width = 280 };
            this.btnSend = new Button { Location = new Point(365, 62), Size = new Size(87, 23), Text = "Send test" };
            this.tbAnswer = new TextBox { Location = new Point(12, 96), Size = new Size(440, 120), Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Vertical };
            this.button1 = new Button { Location = new Point(377, 226), Text = "Close", DialogResult = System.Windows.Forms.DialogResult.Cancel };
            this.btnSend.Click += new System.EventHandler(this.btnSend_Click);
            this.Controls.AddRange(new Control[] { lblAccount, label1, tbFrom, label2, tbTo, btnSend, tbAnswer, button1 });
            this.AcceptButton = this.btnSend;
            this.CancelButton = this.button1;
            this.ClientSize = new System.Drawing.Size(464, 261);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Name = "FormTestSMTPrelay";
            this.Text = "Test SMTP account";
            this.Load += new System.EventHandler(this.FormTestSMTPrelay_Load);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormTestSMTPrelay_FormClosing);
        }
    }
}
