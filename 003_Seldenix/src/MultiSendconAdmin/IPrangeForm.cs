using System;
using System.Drawing;
using System.Windows.Forms;
using System.Net;
using Seldenix;

namespace MultiSendconAdmin
{
    /// <summary>
    /// Dialog for one client IP range. The caller may set range and call prefill() before showing
    /// it; after OK, range is a new cIPrange holding the two addresses entered.
    /// </summary>
    public class IPrangeForm : System.Windows.Forms.Form
    {
        public cIPrange range;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ErrorProvider errorProvider1;
        private System.Windows.Forms.TextBox tbStartIP, tbEndIP;
        private System.Windows.Forms.Button btnOK, button1;

        public IPrangeForm()
        {
            InitializeComponent();
        }

        public void prefill()
        {
            tbStartIP.Text = range.startIP.ToString();
            tbEndIP.Text = range.endIP.ToString();
        }

        /// <summary>
        /// Sets the error on tb and returns true when its text is not a dotted IPv4 address.
        /// </summary>
        private bool IsNotIPv4(TextBox tb)
        {
            IPAddress ip;
            if (IPAddress.TryParse(tb.Text.Trim(), out ip) && ip.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork && tb.Text.Split('.').Length == 4)
                return false;
            errorProvider1.SetError(tb, "not a valid IPv4 address");
            return true;
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            errorProvider1.Clear();
            bool hasError = IsNotIPv4(tbStartIP);
            hasError |= IsNotIPv4(tbEndIP);
            if (!hasError)
            {
                range = new cIPrange();
                range.startIP = IPAddress.Parse(tbStartIP.Text.Trim());
                range.endIP = IPAddress.Parse(tbEndIP.Text.Trim());
                DialogResult = DialogResult.OK;
                Close();
            }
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
            Label label1 = new Label { Location = new Point(12, 15), AutoSize = true, Text = "Start address:" };
            this.tbStartIP = new TextBox { Location = new Point(100, 12), Width = 120 };
            Label label2 = new Label { Location = new Point(12, 41), AutoSize = true, Text = "End address:" };
            this.tbEndIP = new TextBox { Location = new Point(100, 38), Width = 120 };
            this.btnOK = new Button { Location = new Point(84, 74), Text = "OK" };
            this.button1 = new Button { Location = new Point(165, 74), Text = "Cancel", DialogResult = System.Windows.Forms.DialogResult.Cancel };
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            this.Controls.AddRange(new Control[] { label1, tbStartIP, label2, tbEndIP, btnOK, button1 });
            this.AcceptButton = this.btnOK;
            this.CancelButton = this.button1;
            this.ClientSize = new System.Drawing.Size(254, 110);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Name = "IPrangeForm";
            this.Text = "Client IP range";
        }
    }
}
