using System;
using System.ComponentModel.Composition.Hosting;
using Automation.Foundation;

namespace Automation.TaskRunner
{
    /// <summary>
    /// Task.exe, the program the service starts for one run: Task.exe RUN_ID [NOTIFY_EMAIL], in
    /// the folder that holds AddIns. Load records its own failures and ends the process.
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            CompositionContainer container = Assemblies.Compose();
            Task task = container.GetExportedValue<Task>();
            using (ITask iTask = task.Load(args))
            {
                try
                {
                    iTask.Run();
                }
                catch (Exception ex)
                {
                    iTask.HandleException(ex);
                }
            }
        }
    }
}
