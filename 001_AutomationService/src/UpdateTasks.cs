/*
 * Runs two maintenance jobs for the service: SchedulerTasks asks SchedulesToRun to update the
 * schedules, and CancelOrphanTaks marks each running task as Failed when its recorded process
 * cannot be found. Errors inside each job are traced rather than thrown, except that fetching the
 * running list in CancelOrphanTaks is not guarded.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;

namespace Automation.Service
{
    public class UpdateTasks
    {
        public void SchedulerTasks()
        {
            try
            {
                Rutine.SchedulesToRun schedulerTasksToRun = new Rutine.SchedulesToRun();
                schedulerTasksToRun.Update();

            }
            catch (Exception exTask)
            {
                try { Foundation.Support.TraceApp.Write(Service.Properties.Settings.Default.TraceEnabled, "Scheduler Update Process Error : " + exTask.Message); }
                catch { }
            }
        }

        internal void CancelOrphanTaks()
        {

            API.AutoService service = new API.AutoService();

            List<Automation.Foundation.Running> runningList = service.GetRunningTasks();

            foreach (Automation.Foundation.Running running in runningList)
            {
                // A failure is traced and the next run is still checked.
                try
                {
                    // The process list is taken fresh for each run, so it reflects processes that
                    // exit during the loop.
                    var processes = Process.GetProcesses();
                    // Both the id and the executable-name prefix must match, so an id reused by an
                    // unrelated program does not keep the run alive.
                    if (processes.FirstOrDefault(m => m.Id == running.processID && m.ProcessName.StartsWith(Foundation.SettingsService.AutmationExecutableName)) == null)
                    {
                        service.UpdateTaskStatus(running.runID, Foundation.Data.StatusID.Failed, "Task was canceled. Cannot find process for the task.");
                    }
                }
                catch (Exception exTask)
                {
                    try { Foundation.Support.TraceApp.Write(Service.Properties.Settings.Default.TraceEnabled, "Cancel Orphan Tasks Error : " + exTask.Message); }
                    catch { }
                }
            }
        }
    }
}
