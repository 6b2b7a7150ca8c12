/*
 * Backs a detail view for one task run, which the run_id query string selects. On the first
 * request it fills the output label from the run's log and shows the restart and kill buttons
 * according to role and per-task CanRun rights. Each button handler repeats that rights check,
 * changes run records through one shared LINQ to SQL data context, and then registers a
 * CloseOnSubmit startup script. The Telerik grid loads the run's parameters on demand and masks
 * secret values.
 */
using Automation.Foundation;
using Automation.Foundation.Common;
using Automation.Foundation.Data;

using System;
using System.Data.Linq;
using System.Linq;
using System.Linq.Expressions;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using Telerik.Web.UI;
using Task = Automation.Foundation.Data.Task;

namespace Automation.Interface.UserControls.History
{
  public partial class TaskDetails : UserControl
  {
    /// <summary>
    /// One data context per control instance, shared by every handler below; each SubmitChanges
    /// call commits the changes it has tracked during this request.
    /// </summary>
    AutomationDataContext dataContext = new AutomationDataContext(ConnString.Automation);
    UserInfo userInfo = new UserInfo();
    DataTypeSupport dataTypeSupport = new DataTypeSupport();
    SettingsService settingsService = new SettingsService();

    protected void Page_Load(object sender, EventArgs e)
    {
      // RunID is -1 when run_id is missing or not an integer, and then nothing is filled; button
      // visibility is set here only on the first request, not on postbacks.
      if (RunID != -1 && !IsPostBack)
      {
        FillDetails();
        lbRestart.Visible = RestartVisible;
        lbKillTask.Visible = KillTaskVisible;
        lbKillSubmittedTask.Visible = KillTaskVisible;
      }
    }

    void FillDetails()
    {
      String runComment = String.Empty;
      // Single expects exactly one log row for the run. The comment is HTML-encoded before its
      // newlines become <BR/>, so the encoding never escapes the inserted tags.
      RunLog runLog = dataContext.RunLogs.Single(m => m.RunID == RunID);
      if (runLog.Comment != null && runLog.Comment.Trim().Length > 0)
        runComment = "<BR/>" + HttpUtility.HtmlEncode(runLog.Comment).Replace("\n", "<BR/>") + "<BR/>";

      // The waiting-machine message is read from the run's options XML, encoded, and appended
      // after the comment.
      String waitingMachineMessage = settingsService.GetOptionXML<String>(SettingStructure.Run.Column.WaitingMachineMessage, runLog.RunOptionsXml);
      if (waitingMachineMessage != null && waitingMachineMessage.Trim().Length > 0)
        runComment += "<BR/>" + HttpUtility.HtmlEncode(waitingMachineMessage) + "<BR/>";

      // The output is shown as text; only the line breaks the runner joins its messages with stay.
      lblOutput.Text = runComment + Regex.Replace(HttpUtility.HtmlEncode(dataContext.RunLogs.SingleOrDefault(m => m.RunID == RunID).Output ?? string.Empty), "&lt;br/&gt;", "<BR/>", RegexOptions.IgnoreCase);
    }

