using System;
using System.Windows.Forms;

namespace MultiSendconAdmin
{
    static class Program
    {
        /// <summary>
        /// Entry point: runs the main window, which connects to the service itself.
        /// </summary>
        [STAThread]
        static void Main()
        {
            // Mono's WCF client finishes its calls through the current SynchronizationContext;
            // the UI thread that waits for the call would then block it for good.
            WindowsFormsSynchronizationContext.AutoInstall = false;
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new AdminMain());
        }
    }
}
