/*
 * Deletes history log records older than a given number of days by passing a cutoff date to
 * HistoryLogCleanup and reporting the count it returns.
 */
using System;
using System.ComponentModel.Composition;


namespace Automation.Foundation.AdminTasks
{
    [Export("Automation.Foundation.AdminTasks.LogCleanup", typeof(ITask))]
    [ExportMetadata("Admin", "True")]
    [TaskMetadata("History Log Cleanup", "Cleanup history log older the amount of days")]
    public class LogCleanup : AutomationFoundation
    {
        [Parameter("Older than day(s)")]
        public int days;

        public void Init()
        {
            EmailSuccessSubject = "Log Cleanup Completed";
            EmailFailureSubject = "Error occurred in Log Cleanup";
        }

        public override void Run()
        {
            Init();
            AddMessage("Start cleanup history log older than " + days.ToString() + " days");
            // The cutoff is midnight today minus days: with days set to 30 it is midnight 30 days
            // ago, and 0 gives midnight today.
            long total = HistoryLogCleanup(DateTime.Today.AddDays(-1 * days));
            AddMessage(total.ToString() + " records from history log were deleted");
        }
    }
}
