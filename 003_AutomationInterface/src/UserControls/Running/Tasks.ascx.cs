/*
 * Lists runs whose status lies between Submitted and Running in a Telerik grid, and lets the user
 * open detail, input or output windows for a run or queue a request to kill it. Page_Load attaches
 * a handler to the page's RadAjaxManager on every request. The handler reads client arguments to
 * open or close the input/output window. The grid gets its rows from GetGridDataSource, either
 * through NeedDataSource after a Rebind or through FillGrid after a kill. A kill inserts a new
 * queued run log for the kill contract task, carrying the target run id as its parameter.
 */
using Automation.Foundation;
using Automation.Foundation.Data;
using Automation.Foundation.Common;
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Telerik.Web.UI;
using Task = Automation.Foundation.Data.Task;

namespace Automation.Interface.UserControls.Running
{
    public partial class Tasks : System.Web.UI.UserControl
    {
        /// <summary>
        /// One context per control instance, shared by the grid query and the kill insert within a
        /// request.
        /// </summary>
        readonly AutomationDataContext dataContext = new AutomationDataContext(ConnString.Automation);
        UserInfo userInfo = new UserInfo();
 
        //********************* START Event handlers *********************
        protected void Page_Load(object sender, EventArgs e)
        {
            rwTaskOutput.Behaviors = WindowBehaviors.Minimize |
                                WindowBehaviors.Maximize |
                                WindowBehaviors.Move |
                                WindowBehaviors.Close |
                                WindowBehaviors.Resize;

            // Handlers added in code are not kept across postbacks, so the AJAX handler is
            // attached again on each load.
            RadAjaxManager radAjaxManager1 = RadAjaxManager.GetCurrent(Page);
            radAjaxManager1.AjaxRequest += new RadAjaxControl.AjaxRequestDelegate(manager_AjaxRequest);
        }

        private void manager_AjaxRequest(object sender, Telerik.Web.UI.AjaxRequestEventArgs e)
        {
            int run_id = 0;
            // An argument such as "42_OpenOutput" gives run_id 42 and the title "Task Output". Any
            // other command text gives "Task Input". Pieces after a second underscore are ignored,
            // and a non-numeric first piece opens nothing.
            if (e.Argument.Contains("_"))
            {
                if (int.TryParse(e.Argument.Split('_')[0], out run_id))
                {
                    string command_name = e.Argument.Split('_')[1];
                    rwRunInputOutput.NavigateUrl = "/pages/History/RunInputOutput.aspx?run_id=" + run_id.ToString() + "&command_name=" + command_name;
                    rwRunInputOutput.VisibleOnPageLoad = true;
                    rwRunInputOutput.Title = "Task " + (command_name == "OpenOutput" ? "Output" : "Input");
                    rwRunInputOutput.Width = System.Web.UI.WebControls.Unit.Pixel(900);
                    rwRunInputOutput.Height = System.Web.UI.WebControls.Unit.Pixel(700);
                }
            }

            // "ConfirmTrue" has no underscore, so only this branch handles it.
            if (e.Argument == "ConfirmTrue")
            {
                rwRunInputOutput.VisibleOnPageLoad = false;
                rgTasks.Rebind();
            }
        }

        /// <summary>
        /// Binds explicitly instead of waiting for NeedDataSource; used after a kill request.
        /// </summary>
        private void FillGrid()
        {
            GetGridDataSource();
            rgTasks.DataBind();
        }

        #region GridDataSource

        private void GetGridDataSource()
        {
            // The group join, DefaultIfEmpty and SelectMany form a left join. A run with several
            // schedule tasks yields several rows, and one with none still yields a single row.
            // Rows are sorted by status, highest first, then newest queue time, and ToList runs
            // the query so the status join below happens in memory.
            var runs = (from a in dataContext.RunLogs
                        .Where(m => m.StatusID >= (byte)StatusID.Submitted && m.StatusID <= (byte)StatusID.Running)
                        join p in dataContext.ScheduleTasks on a.ScheduleTaskID equals p.ScheduleTaskID into schedules
                        select new { a.RunID, a.ProcessID, a.QueueTime, UserName = a.User.UserName, ScheduleTasks = schedules.DefaultIfEmpty(), a.StatusID, a.Task.TaskName, CategoryName = a.Task.TaskCategory.CategoryName })
                        .SelectMany(m => m.ScheduleTasks
                            .Select(b => new { m.RunID, m.ProcessID, m.QueueTime, m.UserName, m.StatusID, ScheduleTaskName = b.ScheduleTaskName, m.TaskName, m.CategoryName }))
                        .OrderByDescending(n => n.StatusID)
                        .ThenByDescending(n => n.QueueTime)
                        .ToList();

            // An inner join, so a run whose StatusID is missing from Lookups.Statuses is dropped;
            // the outer order is kept.
            var tasks = from a in runs
                        join b in Lookups.Statuses on a.StatusID equals b.StatusID
                        select new
                        {
                            a.RunID,
                            a.ProcessID,
                            a.QueueTime,
                            a.UserName,
                            a.ScheduleTaskName,
                            b.StatusName,
                            a.StatusID,
                            a.TaskName,
                            a.CategoryName,
                        };

            // Only assigns the source; the caller decides when binding happens.
            rgTasks.DataSource = tasks;
        }
        #endregion