    protected void lbRestart_Click(object sender, EventArgs e)
    {
      // The restart goes ahead only when exactly one log row matches the run; otherwise the dialog
      // just closes.
      var logs = dataContext.RunLogs.Where(m => m.RunID == RunID);
      if (logs.Count() == 1)
      {
        RunLog log = logs.Single();
        // Admins and developers skip this check; any other user needs a TaskUser row on the run's
        // task with CanRun set.
        if (!userInfo.IsInRole(RoleID.Admin) && !userInfo.IsInRole(RoleID.Developer))
        {
          if (!log.Task.TaskUsers.Any(m => m.UserID == userInfo.UserID && m.CanRun))
          {
            String alertScript = "<script>alert('You do not have permission to restart this task!');</script>";
            ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "Alert", alertScript, false);
            return;
          }
        }
        // Only a failed run is reset: it goes back to Submitted with a fresh queue time, cleared
        // start, end and process fields, and the current user as owner. A run in any other status
        // is left unchanged, and the dialog still closes.
        if (log.StatusID == (byte)StatusID.Failed)
        {
          log.StatusID = (byte)StatusID.Submitted;
          log.Output = "Restarted... ";
          log.UserID = userInfo.UserID;
          log.QueueTime = DateTime.Now;
          log.StartTime = null;
          log.EndTime = null;
          log.Scheduled = false;
          log.ProcessID = null;
          dataContext.SubmitChanges();
        }
      }
      String script = "<script>CloseOnSubmit()</script>";
      ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "CloseOnSubmit", script, false);
    }

    protected void lbKillTask_Click(object sender, EventArgs e)
    {
      long runID = this.RunID;
      // Killing is itself a task: the task whose contract name matches the kill contract is queued
      // as a new run. If no such task exists, nothing is queued and the dialog closes anyway.
      var taskQuery = dataContext.Tasks.Where(m => m.ContractName == SettingsService.KillRunningTaskContractName);
      if (taskQuery.Any())
      {
        Task task = taskQuery.Single();
        Int32 taskId = task.TaskID;
        if(!userInfo.IsInRole(RoleID.Admin) && !userInfo.IsInRole(RoleID.Developer))
        {
          var taskUserQuery = dataContext.RunLogs.Single(m => m.RunID == runID).Task.TaskUsers;
          if(!taskUserQuery.Any(m=>m.UserID == userInfo.UserID && m.CanRun))
          {
            String script = "<script>alert('You do not have permission to kill this task!');</script>";
            ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "Alert", script, false);
            return;
          }
        }
        // The new run has admin priority and carries the target run ID, serialized into the kill
        // task's run_id parameter; for example, killing run 42 queues a kill run whose run_id
        // parameter holds 42.
        RunLog newRunLog = new RunLog()
        {
          TaskID = taskId,
          StatusID = (byte)StatusID.Submitted,
          RunParameters =
            {
              new RunParameter()
              {
                ParameterID = task.TaskParameters.Where(m=>m.ObjectMemberName == "run_id").SingleOrDefault().ParameterID,
                ParameterXml = Serialization.SerializeToString(runID)
              }
            },
          QueueTime = DateTime.Now,
          PriorityID = (byte)PriorityID.Admin,
          UserID = userInfo.UserID,
        };
        dataContext.RunLogs.InsertOnSubmit(newRunLog);
        dataContext.SubmitChanges();
      }
      String script2 = "<script>CloseOnSubmit()</script>";
      ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "CloseOnSubmit", script2, false);
    }

    protected void lbKillSubmittedTask_Click(object sender, EventArgs e)
    {
      if (!userInfo.IsInRole(RoleID.Admin) && !userInfo.IsInRole(RoleID.Developer))
      {

        var taskUserQuery = dataContext.RunLogs.Single(m => m.RunID == RunID).Task.TaskUsers;
        if (!taskUserQuery.Any(m => m.UserID == userInfo.UserID && m.CanRun))
        {
          String script = "<script>alert('You do not have permission to kill this task!');</script>";
          ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "Alert", script, false);
          return;
        }
      }
      RunLog running = dataContext.RunLogs.FirstOrDefault(m => m.RunID == RunID);
      if (running != null)
      {
        // Every Submitted run of the same task is removed, not just this run, so all queued runs
        // of that task are dropped together.
        var submitted = dataContext.RunLogs.Where(m => m.TaskID == running.TaskID && m.StatusID == (byte)StatusID.Submitted);
        dataContext.RunLogs.DeleteAllOnSubmit(submitted);
        dataContext.SubmitChanges();
      }
      String script2 = "<script>CloseOnSubmit()</script>";
      ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "CloseOnSubmit", script2, false);
    }

    protected void rgParameters_NeedDataSource(object sender, GridNeedDataSourceEventArgs e)
    {
      // ToList ends the database query, so the Join with Lookups.ParameterDataTypes runs in memory
      // and adds each parameter's data type name. Parameters whose interface type is Secret show a
      // fixed mask instead of their value.
      var query = dataContext.RunParameters.Where(m => m.RunID == RunID).Select(m => new
      {
        ParameterName = m.TaskParameter.ParameterName,
        DataTypeID = m.TaskParameter.DataTypeID,
        InterfaceTypeID = m.TaskParameter.InterfaceTypeID,
        ParameterXml = dataTypeSupport.GetValue(m.ParameterXml, m.TaskParameter.DataTypeID)
      }).
      ToList().
      Join(Lookups.ParameterDataTypes,
      x => x.DataTypeID,
      y => y.DataTypeID,
      (x, y) => new
      {
        ParameterName = x.ParameterName,
        ParameterXml = (x.InterfaceTypeID == (byte)InterfaceType.Secret)? "**********" : x.ParameterXml,
        ParameterDataType = y.DataTypeName
      });

      rgParameters.DataSource = query;
    }

    protected void ibOpenRunInputOutput_Command(object sender, CommandEventArgs e)
    {
      // The script argument joins the run ID and the command name with an underscore; for example,
      // run 42 with command name C gives '42_C'.
      String script = "<script>OpenRunInputOutput('" + RunID.ToString()+"_" + e.CommandName + "')</script>";
      ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "OpenRunInputOutput", script, false);
    }

    /// <summary>
    /// Returns -1 both when run_id is absent and when it does not parse as an Int32, for example
    /// 'abc' or a value above 2147483647.
    /// </summary>
    Int32 RunID
    {
      get
      {
        if (Request.QueryString["run_id"] != null)
        {
          Int32 runID;
          if (Int32.TryParse(Request.QueryString["run_id"], out runID))
            return runID;

          return -1;
        }

        return -1;
      }
    }

    /// <summary>
    /// The button shows only when canRestart is exactly the string true (the comparison is
    /// case-sensitive) and the user is an admin, a developer, or has CanRun on the run's task. For
    /// other users, the inner Single throws if the run has no log row.
    /// </summary>
    bool RestartVisible
    {
      get
      {
        bool restartVisible = false;

        if (Request.QueryString["canRestart"] != null && Request.QueryString["canRestart"] == "true")
        {
          if (!userInfo.IsInRole(RoleID.Admin) && !userInfo.IsInRole(RoleID.Developer))
          {
            IQueryable<TaskUser> query = dataContext.TaskUsers.Where(m => m.TaskID == dataContext.RunLogs.Where(a => a.RunID == RunID).Single().TaskID && m.UserID == userInfo.UserID);

            if (query.Any())
              restartVisible = query.First().CanRun;
          }
          else
            restartVisible = true;
        }

        return restartVisible;
      }
    }

    /// <summary>
    /// Follows the same rule as RestartVisible but reads canKill instead; Page_Load applies its
    /// result to both kill buttons.
    /// </summary>
    bool KillTaskVisible
    {
      get
      {
        bool killTaskVisible = false;

        if (Request.QueryString["canKill"] != null && Request.QueryString["canKill"] == "true")
        {
          if (!userInfo.IsInRole(RoleID.Admin) && !userInfo.IsInRole(RoleID.Developer))
          {
            IQueryable<TaskUser> query = dataContext.TaskUsers.Where(m => m.TaskID == dataContext.RunLogs.Where(a => a.RunID == RunID).Single().TaskID && m.UserID == userInfo.UserID);

            if (query.Any())
              killTaskVisible = query.First().CanRun;
          }
          else
            killTaskVisible = true;
        }

        return killTaskVisible;
      }
    }
  }
}
