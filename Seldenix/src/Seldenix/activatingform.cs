/*
 * Builds a plain status form with one label, whose text and layout come from the form's resources;
 * the label is public so callers can change the message while the form is shown.
 */
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace Seldenix
{
    public class activatingform : System.Windows.Forms.Form
    {
        private System.ComponentModel.IContainer components;
        public System.Windows.Forms.Label label1;

        public activatingform()
        {
            InitializeComponent();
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(activatingform));
            this.label1 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // activatingform
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.label1);
            this.DoubleBuffered = true;
            this.Name = "activatingform";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
