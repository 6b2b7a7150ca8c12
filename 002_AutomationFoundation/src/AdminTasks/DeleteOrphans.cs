/*
 * Marks as Failed each run from GetRunningTasks whose recorded process ID is not held by a live
 * process whose name starts with AutmationExecutableName. The IDs are collected once as a
 * snapshot, and then each running task is checked against that list.
 */
using Automation.Foundation.Data;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System;
using System.Collections.Generic;
using System.Linq;


namespace Automation.Foundation.AdminTasks
{
    [Export("Automation.Foundation.AdminTasks.DeleteOrphans", typeof(ITask))]
    [ExportMetadata("Admin", "True")]
    [TaskMetadata("Cancel Orphan Tasks", "Set status to Failed for tasks which have no running process")]
    public class DeleteOrphans : AutomationFoundation
    {
        public override void Run()
        {
            List<int> process = new List<int>();
            List<Running> runningTasks = GetRunningTasks();
            foreach (Process o in Process.GetProcesses())
            {
                if (o.ProcessName.StartsWith(SettingsService.AutmationExecutableName))
                {
                    process.Add(o.Id);
                }
                // Each Process object is disposed as soon as its name and ID have been read.
                o.Dispose();
            }
            foreach (var item in runningTasks)
            {
                // A task counts as an orphan even when its ID is now held by a process with a
                // different name.
                if (!process.Any(m => m == item.processID))
                {
                    UpdateTaskStatus(item.runID, StatusID.Failed, "Task canceled. Cannot find process for the task.");
                    AddMessage("Found orphan task with run_id: " + item.runID.ToString() + " and no process. Status has been set to Failed");
                }
            }
        }
    }
}
