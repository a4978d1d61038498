/*
 * Runs MSCService as the single Windows service this process hosts.
 */
using System.ServiceProcess;

namespace MultiSendconService
{
    static class Program
    {
        static void Main()
        {
            ServiceBase.Run(new ServiceBase[] { new MSCService() });
        }
    }
}
