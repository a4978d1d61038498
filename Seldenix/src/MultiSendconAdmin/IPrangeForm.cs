/*
 * Edits one client IP range as a start and an end address in two text boxes. prefill copies an
 * existing range into the boxes. OK accepts the input only when both boxes hold dotted IPv4
 * addresses, then replaces range with a new object and closes with DialogResult.OK. Cancel leaves
 * range as the caller set it.
 */
using System;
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
        /// <summary>
        /// prefill reads this field, so it must be set first, and after OK it refers to a new
        /// object, not the one the caller passed in.
        /// </summary>
        public cIPrange range;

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
            // The |= makes both boxes get checked and marked in one pass.
            hasError |= IsNotIPv4(tbEndIP);
            if (!hasError)
            {
                range = new cIPrange();
                // Parse cannot fail here, because both texts just passed TryParse after the same
                // trim.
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
            this.tbStartIP = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.tbEndIP = new System.Windows.Forms.TextBox();
            this.btnOK = new System.Windows.Forms.Button();
            this.button1 = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).BeginInit();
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
            this.label1.Size = new System.Drawing.Size(86, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Start address:";
            // 
            // tbStartIP
            // 
            this.tbStartIP.Location = new System.Drawing.Point(100, 12);
            this.tbStartIP.Name = "tbStartIP";
            this.tbStartIP.Size = new System.Drawing.Size(120, 20);
            this.tbStartIP.TabIndex = 1;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(12, 41);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(74, 13);
            this.label2.TabIndex = 2;
            this.label2.Text = "End address:";
            // 
            // tbEndIP
            // 
            this.tbEndIP.Location = new System.Drawing.Point(100, 38);
            this.tbEndIP.Name = "tbEndIP";
            this.tbEndIP.Size = new System.Drawing.Size(120, 20);
            this.tbEndIP.TabIndex = 3;
            // 
            // btnOK
            // 
            this.btnOK.Location = new System.Drawing.Point(84, 74);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 23);
            this.btnOK.TabIndex = 4;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // button1
            // 
            this.button1.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.button1.Location = new System.Drawing.Point(165, 74);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(75, 23);
            this.button1.TabIndex = 5;
            this.button1.Text = "Cancel";
            this.button1.UseVisualStyleBackColor = true;
            // 
            // IPrangeForm
            // 
            this.AcceptButton = this.btnOK;
            this.CancelButton = this.button1;
            this.ClientSize = new System.Drawing.Size(254, 110);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.tbStartIP);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.tbEndIP);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.button1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "IPrangeForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Client IP range";
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion Windows Form Designer generated code

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ErrorProvider errorProvider1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox tbStartIP;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox tbEndIP;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Button button1;
    }
}