        protected void rgTasks_NeedDataSource(object sender, GridNeedDataSourceEventArgs e)
        {
            GetGridDataSource();
            // Keeps the details window from reopening on every grid rebind.
            rwTaskOutput.VisibleOnPageLoad = false;
        }

        protected void btnRefresh_Click(object sender, EventArgs e)
        {
            rgTasks.Rebind();
        }
        protected void ibOpenTaskDetails_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
        {
            if (e.CommandName == "OpenDetails")
            {
                // The command argument is the run id; canKill=true is passed to the details page.
                rwTaskOutput.NavigateUrl = "/pages/history/TaskDetails.aspx?run_id=" + e.CommandArgument.ToString() + "&canKill=true";
                rwTaskOutput.VisibleOnPageLoad = true;
                rwTaskOutput.Width = System.Web.UI.WebControls.Unit.Pixel(700);
                rwTaskOutput.Height = System.Web.UI.WebControls.Unit.Pixel(500);
            }
        }

        protected void ibKill_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
        {
            if (e.CommandName == "KillTask")
            {
                // Get kill running task contract information.
                Int64 run_id = Convert.ToInt64(e.CommandArgument);
                // The kill contract is found by the configured contract name. If none exists
                // nothing is queued, and more than one makes Single throw.
                var contracts = dataContext.Tasks.Where(m => m.ContractName == SettingsService.KillRunningTaskContractName);
                if (contracts.Any())
                {
                    Task selectedContract= contracts.Single();
                    int contractId = selectedContract.TaskID;
                    // See if user has permission to kill the task: admin and power user always can kill, regular users can kill their own tasks
                    if (!userInfo.IsInRole(RoleID.Developer) && !userInfo.IsInRole(RoleID.Admin))
                    {
                        // Users who are neither Developer nor Admin need a TaskUsers entry with
                        // CanRun on the target run's task. Single throws if the run id is not in
                        // RunLogs.
                        if (!dataContext.RunLogs.Single(m => m.RunID == run_id).Task.TaskUsers.Any(m => m.UserID == userInfo.UserID && m.CanRun))
                        {
                            string scriptFormat = "<script>alert('You do not have permission to kill this task!');</script>";
                            ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "Alert", scriptFormat, false);
                            return;
                        }
                    }

                    // Create new run queue item and insert to run queue.
                    RunLog queueEntry = new RunLog();
                    queueEntry.TaskID = contractId;
                    queueEntry.StatusID = (byte)StatusID.Queued;
                    // The contract must have a parameter whose member name is "run_id"; the target
                    // run id is serialized into it.
                    queueEntry.RunParameters.Add(new RunParameter()
                    {
                        ParameterID = selectedContract.TaskParameters.SingleOrDefault(m => m.ObjectMemberName == "run_id").ParameterID,
                        ParameterXml = Serialization.SerializeToString(run_id)
                    });
                    queueEntry.QueueTime = DateTime.Now;
                    queueEntry.PriorityID = (byte)PriorityID.Normal;
                    queueEntry.UserID = userInfo.UserID;
                    dataContext.RunLogs.InsertOnSubmit(queueEntry);
                    // Writes the new queued entry so that it will be picked up as a run of the
                    // kill contract.
                    dataContext.SubmitChanges();
                }
            }
            // Runs for every command, so the grid is refreshed even when nothing was queued.
            FillGrid();
            rwTaskOutput.VisibleOnPageLoad = false;
        }

        protected void ibtnRefresh_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            // Rebind raises rgTasks_NeedDataSource, which reloads the rows.
            rgTasks.Rebind();

        }
    }

}
