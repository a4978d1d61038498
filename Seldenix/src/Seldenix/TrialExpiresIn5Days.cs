/*
 * Shown with ShowDialog, the notice closes with DialogResult.OK on the OK button or on Enter,
 * since that button is the AcceptButton; its size is fixed.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Seldenix
{
    /// <summary>
    /// Notice that the trial period ends in five days or less; text and an OK button.
    /// </summary>
    public class TrialExpiresIn5Days : System.Windows.Forms.Form
    {
        private Label label1;
        private Button btnOK;

        public TrialExpiresIn5Days()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.btnOK = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(12, 12);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(360, 60);
            this.label1.Text = "The trial period of this software ends in five days or less. Please buy a licence and enter it on the licence page to keep using it.";
            // 
            // btnOK
            // 
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOK.Location = new System.Drawing.Point(297, 80);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 23);
            this.btnOK.Text = "OK";
            // 
            // TrialExpiresIn5Days
            // 
            this.AcceptButton = this.btnOK;
            this.ClientSize = new System.Drawing.Size(384, 115);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.btnOK);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "TrialExpiresIn5Days";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Trial period ends soon";
            this.ResumeLayout(false);
        }
    }
}
