/*
 * Starts an external automation executable for one submitted run and records the result on that
 * run's RunLog row. Launch finds the row by RunID and starts the process with the RunID as its
 * only argument. On success it stores the process ID, the start time and the Running status. Any
 * exception instead marks the row Failed, appends the error text and sets the end time. HasExited
 * reads the process that Launch creates.
 */
using Automation.Foundation;
using Automation.Foundation.Data;
using Automation.Foundation.Support;
using Automation.Service.Properties;
using System;
using System.Diagnostics;
using System.Linq;
using System.Security;

namespace Automation.Service
{
    class AutoProcess
    {
        TaskSubmitted task;
        Process process;
        Foundation.SettingsService settingsService = new Foundation.SettingsService();
        public AutoProcess(TaskSubmitted task)
        {
            this.task = task;
        }

        public void Launch()
        {
            try
            {
                using (AutomationDataContext db = new AutomationDataContext(ConnString.Automation))
                {
                    // Single needs exactly one row with this RunID; if there is none or more than
                    // one, it throws into the catch below.
                    RunLog currentTask = db.RunLogs.Single(m => m.RunID == task.RunID);
                    ProcessStartInfo info = new ProcessStartInfo();
                    info.FileName = Foundation.SettingsService.AutmationExecutableName + ".exe";
                    info.WorkingDirectory = Settings.Default.AutomationDirectory;
                    info.Arguments = task.RunID.ToString();
                    info.CreateNoWindow = true;
                    // With shell execute on, the executable name is also looked up in the working
                    // directory.
                    info.UseShellExecute = true;
                    info.RedirectStandardOutput = false;

                    process = new Process();
                    process.StartInfo = info;
                    process.Start();
                    // Cleared only after Start returns, so a failed start leaves the flag to the
                    // catch.
                    ProcessNotStarted = false;
                    currentTask.ProcessID = process.Id;
                    currentTask.StartTime = DateTime.Now;
                    currentTask.StatusID = (byte)StatusID.Running;
                    db.SubmitChanges();
                }

                TraceApp.Write(Settings.Default.TraceEnabled, "AutoService Launched Process ID " + process.Id.ToString()
                    + ", TaskSubmittedID " + task.RunID);
            }
            catch (Exception err)
            {
                // Set before the database update, so the flag shows the failure even if that
                // update throws.
                ProcessNotStarted = true;
                using (AutomationDataContext db = new AutomationDataContext(ConnString.Automation))
                {
                    RunLog currentTask = db.RunLogs.Single(m => m.RunID == task.RunID);
                    currentTask.StatusID = (byte)StatusID.Failed;
                    currentTask.Output += "\nError: " + err.ToString();
                    currentTask.EndTime = DateTime.Now;
                    db.SubmitChanges();
                }

                // Trace errors are swallowed so logging cannot throw out of the catch.
                try
                {
                    TraceApp.Write(Settings.Default.TraceEnabled, "AutoService Launch Error : " + err.Message);
                }
                catch { }
            }
        }

        /// <summary>
        /// Appends each character in order, then calls MakeReadOnly so the result cannot be
        /// changed.
        /// </summary>
        public SecureString GetSecureString(string str)
        {
            SecureString secureString = new SecureString();
            foreach (char c in str)
                secureString.AppendChar(c);
            secureString.MakeReadOnly();

            return secureString;
        }

        public bool HasExited
        {
            get { return process.HasExited; }
        }

        public bool ProcessNotStarted { get; set; }

    }
}
