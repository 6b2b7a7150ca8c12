/*
 * Tracks the AutoProcess objects this service has started and picks which RunLog runs to start
 * next. The in-memory processes list is the only state shared between methods: LaunchProcesses
 * adds to it, CheckProcesses prunes it, and RunningProcesses counts it after pruning. That count
 * fits the runningTasks argument of GetSubmittedTasks, which reads RunLog rows through
 * AutomationDataContext, keeps those meant for this machine, and returns them as TaskSubmitted
 * items that LaunchProcesses can start. Selection runs in two passes, first over queued runs and
 * then over submitted runs in priority order with slot and pool limits.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Automation.Foundation;
using Automation.Foundation.Data;
using Automation.Foundation.Support;

namespace Automation.Service
{
    class ProcessManager
    {
        /// <summary>
        /// Holds AutoProcess objects untyped; entries are added only by LaunchProcesses and removed
        /// only by CheckProcesses.
        /// </summary>
        ArrayList processes = new ArrayList();

        public void CheckProcesses()
        {
            // Removal waits for a second loop because changing an ArrayList while a foreach
            // enumerates it throws InvalidOperationException.
            ArrayList removeArray = new ArrayList();

            foreach (AutoProcess process in processes)
            {
                // A process that never started counts as finished too, so it stops taking a slot.
                if (process.ProcessNotStarted || process.HasExited)
                {
                    removeArray.Add(process);
                }
            }

            foreach (AutoProcess process in removeArray)
            {
                processes.Remove(process);
            }
        }

        public void LaunchProcesses(List<TaskSubmitted> tasks)
        {
            foreach (TaskSubmitted task in tasks)
            {
                AutoProcess theProcess = new AutoProcess(task);

                // The process is recorded before Launch runs; if Launch throws, the exception
                // leaves this method and later tasks in the list are not launched.
                processes.Add(theProcess);

                theProcess.Launch();
            }
        }

        public int RunningProcesses
        {
            get
            {
                // Pruning first means the count covers only processes still alive.
                CheckProcesses();
                return processes.Count;
            }
        }

        public List<TaskSubmitted> GetSubmittedTasks(int runningTasks)
        {
            // Free slots on this machine, e.g. MaxProcesses 5 with 3 running gives 2; with more
            // running than the maximum it goes negative, so any non-High run in the second pass
            // hits the break at once.
            int availableTasks = Properties.Settings.Default.MaxProcesses - runningTasks;

            List<TaskSubmitted> submittedTasks = new List<TaskSubmitted>();

            SettingsService settingsService = new SettingsService();

            using (AutomationDataContext modelContext = new AutomationDataContext(ConnString.Automation))
            {
                var result = from m in modelContext.RunLogs
                             where m.StatusID == (byte)StatusID.Queued
                             select new { m.RunID, Task_ContractName = m.Task.ContractName, Task_TaskOptionsXml = m.Task.TaskOptionsXml, m.PriorityID, m.QueueTime, m.TaskID };

                foreach (var task in result)
                {
                    string machineToRun = settingsService.GetOptionXML<string>(SettingStructure.Task.Column.MachineToRun, task.Task_TaskOptionsXml);

                    // Keeps the run unless its own MachineToRun option names another host; names
                    // are compared trimmed and case-insensitively, so " node1" matches a machine
                    // called NODE1.
                    if (!(machineToRun != null && machineToRun.Trim().Length > 0 && machineToRun.Trim().ToUpper() != Environment.MachineName.ToUpper()))
                    {
                        if (machineToRun == null || machineToRun.Trim().Length == 0)
                        {
                            // With no per-task machine the service-wide MachineToRun setting
                            // decides; if both are blank, any machine may take the run.
                            machineToRun = Service.Properties.Settings.Default.MachineToRun;
                            if (machineToRun != null && machineToRun.Trim().Length > 0 && machineToRun.Trim().ToUpper() != Environment.MachineName.ToUpper())
                                continue;
                        }

                        // Queued runs are added without any check against availableTasks, and
                        // their status is left unchanged.
                        TaskSubmitted submittedTask = new TaskSubmitted();

                        submittedTask.RunID = task.RunID;
                        submittedTask.ContractName = task.Task_ContractName;
                        submittedTask.PriorityID = task.PriorityID;
                        submittedTask.QueueTime = task.QueueTime;

                        submittedTasks.Add(submittedTask);
                    }

                }

                try
                {
                    var submittedResult = from m in modelContext.RunLogs
                                          where m.StatusID == (byte)StatusID.Submitted
                                          select new { m.RunID, m.Task.Pooled, m.Task.PoolsCount, Task_ContractName = m.Task.ContractName, Task_TaskOptionsXml = m.Task.TaskOptionsXml, m.PriorityID, m.QueueTime, m.TaskID };

                    // Sorted ascending by PriorityID, then by oldest QueueTime, so within one
                    // priority the longest-waiting run is taken first.
                    var allTasks = from m in submittedResult
                                   orderby m.PriorityID, m.QueueTime
                                   select m;

                    if (allTasks.Any())
                    {
                        foreach (var task in allTasks)
                        {
                            string machineToRun = settingsService.GetOptionXML<string>(SettingStructure.Task.Column.MachineToRun, task.Task_TaskOptionsXml);

                            // Same two-level machine filter as the queued pass: the task option
                            // first, then the service setting.
                            if (machineToRun != null && machineToRun.Trim().Length > 0 && machineToRun.Trim().ToUpper() != Environment.MachineName.ToUpper())
                            {
                                continue;
                            }
                            else
                            {
                                if (machineToRun == null || machineToRun.Trim().Length == 0)
                                {
                                    machineToRun = Service.Properties.Settings.Default.MachineToRun;
                                    if (machineToRun != null && machineToRun.Trim().Length > 0 && machineToRun.Trim().ToUpper() != Environment.MachineName.ToUpper())
                                        continue;
                                }
                            }

                            // Status 2 runs from the first pass count too, so no more than
                            // availableTasks runs are taken. HIGH priority runs never stop the
                            // loop. Because of the ordering, only lower-priority runs that follow
                            // can hit the break.
                            if (submittedTasks.Count() >= availableTasks && task.PriorityID != (int)Foundation.Data.PriorityID.High)
                            {
                                break;
                            }

                            //Verify the maximum number. Can be removed for more optimization.
                            var modelCount = (from m in modelContext.RunLogs
                                              where (m.StatusID == (byte)StatusID.Running || m.StatusID == (byte)StatusID.Queued) && m.TaskID == task.TaskID && m.RunID != task.RunID
                                              select m).Count();

                            // Pooled tasks are capped by modelCount, the other Running or Queued
                            // runs of the same TaskID; e.g. PoolsCount 2 with 2 such runs skips
                            // this run but the loop goes on, while a High run ignores the cap.
                            if (!task.Pooled || modelCount < task.PoolsCount || task.PriorityID == (int)Foundation.Data.PriorityID.High)
                            {
                                TaskSubmitted submittedTask = new TaskSubmitted();

                                submittedTask.RunID = task.RunID;
                                submittedTask.ContractName = task.Task_ContractName;
                                submittedTask.PriorityID = task.PriorityID;
                                submittedTask.QueueTime = task.QueueTime;

                                // A separate short-lived context saves just this row, so each
                                // status change is stored as soon as the run is chosen; Single
                                // throws unless exactly one row has this RunID, and the catch
                                // below then ends the pass.
                                using (AutomationDataContext modelSubmitContext = new AutomationDataContext(ConnString.Automation))
                                {
                                    RunLog modelSubmit = modelSubmitContext.RunLogs.Single(m => (m.RunID == task.RunID));
                                    modelSubmit.StatusID = (byte)StatusID.Submitted;

                                    modelSubmitContext.SubmitChanges();
                                }

                                // Only a run whose new status is saved is launched.
                                submittedTasks.Add(submittedTask);
                            }
                        }
                    }
                }
                catch (Exception exTask)
                {
                    // Any error ends the second pass, but runs already collected are still
                    // returned; a failing trace write is swallowed so it cannot escape either.
                    try { TraceApp.Write(Properties.Settings.Default.TraceEnabled, "Get Submitted Tasks Error : " + exTask.Message); }
                    catch { }
                }
            }

            return submittedTasks;
        }
    }
}
