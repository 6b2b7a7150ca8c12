/*
 * Starts one task run from command-line arguments. Task.Load reads the run ID and an optional
 * notify address, finds the run's task record, chooses the MEF contract to resolve and opens the
 * resolved ITask, using the container received through its importing constructor. Argument and
 * lookup errors go to Failure.Update, which marks the run log row failed, stores an HTML summary
 * and emails it. Whenever no usable task remains, the process exits with -1, so callers only ever
 * receive a task that opened.
 */
using System;
using System.Linq;
using System.ComponentModel.Composition;
using Automation.Foundation.Data;
using Automation.Foundation.Support;
using Automation.Foundation.Common;
using System.ComponentModel.Composition.Hosting;

namespace Automation.Foundation
{
  public class Failure
  {
    public static void Update(long run_id, string ContractName, string msg, string notifyPerson)
    {
      string errMessage = "Error occurred in Task Load()";
      string htmlMessage;

      htmlMessage = "Run ID: " + run_id.ToString() + "<BR/>";
      htmlMessage += "Contract Name: " + ContractName + "<BR/>";
      htmlMessage += "Message: " + msg + "<BR/>";
       
      using (AutomationDataContext dc = new AutomationDataContext(ConnString.Automation))
      {
        htmlMessage += "Database: " + dc.Connection.Database + "<BR/>";
        htmlMessage += "SQL Server: " + dc.Connection.DataSource + "<BR/>";
        htmlMessage += "Run Machine: " + Environment.MachineName + "<BR/>";

        // Any followed by Single runs two queries; when no row matches, the note is added only to
        // the email text.
        IQueryable<RunLog> runLog = dc.RunLogs.Where(m => m.RunID == run_id);
        if (runLog.Any())
        {
          RunLog rl = runLog.Single();
          rl.StatusID = (byte)StatusID.Failed;
          rl.Output = htmlMessage;
          rl.EndTime = DateTime.Now;
          dc.SubmitChanges();
        }
        else htmlMessage += "Cannot find run_id in the database";
      }

      // An empty notify address sends through the two-argument overload; a non-empty one is passed
      // as the recipient.
      if (notifyPerson.Length == 0) Email.Send(errMessage, htmlMessage);
      else Email.Send(notifyPerson, errMessage, htmlMessage);
      

    } //Update
  }

  [Export]
  public class Task
  {
    private long runID;
    private int taskID;
    private string contractName = string.Empty;
    private string notifyPerson = string.Empty;
    private CompositionContainer container;

    [ImportingConstructor]
    public Task(CompositionContainer container)
    {
      this.container = container;
		}

		public ITask Load(string[] args)
		{
			ITask iTask = null;
			string taskOptionXml = null;

			try
			{
				if (args.Length != 1 && args.Length != 2) throw new ArgumentException("One or two parameters are required by Task.exe : Run ID, Notify Email (optional)");

				// args[0] is the unique task RUN_ID from RUN_LOG table.
				if (!long.TryParse(args[0], out runID)) throw new ArgumentException("Cannot cast first argument " + args[0] + " as long data type");

				using (AutomationDataContext dc = new AutomationDataContext(ConnString.Automation))
				{
					IQueryable<RunLog> runLog = dc.RunLogs.Where(m => m.RunID == runID);
					if (runLog.Any())
					{
						Data.Task task = runLog.Single().Task;
						contractName = task.ContractName;
						taskID = task.TaskID;
						taskOptionXml = task.TaskOptionsXml;
					}
					else throw new ArgumentException("Cannot find task with ID: " + runID.ToString());
				}

				// 1 if EXE or SCRIPT, 2 if CALL API
				int tasktype = new SettingsService().GetOptionXML<int>(SettingStructure.Task.Column.TaskTypeID, taskOptionXml);
				// Executable and API task types replace the stored contract name with the shared
				// runner contracts, so an API task resolves CallApiUrlContractName whatever its
				// own contract is.
				if (tasktype == (int)TaskType.Executable) this.contractName = SettingsService.RunExecOrScriptContractName;
				if (tasktype == (int)TaskType.API) this.contractName = SettingsService.CallApiUrlContractName;

				if (args.Length == 2) notifyPerson = args[1];

				iTask = GetTask(this.contractName);
				if (iTask == null) throw new Exception("Cannot find task with Contract Name \"" + this.contractName + "\" to execute. (Task ID: " + taskID.ToString() + ")");

				iTask.RunID = runID;
				iTask.AddMessage("Run ID = " + runID.ToString());
				iTask.NotifyOnlyPerson = notifyPerson;
				if(notifyPerson.Length > 0) iTask.AddMessage("Notify Only Person = " + notifyPerson);

				try
				{
					iTask.Open();
				}
				catch (Exception ex)
				{
					// A failure in Open is handled by the task itself and is not passed to
					// Failure.Update; the process still exits with -1 below.
					iTask.HandleException(ex);
					iTask = null;
				}
			}
			catch (ArgumentException ae)
			{
				// runID is 0 here when the first argument failed to parse, and contractName is
				// still empty if the task row was never read.
				Failure.Update(runID, this.contractName, "Argument Exception : " + ae.Message, notifyPerson);
				iTask = null;
			}
			catch (Exception ex)
			{
				Failure.Update(runID, this.contractName, "Exception: " + ex.Message, notifyPerson);
				iTask = null;
			}

			if (iTask == null) Environment.Exit(-1);
			return iTask;
		} //Load

		private ITask GetTask(string contract)
		{
			// Falls back to the MissingTask contract when nothing exports the requested one, so
			// null comes back only if that export is absent too.
			ITask iTask = container.GetExportedValues<ITask>(contract).FirstOrDefault();
			if (iTask != null) return iTask;

			return container.GetExportedValues<ITask>("Automation.Foundation.Support.MissingTask").FirstOrDefault();
		}
	} //Task
}
