using System.ServiceProcess;

namespace Automation.Service
{
    static class Program
    {
        /// <summary>
        /// The service host (mono-service, or the Windows service control manager) starts here.
        /// </summary>
        static void Main()
        {
            ServiceBase.Run(new ServiceBase[] { new AutomationService() });
        }
    }
}
