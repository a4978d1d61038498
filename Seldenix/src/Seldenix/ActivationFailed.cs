/*
 * Dialog whose OK button copies the typed code into retcode, and whose website button opens
 * whatever url the caller assigned before showing the dialog.
 */
using System;
using System.Windows.Forms;

namespace Seldenix
{
    public partial class activationfailed : Form
    {
        public String retcode = "";
        public String url = "";

        public activationfailed()
        {
            InitializeComponent();
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            retcode = tbActivationcode.Text;
        }

        private void btnWebsite_Click(object sender, EventArgs e)
        {
            System.Diagnostics.Process.Start(url);
        }
    }
}
