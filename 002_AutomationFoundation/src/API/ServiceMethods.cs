/*
 * Provides the automation service's operations over the run log database. It queues task runs and
 * scheduled runs, updates run status and output, and submits linked schedules when a run ends. It
 * also resolves a run's input, its notification recipients and its display names. Each method that
 * queries the database opens its own AutomationDataContext on ConnString.Automation in a using
 * block, so calls share no state beyond the database and the SettingsService cache.
 * CheckForLinkedShedules writes cache keys into a child run's RunOptionsXml, and GetRunInput later
 * reads them back to restore environment variables and input text. RunSchedule and
 * CheckForLinkedShedules insert RunLog rows directly, while the RunTask overloads hand queuing to
 * Tasks.Add.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using Automation.Foundation.Common;
using Automation.Foundation.Data;
using System.Data.Linq;
using System.Web.Script.Serialization;

namespace Automation.Foundation.API
{
    /// <summary>
    /// Has no fields; every call builds its own data context and SettingsService, so an instance
    /// carries nothing between calls.
    /// </summary>
    public class ServiceMethods
    {
        /// <summary>
        /// Get currently running tasks
        /// </summary>
        /// <returns>List of Running task objects</returns>
        public List<Running> GetRunningTasks()
        {
            var rlist = new List<Running>();
            using (var db = new AutomationDataContext(ConnString.Automation))
            {
                // The anonymous projection makes LINQ to SQL fetch only the RunID and ProcessID
                // columns of runs whose status is Running. The query is enumerated below while the
                // context is still open.
                var list = db.RunLogs.Where(m => m.StatusID == (byte)StatusID.Running).Select(m => new { m.RunID, m.ProcessID });

                foreach (var r in list)
                {
                    // ProcessID is nullable, and .Value throws InvalidOperationException for a
                    // Running row that has no process ID.
                    rlist.Add(new Running { runID = r.RunID, processID = r.ProcessID.Value });
                }
            }

            return rlist;
        }
        /// <summary>
        /// Get the task's newest run
        /// </summary>
        /// <param name="taskID">ID of the task</param>
        /// <returns>Run log object</returns>
        public RunLog GetTask(int taskID)
        {
            // Sorting by RunID descending picks the most recently inserted run of the task. The
            // result is null when the task has never run.
            using (var db = new AutomationDataContext(ConnString.Automation))
                return db.RunLogs.Where(m => m.TaskID == taskID).OrderByDescending(m => m.RunID).FirstOrDefault();
        }
        /// <summary>
        /// Run task
        /// </summary>
        /// <param name="taskID">Task ID</param>
        /// <returns>true if the task has been added to the queue, false otherwise</returns>
        public bool RunTask(int taskID)
        {
            var tt = new Tasks();
            // Queuing itself happens in Tasks.Add, here at High priority with an empty comment and
            // no parameters.
            tt.Add(taskID, (byte)PriorityID.High, string.Empty);

            // The result does not depend on Add; an exception thrown by Add propagates instead of
            // producing false.
            return true;

        }
        /// <summary>
        /// Run task with the specified parameter values
        /// </summary>
        /// <param name="taskID">Task ID</param>
        /// <param name="parameterIDs">Parameter ID list</param>
        /// <param name="parameterValue">Parameter value</param>
        /// <returns>true if the task has been added to the queue, false otherwise</returns>
        public bool RunTask(int taskID, int[] parameterIDs, object[] parameterValue)
        {

            // Mismatched lengths are rejected before anything is queued. Count() on a null array
            // throws ArgumentNullException.
            if (parameterIDs.Count() != parameterValue.Count())
            {
                return false;
            }
            DataParameter p;
            var pl = new List<DataParameter>();

            // Pairs ID and value by index and serializes each value to a string. For example, IDs
            // {5, 7} with values {"a", 3} yield two DataParameters for parameters 5 and 7.
            for (int i = 0; i < parameterIDs.Count(); i++)
            {
                p = new DataParameter();
                p.ParameterID = parameterIDs[i];
                p.Value = Automation.Foundation.Common.Serialization.SerializeToString(parameterValue[i]);
                pl.Add(p);
            }

            var tt = new Tasks();
            // Uses the Add overload that also stores the parameter list.
            tt.Add(taskID, (byte)PriorityID.High, string.Empty, pl);
            return true;
        }
        /// <summary>
        /// Run task with the specified parameter value
        /// </summary>
        /// <param name="taskName">Task name</param>
        /// <param name="parameterNames">Parameter name</param>
        /// <param name="parameterValue">Parameter value</param>
        /// <returns>true if the task has been added to the queue, false otherwise</returns>
        public bool RunTask(string taskName, string[] parameterNames, object[] parameterValue)
        {
            using (var db = new AutomationDataContext(ConnString.Automation))
            {
                var parameterIDs = new int[parameterNames.Length];

                // Each name is matched against ObjectMemberName in the whole TaskParameters table,
                // not only the parameters of the named task. The first match supplies the ID, and
                // each name costs one query.
                for (int i = 0; i < parameterNames.Count(); i++)
                {
                    var pp = db.TaskParameters.FirstOrDefault(m => m.ObjectMemberName == parameterNames[i]);
                    if (pp != null)
                    {
                        parameterIDs[i] = pp.ParameterID;
                    }
                    else
                    {
                        // One unknown name aborts with false before the task name is even looked
                        // up.
                        return false;
                    }
                }
                // The first task with this exact name is used.
                var tt = db.Tasks.FirstOrDefault(m => m.TaskName == taskName);

                if (tt != null)
                {
                    // The count check between names and values happens inside this overload, after
                    // all name lookups have succeeded.
                    return RunTask(tt.TaskID, parameterIDs, parameterValue);
                }

            }
            // Reached when the task name matched no task.
            return false;
        }
        /// <summary>
        ///  Run scheduled task 
        /// </summary>
        /// <param name="scheduleTaskID"> Scheduled task ID </param>
        /// <returns>true if the task has been added to the queue, false otherwise</returns>
        public bool RunSchedule(int scheduleTaskID)
        {
            using (var db = new AutomationDataContext(ConnString.Automation))
            {
                var scheduleTask = db.ScheduleTasks.FirstOrDefault(m => m.ScheduleTaskID == scheduleTaskID);
                if (scheduleTask == null)
                {
                    // An unknown schedule ID queues nothing.
                    return false;
                }

                var runLog = new RunLog();
                runLog.TaskID = scheduleTask.TaskID;
                runLog.PriorityID = scheduleTask.PriorityID;
                runLog.Comment = scheduleTask.Comment;
                runLog.StatusID = (byte)StatusID.Queued;
                runLog.QueueTime = System.DateTime.Now;
                // Scheduled is false here, while linked runs set it to true, so GetScheduleName
                // returns an empty string for this run even though ScheduleTaskID is set.
                runLog.Scheduled = false;
                runLog.ScheduleTaskID = scheduleTaskID;

                var settingsService = new SettingsService();
                // The machine named in the task's own TaskOptionsXml wins. Only when that is null
                // or whitespace is the application-wide AutomationServiceProperties setting
                // consulted, and that setting is read as JSON rather than XML.
                var machineToRun = settingsService.GetOptionXML<string>(SettingStructure.Task.Column.MachineToRun, scheduleTask.Task.TaskOptionsXml);
                if (machineToRun == null || machineToRun.Trim().Length == 0)
                {
                    var serviceProperties = settingsService.GetSetting<string>(SettingStructure.Application.Column.AutomationServiceProperties);
                    machineToRun = settingsService.GetOptionJson<string>(SettingStructure.Application.Column.MachineToRun, serviceProperties);
                }
                // When either source names a machine, for example BUILD01, the run gets "Waiting
                // to run on BUILD01 machine...". UpdateTask deletes this entry once the run's
                // status becomes Running.
                if (machineToRun != null && machineToRun.Trim().Length > 0)
                {
                    runLog.RunOptionsXml = settingsService.SetOptionXML(SettingStructure.Run.Column.WaitingMachineMessage, "Waiting to run on " + machineToRun + " machine...", runLog.RunOptionsXml);
                }

                // Only the parameter IDs are copied into the new run; the values are filled in by
                // the command run after the insert.
                foreach (var pr in scheduleTask.ScheduleTaskParameters)
                {
                    var rp = new RunParameter();
                    rp.ParameterID = pr.ParameterID;
                    runLog.RunParameters.Add(rp);
                }

                // SubmitChanges must run first so the database assigns RunID.
                // UpdateParametersCommand is then formatted with the new RunID and the schedule
                // ID, in that order.
                db.RunLogs.InsertOnSubmit(runLog);
                db.SubmitChanges();
                // parameters
                db.ExecuteCommand(string.Format(SettingsService.UpdateParametersCommand, runLog.RunID, scheduleTaskID));

            }
            return true;
        }
        /// <summary>
        /// Loading task libraries is not supported
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns>Always false</returns>
        public bool LoadTaskDll(string filePath)
        {
            // filePath is ignored.
            return false;
        }
        /// <summary>
        /// History log cleanup
        /// </summary>
        /// <param name="startDate"></param>
        /// <returns>Time elapsed in milliseconds</returns>
        public long HistoryLogCleanup(DateTime startDate)
        {
            var tt = new Tasks();
            // startDate is passed unchanged, and the elapsed time comes from Tasks.
            return tt.HistoryLogCleanup(startDate);
        }
        /// <summary>
        /// Updates log output to be displayed by client applications
        /// </summary>
        /// <param name="runID">ID of run</param>
        /// <param name="logMessage">output message</param>
        internal void UpdateOutputMessage(long runID, string logMessage)
        {
            using (var context = new AutomationDataContext(ConnString.Automation))
            {
                // When the database does not exist, the call does nothing and raises no error. A
                // missing run is also skipped silently.
                if (context.DatabaseExists())
                {
                    var runLog = context.RunLogs.FirstOrDefault(m => m.RunID == runID);

                    if (runLog != null)
                    {
                        // Replaces the whole output, while UpdateTaskStatus appends to it.
                        runLog.Output = logMessage;
                        context.SubmitChanges();
                    }
                }
            }
        }
        /// <summary>
        /// Update the list of tasks in progress
        /// </summary>
        /// <param name="runID">ID of the run record</param>
        /// <param name="statusID">New status</param>
        /// <param name="logMessage">Output message</param>
        /// <returns></returns>
        internal bool UpdateTask(long runID, StatusID statusID, string logMessage, string runOutput, string runInput)
        {
            bool found = false;
            using (var db = new AutomationDataContext(ConnString.Automation))
            {
                // Any() and Single() each issue a query, and Single throws if more than one row
                // shares the RunID.
                var runLogs = db.RunLogs.Where(m => m.RunID == runID);
                if (runLogs.Any() == true) // exists
                {
                    var settingsService = new SettingsService();
                    found = true;
                    var runLog = runLogs.Single();
                    runLog.StatusID = (byte)statusID;
                    // EndTime is stamped on every status change, including the change to Running.
                    runLog.EndTime = DateTime.Now;
                    // Comparing the stored byte instead of the enum gives the same result. Once
                    // the run starts, the waiting message written by RunSchedule is removed.
                    if (runLog.StatusID == (byte)StatusID.Running)
                    {
                        runLog.RunOptionsXml = settingsService.DeleteOptionXML(SettingStructure.Run.Column.WaitingMachineMessage, runLog.RunOptionsXml);
                    }

                    // Output, input and message are trimmed and stored only for the terminal
                    // statuses Completed and Failed. Any other status stores logMessage untouched.
                    if (statusID == StatusID.Completed || statusID == StatusID.Failed)
                    {
                        if (runOutput != null && runOutput.Length > 0)
                        {
                            // Suppose MaxLogStringSize were 1000: a 1500-character output keeps
                            // its first 1000 characters, followed by a note that the truncation
                            // applies only to the log.
                            if (runOutput.Length > SettingsService.MaxLogStringSize)
                            {
                                runOutput = runOutput.Substring(0, SettingsService.MaxLogStringSize) + "...\n\n (run output is truncated to "
                                    + SettingsService.MaxLogStringSize.ToString() + " characters in the log only)";
                            }
                            // The run's output is stored in OptionsJson, separate from the Output
                            // column, which receives logMessage.
                            runLog.OptionsJson = settingsService.SetOptionJson(SettingStructure.Run.Column.Output, runOutput, runLog.OptionsJson);
                        }

                        // Input is recorded only when the run has an InputCacheKey.
                        // CheckForLinkedShedules sets that key only for child runs whose parent
                        // produced non-empty output.
                        if (settingsService.ExistsOptionXML(SettingStructure.Run.Column.InputCacheKey, runLog.RunOptionsXml) == true && runInput != null && runInput.Length > 0)
                        {
                            if (runInput.Length > SettingsService.MaxLogStringSize)
                            {
                                runInput = runInput.Substring(0, SettingsService.MaxLogStringSize) + "...\n\n (run input is truncated to "
                                   + SettingsService.MaxLogStringSize.ToString() + " characters in the log only)";
                            }
                            runLog.OptionsJson = settingsService.SetOptionJson(SettingStructure.Run.Column.Input, runInput, runLog.OptionsJson);
                        }

                        // Its note omits "in the log only" because Output holds the message
                        // itself.
                        if (logMessage.Length > SettingsService.MaxLogStringSize)
                        {
                            logMessage = logMessage.Substring(0, SettingsService.MaxLogStringSize) + "...\n\n (log message is truncated to "
                                + SettingsService.MaxLogStringSize.ToString() + " characters)";
                        }
                    }
                    runLog.Output = logMessage;
                    db.SubmitChanges();

                }
            }
            // False means no run row had this ID and nothing was written.
            return found;
        }

        /// <summary>
        /// Checks for linked schedules submit requests
        /// </summary>
        /// <param name="runID">ID of parent schedule run record</param>
        /// <param name="runOuput">Output of parent schedule, passed on as input of the linked runs</param>
        /// <param name="runOutputFlag">If true process runs linked task as if the parent task has succeeded</param>
        /// <param name="taskTypeID">Parent task category php/template based</param>
        /// <returns> description of the child runs</returns>
        internal string CheckForLinkedShedules(long runID, string runOutput, bool runOutputFlag, int taskTypeID)
        {
            var runDescription = string.Empty;
            var settingsService = new SettingsService();
            using (var context = new AutomationDataContext(ConnString.Automation))
            {
                // The parent run is reloaded so that its final status decides which links fire.
                var run = context.RunLogs.Where(m => m.RunID == runID).FirstOrDefault();
                if (run != null)
                {
                    // Runs started without a schedule have no linked schedules.
                    if (run.ScheduleTaskID.HasValue)
                    {
                        // The schedule's link list is read from settings, with an empty list as
                        // the default.
                        var linkedSchedules = (settingsService.GetSetting<List<ScheduleTaskLinkedSchedule>>(SettingSet.ScheduleTask,
                            run.ScheduleTaskID.Value,
                            SettingStructure.ScheduleTask.Column.LinkedSchedules,
                            new List<ScheduleTaskLinkedSchedule>())).ToList();

                        if (linkedSchedules.Count() > 0)
                        {
                            // Iterates over a copy because the body may remove entries from
                            // linkedSchedules. Removing from the list being enumerated would throw
                            // InvalidOperationException.
                            foreach (var linkedSchedule in linkedSchedules.ToList())
                            {
                                // A Failed parent skips OnSuccess links, and a Completed parent
                                // skips OnFailure links. With any other parent status, neither
                                // rule skips a link, and links with other event IDs pass this
                                // test.
                                if ((run.StatusID == (int)StatusID.Failed && linkedSchedule.EventID == (int)LinkedScheduleEventID.OnSuccess) ||
                                    (run.StatusID == (int)StatusID.Completed && linkedSchedule.EventID == (int)LinkedScheduleEventID.OnFailure))
                                    continue;

                                // An OnOutputFlag link starts only when the caller passes
                                // runOutputFlag as true.
                                if (linkedSchedule.EventID == (int)LinkedScheduleEventID.OnOutputFlag && !runOutputFlag)
                                    continue;

                                var linkedScheduleTask = context.ScheduleTasks.FirstOrDefault(m => m.ScheduleTaskID == linkedSchedule.LinkedScheduleTaskID);

                                // The target schedule no longer exists. Every link to it is
                                // removed, and the shorter list is saved, or the setting column is
                                // deleted when nothing remains so no empty list stays stored. A
                                // second link to the same missing ID is still visited from the
                                // copy and rewrites the setting again.
                                if (linkedScheduleTask == null)
                                {
                                    //remove schedule where the schedule deleted by the user
                                    linkedSchedules.RemoveAll(m => m.LinkedScheduleTaskID == linkedSchedule.LinkedScheduleTaskID);
                                    if (linkedSchedules.Count > 0)
                                    {
                                        settingsService.SetSetting(SettingSet.ScheduleTask,
                                        run.ScheduleTaskID.Value,
                                        SettingStructure.ScheduleTask.Column.LinkedSchedules, linkedSchedules);
                                    }
                                    else
                                    {
                                        settingsService.DeleteSettingColumn(SettingSet.ScheduleTask,
                                       run.ScheduleTaskID.Value,
                                       SettingStructure.ScheduleTask.Column.LinkedSchedules);
                                    }

                                    continue;
                                }

                                var ls = context.ScheduleTasks.FirstOrDefault(m => m.ScheduleTaskID == run.ScheduleTaskID);
                                // The parent schedule's name, task, category and ID are put into
                                // an HTML header for the child's comment.
                                var l = "Started by the schedule: \"" + ls.ScheduleTaskName + "\" of \"" + ls.Task.TaskName + "\" task from \"" + ls.Task.TaskCategory.CategoryName + "\" category. (ID:" + run.ScheduleTaskID.ToString() + ")<br/>";
                                var runLog = new RunLog();
                                runLog.TaskID = linkedScheduleTask.TaskID;
                                runLog.PriorityID = linkedScheduleTask.PriorityID;
                                runLog.Comment = l + "<br/>" + linkedScheduleTask.Comment;
                                runLog.StatusID = (byte)StatusID.Queued;
                                runLog.QueueTime = System.DateTime.Now;
                                // Marks the child as schedule-started, so GetScheduleName reports
                                // the linked schedule. The child's ScheduleTaskID points to the
                                // linked schedule, so calling this method for the child reads that
                                // schedule's own links.
                                runLog.Scheduled = true;
                                // The child inherits the parent's submitter, which is what the
                                // submitter-only notifications and GetSubmitter resolve.
                                runLog.UserID = run.UserID;
                                runLog.ScheduleTaskID = linkedSchedule.LinkedScheduleTaskID;
                                foreach (var pr in linkedScheduleTask.ScheduleTaskParameters)
                                {
                                    var rp = new RunParameter();
                                    rp.ParameterID = pr.ParameterID;
                                    runLog.RunParameters.Add(rp);
                                }
                                context.RunLogs.InsertOnSubmit(runLog);
                                // Saving each child here assigns the RunID that the cache keys
                                // below are built from.
                                context.SubmitChanges();
                                // variable scope - environment cache
                                var variableScopeCache = runLog.RunID.ToString() + "_variables";
                                // With RunID 42 the key is "42_variables". The whole environment
                                // of the current process is stored under that key as JSON, and
                                // GetRunInput sets those variables again.
                                runLog.RunOptionsXml = settingsService.SetOptionXML(SettingStructure.Run.Column.VariablesCacheKey, variableScopeCache, runLog.RunOptionsXml);
                                JavaScriptSerializer j = new JavaScriptSerializer();
                                string dicts = j.Serialize(Environment.GetEnvironmentVariables());
                                settingsService.WriteCache(variableScopeCache, dicts);

                                // variable scope - input cache
                                if (runOutput != null && runOutput.Length > 0)
                                {
                                    // With RunID 42 the key is "42_input", and it holds the
                                    // parent's output text. The same key is what makes UpdateTask
                                    // record the child's input.
                                    var variableScopeCacheInput = runLog.RunID.ToString() + "_input";

                                    runLog.RunOptionsXml = settingsService.SetOptionXML(SettingStructure.Run.Column.InputCacheKey, variableScopeCacheInput, runLog.RunOptionsXml);
                                    settingsService.WriteCache(variableScopeCacheInput, runOutput);
                                }

                                // Copies parameter values in the same way as RunSchedule, using
                                // the child's RunID and the linked schedule ID.
                                context.ExecuteCommand(string.Format(SettingsService.UpdateParametersCommand, runLog.RunID, linkedSchedule.LinkedScheduleTaskID));

                                // Each submitted child adds one HTML line to the description that
                                // is returned.
                                runDescription +=
                                    "Linked schedule \"" +
                                    linkedScheduleTask.ScheduleTaskName + "\" of \"" +
                                    linkedScheduleTask.Task.TaskName + "\" task from \"" +
                                    linkedScheduleTask.Task.TaskCategory.CategoryName + "\" category has been submitted. (ID:" + linkedSchedule.LinkedScheduleTaskID.ToString() + ")<BR/>";
                            }
                            // Saves the RunOptionsXml edits made after the last child's
                            // SubmitChanges; earlier children's edits were saved by the next
                            // iteration's SubmitChanges.
                            context.SubmitChanges();
                        }
                    }
                }
            }
            // Empty when the run is missing, has no schedule or started no linked schedule.
            return runDescription;
        }
        /// <summary>
        /// Get input text for the run 
        /// </summary>
        /// <param name="runID">Run ID</param>
        /// <returns>Input text, for templating tasks, HTML string otherwise raw output of the parent task</returns>
        public string GetRunInput(long runID)
        {
            using (var context = new AutomationDataContext(ConnString.Automation))
            {
                var run = context.RunLogs.FirstOrDefault(m => m.RunID == runID);
                if (run != null)
                {
                    var settings = new SettingsService();
                    var variablesCacheKey = settings.GetOptionXML<string>(SettingStructure.Run.Column.VariablesCacheKey, run.RunOptionsXml);
                    // Restoring the variables changes the environment of the whole current
                    // process, not only this call. The restore happens before any input is
                    // returned.
                    if (!string.IsNullOrEmpty(variablesCacheKey))
                    {
                        var js = new JavaScriptSerializer();
                        // The stored JSON comes from the serialized environment variable table, so
                        // it deserializes back into string pairs.
                        var values = js.Deserialize<Dictionary<string, string>>(settings.ReadCache(variablesCacheKey));

                        if (values != null)
                        {
                            foreach (var kv in values)
                            {
                                Environment.SetEnvironmentVariable(kv.Key, kv.Value);
                            }
                        }
                    }
                    var inputCacheKey = settings.GetOptionXML<string>(SettingStructure.Run.Column.InputCacheKey, run.RunOptionsXml);

                    // The precedence is cached parent output first, then the schedule's Input
                    // option, then the task's Input option, and otherwise null.
                    if (!string.IsNullOrEmpty(inputCacheKey))
                    {
                        // The cached text is returned as read, even when it is empty.
                        return settings.ReadCache(inputCacheKey);
                    }

                    if (run.ScheduleTaskID.HasValue)
                    {
                        var scheduleTask = context.ScheduleTasks.FirstOrDefault(m => m.ScheduleTaskID == run.ScheduleTaskID);
                        if (scheduleTask != null)
                        {
                            var input = settings.GetOptionJson<string>(SettingStructure.ScheduleTask.Column.Input, scheduleTask.OptionsJson);
                            // An empty schedule input falls through to the task's input.
                            if (input != null && input.Length > 0)
                            {
                                return input;
                            }
                        }
                    }

                    // run.Task is loaded lazily here, while the context is still open.
                    var taskInput = settings.GetOptionJson<string>(SettingStructure.Task.Column.Input, run.Task.OptionsJson);
                    if (!string.IsNullOrEmpty(taskInput))
                    {
                        return taskInput;
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Update the task execution status
        /// </summary>
        /// <param name="runID">Run ID</param>
        /// <param name="statusID">New task status</param>
        /// <param name="message">Output message</param>
        /// <returns>True if task found in the log, false otherwise</returns>
        public bool UpdateTaskStatus(long runID, StatusID statusID, string message)
        {
            bool found = false;
            using (var db = new AutomationDataContext(ConnString.Automation))
            {
                var runLogs = db.RunLogs.Where(m => m.RunID == runID);
                if (runLogs.Any() == true) // exists
                {
                    found = true;
                    // Any() and Single() are separate queries, and Single throws when the RunID is
                    // duplicated.
                    var runLog = runLogs.Single();
                    runLog.StatusID = (byte)statusID;
                    // Appends rather than replaces, and turns newlines into HTML breaks: "a\nb"
                    // becomes "<BR/><span style=...>a<BR/>b</span>". Unlike UpdateTask, this
                    // method does not truncate.
                    runLog.Output = runLog.Output + "<BR/><span style=\"font-family:Times New Roman;\">" + message.ToString().Replace("\n", "<BR/>") + "</span>";
                    runLog.EndTime = DateTime.Now;
                    db.SubmitChanges();

                }
            }
            return found;
        }
        /// <summary>
        /// Get the user email list of Start
        /// </summary>
        /// <param name="runID"></param>
        /// <returns></returns>

        internal string[] GetStartEmailList(long runID)
        {
            using (var context = new AutomationDataContext(ConnString.Automation))
            {
                // Single throws InvalidOperationException when no run has this ID.
                var run = context.RunLogs.Single(m => m.RunID == runID);

                if (run.NotifyOnlyUser == false)
                {
                    // Scheduled runs take their recipients from the schedule's user setting.
                    // Because that list is in memory, Join binds to Enumerable.Join and reads the
                    // entire Users table.
                    if (run.ScheduleTaskID != null)
                    {
                        var ss = new SettingsService();
                        return ss.GetSetting<List<ScheduleTaskUser>>(SettingSet.ScheduleTask,
                            run.ScheduleTaskID.Value,
                            SettingStructure.ScheduleTask.Column.Users,
                            new List<ScheduleTaskUser>()).ToList().Where(m => m.NotifyOnStart == true).
                            Join<ScheduleTaskUser, User, int, User>(context.Users, a => a.UserID, b => b.UserID, (a, b) => b).Select(m => m.Email).ToArray();
                    }
                    else
                    {
                        // For runs without a schedule, the join with the task's users is
                        // translated to SQL.
                        return context.TaskUsers.Where(m => m.TaskID == run.TaskID && m.NotifyOnStart == true).
                        Join<TaskUser, User, int, User>(context.Users, a => a.UserID, b => b.UserID, (a, b) => b).Select(m => m.Email).ToArray();
                    }
                }
                else
                {
                    // Only the submitter is notified, and the run row is queried a second time to
                    // reach the user.
                    var user = context.RunLogs.Single(m => m.RunID == runID).User;
                    if (user != null)
                    {
                        return new string[] { user.Email };
                    }
                }
                // Reached only when submitter-only mode is on and the run has no user.
                return new string[] { };
            }
        }
        /// <summary>
        /// Get the user email list of task completion
        /// </summary>
        /// <param name="success">was task execution successful or did it fail?</param>
        /// <param name="runID"></param>
        /// <returns></returns>
        public string[] GetEmailList(bool success, long runID)
        {
            using (var context = new AutomationDataContext(ConnString.Automation))
            {
                // Single throws when the run does not exist.
                var run = context.RunLogs.Single(m => m.RunID == runID);

                IList<string> emails;
                if (run.NotifyOnlyUser == false)
                {
                    var ss = new SettingsService();
                    if (success)
                    {
                        // Scheduled runs return here, before the task developer is considered
                        // below.
                        if (run.ScheduleTaskID != null)
                        {
                            return ss.GetSetting<List<ScheduleTaskUser>>(SettingSet.ScheduleTask,
                            run.ScheduleTaskID.Value,
                            SettingStructure.ScheduleTask.Column.Users,
                            new List<ScheduleTaskUser>()).ToList().Where(m => m.NotifyOnSuccess == true).
                            Join<ScheduleTaskUser, User, int, User>(context.Users, a => a.UserID, b => b.UserID, (a, b) => b).Select(m => m.Email).ToArray();
                        }

                        // Task users whose NotifyOnSuccess is set, read through the User
                        // association.
                        emails = context.TaskUsers.Where(m => m.TaskID == run.TaskID && m.NotifyOnSuccess == true).Select(m => m.User.Email).ToList();
                    }
                    else
                    {
                        if (run.ScheduleTaskID != null)
                        {
                            return ss.GetSetting<List<ScheduleTaskUser>>(SettingSet.ScheduleTask,
                            run.ScheduleTaskID.Value,
                            SettingStructure.ScheduleTask.Column.Users,
                            new List<ScheduleTaskUser>()).ToList().Where(m => m.NotifyOnFailure == true).
                            Join<ScheduleTaskUser, User, int, User>(context.Users, a => a.UserID, b => b.UserID, (a, b) => b).Select(m => m.Email).ToArray();
                        }
                        emails = context.TaskUsers.Where(m => m.TaskID == run.TaskID && m.NotifyOnFailure == true).Select(m => m.User.Email).ToList();
                    }
                }
                else
                {
                    var user = context.RunLogs.Single(m => m.RunID == runID).User;
                    if (user != null)
                    {
                        emails = new List<string>() { user.Email };
                    }
                    else
                    {
                        emails = new List<string>();
                    }
                }
                // The task's UserID identifies its developer, and Single throws if the task row is
                // missing.
                int? developerId = context.Tasks.Where(m => m.TaskID == run.TaskID).Single().UserID;
                if (developerId != null)
                {
                    // The developer is added only on failure, and only for runs without a schedule
                    // or runs in submitter-only mode. Contains compares exact strings, so the
                    // trimmed address is added unless an identical string is already listed.
                    if (!success)
                    {
                        string dEmail = context.Users.Where(m => m.UserID == developerId).Single().Email.Trim();
                        if (!emails.Contains(dEmail))
                            emails.Add(dEmail);
                    }
                }
                return emails.ToArray();
            }
        }
        /// <summary>
        /// Return the task request submitted
        /// </summary>
        /// <param name="runID"></param>
        /// <returns></returns>
        public string GetSubmitter(long runID)
        {
            using (var context = new AutomationDataContext(ConnString.Automation))
            {
                var user = context.RunLogs.Single(m => m.RunID == runID).User;
                if (user != null)
                {
                    // The full name is used when FirstName is non-empty, otherwise UserName. Only
                    // the run's user decides this.
                    return user.FirstName != null && user.FirstName.Length > 0 ? user.FirstName + " " + user.LastName : user.UserName;
                }
            }
            // Returned for runs that have no user.
            return "Scheduler";
        }
        /// <summary>
        /// Changes whether to notify only the user submitted the task
        /// </summary>
        /// <param name="runID"></param>
        /// <returns></returns>
        internal void ChangeNotifyOnlySubmitter(long runID, bool notifyOnlySubmitter)
        {
            using (var context = new AutomationDataContext(ConnString.Automation))
            {
                // Single throws when the run is missing. GetStartEmailList and GetEmailList read
                // this flag.
                context.RunLogs.Single(m => m.RunID == runID).NotifyOnlyUser = notifyOnlySubmitter;

                context.SubmitChanges();
            }

        }
        /// <summary>
        /// Get task category name
        /// </summary>
        /// <param name="categoryID"></param>
        /// <returns></returns>
        public string GetCategoryName(int categoryID)
        {
            using (var context = new AutomationDataContext(ConnString.Automation))
            {
                // Single throws when no category has this ID.
                return context.TaskCategories.Single(m => m.CategoryID == categoryID).CategoryName;
            }
        }
        /// <summary>
        /// Get task name
        /// </summary>
        /// <param name="taskId"></param>
        /// <returns></returns>

        public string GetTaskName(int taskId)
        {
            using (var context = new AutomationDataContext(ConnString.Automation))
            {
                // SingleOrDefault returns null for an unknown task before TaskName is read.
                return context.Tasks.SingleOrDefault(m => m.TaskID == taskId).TaskName;
            }

        }
        /// <summary>
        /// Get schedule name
        /// </summary>
        /// <param name="runID"></param>
        /// <returns></returns>
        public string GetScheduleName(long runID)
        {
            string scheduleName = String.Empty;

            using (var context = new AutomationDataContext(ConnString.Automation))
            {

                var runLog = context.RunLogs.SingleOrDefault(m => m.RunID == runID);

                // Only runs marked Scheduled, such as linked-schedule children, get a name. Runs
                // queued by RunSchedule get an empty string.
                if (runLog.Scheduled == true)
                {
                    scheduleName = context.ScheduleTasks.SingleOrDefault(m => m.ScheduleTaskID == runLog.ScheduleTaskID).ScheduleTaskName;
                }
            }
            return scheduleName;
        }
        /// <summary>
        /// Get task path
        /// </summary>
        /// <param name="runID"></param>
        /// <param name="priorityID"></param>
        /// <returns></returns>
        internal Data.Task GetTask(long runID, out byte priorityID)
        {
            // priorityID stays 0 when the run is not found.
            priorityID = 0;
            using (var context = new AutomationDataContext(ConnString.Automation))
            {
                IQueryable<RunLog> runLogs = context.RunLogs.Where(m => m.RunID == runID);
                // Count, and Single twice, each issue a separate query. Task is loaded lazily
                // before the context is disposed.
                if (runLogs.Count() == 1) //found
                {
                    priorityID = runLogs.Single().PriorityID;
                    return runLogs.Single().Task;
                }
                else
                {
                    return null;
                }
            }
        }
        /// <summary>
        /// Gets the default from email used in Start email message
        /// </summary>
        /// <returns></returns>
        public string GetDefaultFromEmail()
        {
            // The application-wide default sender, read without a per-task override.
            return new SettingsService().GetSetting<string>(SettingStructure.Application.Column.EmailDefaultFrom);
        }
        /// <summary>
        /// Gets list of input parameters values of a run
        /// </summary>
        /// <param name="runID">Run ID</param>
        /// <returns>List of input parameters</returns>
        public List<ObjectParameter> GetObjectParameters(long runID)
        {
            using (var context = new AutomationDataContext(ConnString.Automation))
            {
               var parameters = new List<ObjectParameter>();
                var runParameters = context.RunParameters.Where(m => m.RunID == runID);

                // The projection reaches TaskParameter through its association, so a single query
                // returns the values with their metadata, ordered by ListOrder.
                foreach (var pp in runParameters.Select(m => new
                {
                    m.TaskParameter.ParameterName,
                    m.TaskParameter.ObjectMemberName,
                    m.ParameterXml,
                    m.ParameterBinary,
                    m.TaskParameter.DataTypeID,
                    m.TaskParameter.InterfaceTypeID,
                    m.TaskParameter.ListOrder
                }
                 ).OrderBy(m => m.ListOrder))
                {
                    // The stored binary is copied to a byte array, or left null. Binary is derived
                    // from the parameter's data type through Lookups.IsBinery.
                    parameters.Add(new ObjectParameter { ParameterName = pp.ParameterName, ObjectMemberName = pp.ObjectMemberName, ParameterXml = pp.ParameterXml, 
                        ParameterBinery = pp.ParameterBinary == null ? null : pp.ParameterBinary.ToArray(), Binary = Lookups.IsBinery(pp.DataTypeID), DataTypeID = pp.DataTypeID, InterfaceTypeID = pp.InterfaceTypeID });
                }
                return parameters;
            }
        }
    }
}
