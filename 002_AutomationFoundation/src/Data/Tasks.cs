using System;
using System.Collections.Generic;
using System.Linq;

namespace Automation.Foundation.Data
{
    /// <summary>
    /// Queues task runs and clears old history.
    /// </summary>
    public class Tasks
    {
        public long Add(int taskID, byte priorityID, string comment)
        {
            return Add(taskID, priorityID, comment, new List<DataParameter>());
        }

        public long Add(int taskID, byte priorityID, string comment, List<DataParameter> dataParameters)
        {
            return Add(taskID, priorityID, comment, dataParameters, false, false, null);
        }

        /// <summary>
        /// Queues a run of the task with the given parameter values and returns its RunID. The
        /// submitter is the user whose UserName is userName, if there is one.
        /// </summary>
        public long Add(int taskID, byte priorityID, string comment, List<DataParameter> dataParameters, bool notifyOnlyUser, bool scheduled, string userName)
        {
            using (AutomationDataContext db = new AutomationDataContext(ConnString.Automation))
            {
                RunLog runLog = new RunLog
                {
                    TaskID = taskID,
                    PriorityID = priorityID,
                    Comment = comment,
                    StatusID = (byte)StatusID.Submitted,
                    QueueTime = DateTime.Now,
                    Scheduled = scheduled,
                    NotifyOnlyUser = notifyOnlyUser,
                    UserID = db.Users.Where(m => m.UserName == userName).Select(m => (int?)m.UserID).FirstOrDefault()
                };
                foreach (DataParameter parameter in dataParameters)
                {
                    runLog.RunParameters.Add(new RunParameter
                    {
                        ParameterID = parameter.ParameterID,
                        ParameterXml = parameter.Value,
                        ParameterBinary = parameter.ValueBytes
                    });
                }
                db.RunLogs.InsertOnSubmit(runLog);
                db.SubmitChanges();
                return runLog.RunID;
            }
        }

        /// <summary>
        /// Deletes the finished runs queued before startDate, with their parameters, and returns
        /// how many runs were deleted.
        /// </summary>
        public long HistoryLogCleanup(DateTime startDate)
        {
            using (AutomationDataContext db = new AutomationDataContext(ConnString.Automation))
            {
                return db.ExecuteCommand("DELETE FROM [dbo].[nas_RunLog] WHERE [QueueTime] < {0} AND [StatusID] IN ({1}, {2})",
                    startDate, (byte)StatusID.Failed, (byte)StatusID.Completed);
            }
        }
    }
}
