namespace InstallSendConnector
{
    partial class FormMain
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormMain));
            this.logdisplay = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // logdisplay
            //             
            this.logdisplay.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.logdisplay.BackColor = System.Drawing.SystemColors.Window;
            this.logdisplay.Location = new System.Drawing.Point(13, 13);
            this.logdisplay.Margin = new System.Windows.Forms.Padding(4);
            this.logdisplay.Multiline = true;
            this.logdisplay.Name = "logdisplay";
            this.logdisplay.ReadOnly = true;
            this.logdisplay.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.logdisplay.Size = new System.Drawing.Size(744, 408);
            this.logdisplay.TabIndex = 9;
            this.logdisplay.WordWrap = false;

            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(770, 434);
            this.Controls.Add(this.logdisplay);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "FormMain";
            this.Text = "Installing MultiSendcon send connector (version)";
            this.Load += new System.EventHandler(this.FormMain_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
        private System.Windows.Forms.TextBox logdisplay;
    }
}
