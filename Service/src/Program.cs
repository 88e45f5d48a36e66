/*
 * Hands a single DriverService to ServiceBase.Run, which runs it under the service control
 * manager.
 */
using System.ServiceProcess;

namespace Service
{
    static class Program
    {
        static void Main()
        {
            ServiceBase[] ServicesToRun;
            ServicesToRun = new ServiceBase[]
            {
                new DriverService()
            };
            ServiceBase.Run(ServicesToRun);
        }
    }
}
