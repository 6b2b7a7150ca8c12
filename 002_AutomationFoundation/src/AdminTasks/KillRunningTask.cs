/*
 * Looks up one run by run_id, ends its process tree if the run is still active, and records the
 * run as Failed with a note of the outcome. Run reads the run details through a projection and
 * decides whether a process ID is needed. It then ends the process and its descendants through
 * KillProcessAndChildren, updates the same run row and submits it. The messages gathered along the
 * way form the job report, and Report adjusts the e-mail settings before the context is disposed.
 */
using Automation.Foundation.Data;
using System.ComponentModel.Composition;
using System.Linq;
using System.Diagnostics;
using System.Management;
using System;


namespace Automation.Foundation.AdminTasks
{
    /// <summary>
    /// Exported as an admin ITask that ends the process tree of one run and marks the run Failed.
    /// </summary>
    [Export("Automation.Foundation.AdminTasks.KillRunningTask", typeof(ITask))]
    [ExportMetadata("Admin", "True")]
    [TaskMetadata("Kill Running Task", "End process for running task with defined Run ID")]
    public class KillRunningTask : AutomationFoundation
    {
        /// <summary>
        /// This context is created with the instance and disposed at the end of Run.
        /// </summary>
        private AutomationDataContext dataContext = new AutomationDataContext(ConnString.Automation);
        [Parameter("Run ID")]
        public long run_id;
        void Init()
        {
            EmailSuccessSubject = "Kill Running Task job completed.";
            EmailFailureSubject = "Error occurred in Kill Running Task job";
        }
        public override void Run()
        {
            Init();
            // SingleOrDefault returns null when the RunID is absent and throws if more than one
            // row matches.
            var run = (from m in dataContext.RunLogs
                            where m.RunID == run_id
                            select new
                            {
                                m.User.UserName,
                                m.ProcessID,
                                m.StatusID,
                                m.Task.TaskName,
                                m.Task.TaskCategory.CategoryName,
                                m.TaskID,
                                m.Task.CategoryID,
                                m.StartTime
                            }).SingleOrDefault();
            string r = string.Empty;
            AddMessage("");
            if (run != null)
            {
                int pid = 0;
                // A run that is already Completed or Failed has nothing to end, so pid stays 0 and
                // only the status and note are written.
                if (run.StatusID == (int)StatusID.Completed || run.StatusID == (int)StatusID.Failed)
                {
                    // Single throws unless exactly one entry in Lookups.Statuses has the run's
                    // StatusID.
                    r = "Task with StatusID " + Lookups.Statuses.Single(m => m.StatusID == run.StatusID).StatusName + " was removed";
                }
                else
                {
                    // For any other status ProcessID must have a value, because Value throws when
                    // it is null.
                    pid = run.ProcessID.Value;
                    AddMessage("Try to end the task with ID: " + run_id.ToString() +
                        ", Process ID: " + pid.ToString() +
                        "");
                    AddMessage("Started at: " + run.StartTime.ToString() + " by " + run.UserName);
                }
                AddMessage("Task: " + run.TaskName + " (" + run.TaskID.ToString() + ")");
                AddMessage("Project: " + run.CategoryName + " (" + run.CategoryID.ToString() + ")");
                var runLog = dataContext.RunLogs.Single(m => m.RunID == run_id);
                if (pid > 0)
                {
                    // The PID is acted on only if it still belongs to a process whose name starts
                    // with AutmationExecutableName, so a PID reused by another program is left
                    // alone.
                    var p = Process.GetProcesses().FirstOrDefault(m => m.Id == pid && m.ProcessName.StartsWith(SettingsService.AutmationExecutableName));
                    if (p != null)
                    {
                        
                        try
                        {
                            KillProcessAndChildren(pid);
                            r = "Process with ID " + pid.ToString() + " was ended";
                        }
                        catch (Exception e)
                        {
                            // The failure is rethrown with the process name and ID, and on this
                            // path the run row is not updated or submitted.
                            throw new Exception("Attempt to end " + p.ProcessName + " Id: " + pid.ToString() + " failed. " + e.Message);
                        }
                    }
                    else
                    {
                        r = "Cannot find process with ID " + pid.ToString();
                    }
                }
                // The run is marked Failed whatever happened: already finished, process ended, or
                // process not found.
                runLog.StatusID = (int)StatusID.Failed;
                runLog.EndTime = DateTime.Now;
                // The outcome text is appended after an HTML line break to whatever Output the run
                // already had.
                runLog.Output = runLog.Output + "<br/>" + r;
                dataContext.SubmitChanges();
            }
            else
            {
                r = "Cannot find Run ID " + run_id.ToString() + " in task history";
            }
            AddMessage(r);
            AddMessage("");
            Report();
            dataContext.Dispose();
        }
        void Report()
        {
            EmailSuccessBody = string.Empty;
            NotifyOnlySubscriber = true;
        }
        private static void KillProcessAndChildren(int pid)
        {            // End process wt it's children
            // Depth first: the WMI query finds the direct children by ParentProcessId, and each
            // live child is ended together with its own descendants before the parent is killed
            // last.
            using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("Select * From Win32_Process Where ParentProcessId=" + pid))
            using (ManagementObjectCollection moc = searcher.Get())
            {
                foreach (ManagementObject mo in moc)
                {
                    var childProcessId = Convert.ToInt32(mo["ProcessId"]);
                    // A child listed by WMI may already have exited, so it is checked against the
                    // live process list before recursing.
                    if (Process.GetProcesses().FirstOrDefault(m => m.Id == childProcessId) != null)
                    {
                        KillProcessAndChildren(childProcessId);
                    }
                }
            }
            // GetProcessById throws if the process has already exited, and that exception
            // propagates up to the catch in Run.
            Process.GetProcessById(pid).Kill();
        }
    }
}
