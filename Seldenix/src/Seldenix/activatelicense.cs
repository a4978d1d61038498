/*
 * Shows a modal dialog that collects a license code and an email address for the caller. The OK
 * button is enabled only while both fields are long enough. Clicking OK copies the texts into
 * public fields, and the form then closes with DialogResult.OK, so the caller reads them after
 * ShowDialog returns. Cancel or Escape closes the form with DialogResult.Cancel. A link opens an
 * ordering web page chosen by the UI language.
 */
using System;
using System.Windows.Forms;
using System.Diagnostics;

namespace Seldenix
{
    public class activatelicense : System.Windows.Forms.Form
    {
        /// <summary>
        /// Set only in button1_Click, so both stay null when the dialog is cancelled.
        /// </summary>
        public String Licensecode, Email;
        public String Licensee = "";

        private System.ComponentModel.IContainer components;

        private Label label1;
        private Label label3;
        private Button button1;
        private Button button2;
        private TextBox tbLicensecode;
        private TextBox tbEmailaddress;
        private LinkLabel linkLabel1;


        public activatelicense()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
        }

        /// <summary>
        /// Runs before the form closes with the OK result set on button1, so the caller sees the
        /// copied values once ShowDialog returns OK.
        /// </summary>
        void button1_Click(object sender, System.EventArgs e)
        {
            Licensecode = tbLicensecode.Text;
            Email = tbEmailaddress.Text;
        }
        private void tbLicensecode_TextChanged(object sender, EventArgs e)
        {
            SomeTextChanged();
        }
        private void tbCompanyname_TextChanged(object sender, EventArgs e)
        {
            SomeTextChanged();
        }
        private void tbEmailaddress_TextChanged(object sender, EventArgs e)
        {
            SomeTextChanged();
        }
        /// <summary>
        /// Shared by the text-changed handlers, so the button state is recomputed after every edit
        /// to either box.
        /// </summary>
        private void SomeTextChanged()
        {
            // Needs at least 7 characters of code and 4 of email; for example, a 6-character code
            // keeps OK disabled whatever the email is.
            button1.Enabled = ((tbLicensecode.Text.Length > 6) && (tbEmailaddress.Text.Length > 3));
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(activatelicense));
            this.label1 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.button1 = new System.Windows.Forms.Button();
            this.button2 = new System.Windows.Forms.Button();
            this.tbLicensecode = new System.Windows.Forms.TextBox();
            this.tbEmailaddress = new System.Windows.Forms.TextBox();
            this.linkLabel1 = new System.Windows.Forms.LinkLabel();
            this.SuspendLayout();
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // button1
            // 
            resources.ApplyResources(this.button1, "button1");
            this.button1.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.button1.Name = "button1";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // button2
            // 
            resources.ApplyResources(this.button2, "button2");
            this.button2.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.button2.Name = "button2";
            this.button2.UseVisualStyleBackColor = true;
            // 
            // tbLicensecode
            // 
            resources.ApplyResources(this.tbLicensecode, "tbLicensecode");
            this.tbLicensecode.Name = "tbLicensecode";
            this.tbLicensecode.TextChanged += new System.EventHandler(this.tbLicensecode_TextChanged);
            // 
            // tbEmailaddress
            // 
            resources.ApplyResources(this.tbEmailaddress, "tbEmailaddress");
            this.tbEmailaddress.Name = "tbEmailaddress";
            this.tbEmailaddress.TextChanged += new System.EventHandler(this.tbEmailaddress_TextChanged);
            // 
            // linkLabel1
            // 
            resources.ApplyResources(this.linkLabel1, "linkLabel1");
            this.linkLabel1.Name = "linkLabel1";
            this.linkLabel1.TabStop = true;
            this.linkLabel1.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabel1_LinkClicked);
            // 
            // activatelicense
            // 
            this.AcceptButton = this.button1;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.button2;
            this.Controls.Add(this.linkLabel1);
            this.Controls.Add(this.tbEmailaddress);
            this.Controls.Add(this.tbLicensecode);
            this.Controls.Add(this.button2);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label1);
            this.Name = "activatelicense";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private void linkLabel1_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // A German UI culture opens the German ordering page, and any other language opens the
            // default page.
            if (System.Threading.Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName == "de")
                System.Diagnostics.Process.Start("http://www.vendor-de.example/multisendcon/bestellen.htm");
            else
                System.Diagnostics.Process.Start("http://www.vendor.example/multisendcon/ordering.asp");
        }
    }
}
