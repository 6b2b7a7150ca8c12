/*
 * Lists the finished runs of the task chosen in a category/task selector and opens pop-up windows
 * for a run's details or its input/output. Grid data is loaded on demand: a task change, either
 * refresh button or a "ConfirmTrue" Ajax argument calls Rebind, which makes the grid raise
 * NeedDataSource, and that handler builds the query from the selector's current TaskID. Ajax
 * arguments of the form "runId_command" point the input/output window at a page and make it show
 * on load, and the details command does the same for the task-output window.
 */
using Automation.Foundation;
using Automation.Foundation.Data;
using System;
using System.Data.SqlClient;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Telerik.Web.UI;

namespace Automation.Interface.UserControls.History
{
    public class Log : System.Web.UI.UserControl
    {
        protected Automation.Interface.UserControls.Common.CategoryTasks ucCategoryTasks;
        protected RadGrid rgLog;
        protected RadWindowManager RadWindowManager1;
        protected RadWindow rwTaskOutput;
        protected RadWindow rwRunInputOutput;
        protected RadAjaxManager RadAjaxManager1;

        /// <summary>
        /// The data context is created with each control instance, and the query assigned to the
        /// grid runs against it only when the grid binds.
        /// </summary>
        AutomationDataContext dataContext = new AutomationDataContext(ConnString.Automation);

        SettingsService settingsService = new SettingsService();
        UserInfo userInfo = new UserInfo();

        #region properties

        int SelectedTask { get; set; }

        #endregion

        #region Functions

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            // The handler is attached in OnInit so it is in place before postback events are
            // raised later in the page lifecycle.
            this.ucCategoryTasks.TaskChanged +=
            new EventHandler(ucCategoryTasks_TaskChanged);
        }

        /// <summary>
        ///     Control events
        /// </summary>
        protected void ucCategoryTasks_TaskChanged(object sender, EventArgs e)
        {
            // Rebind makes the grid raise NeedDataSource, so the list is rebuilt for the newly
            // selected task.
            rgLog.Rebind();
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            this.rwTaskOutput.Behaviors = WindowBehaviors.Close |
                                         WindowBehaviors.Maximize |
                                         WindowBehaviors.Minimize |
                                         WindowBehaviors.Move |
                                         WindowBehaviors.Resize;

            RadAjaxManager manager = RadAjaxManager.GetCurrent(this.Page);
            // Event handlers do not survive between requests, so the page's Ajax manager handler
            // is attached again on every load.
            manager.AjaxRequest += new RadAjaxControl.AjaxRequestDelegate(manager_AjaxRequest);
        }

        private void manager_AjaxRequest(object sender, AjaxRequestEventArgs e)
        {
            int runId = 0;

            // For "42_OpenOutput", runId is 42 and commandName is "OpenOutput", giving the title
            // "Task Output". Any other command name gives "Task Input". Text after a second
            // underscore is dropped, and an argument with no underscore or a non-numeric prefix
            // skips this block.
            if (e.Argument.Contains("_") && int.TryParse(e.Argument.Split('_')[0], out runId))
            {
                string commandName = e.Argument.Split('_')[1];

                this.rwRunInputOutput.NavigateUrl = "/pages/History/RunInputOutput.aspx?" +
                    "run_id=" + runId.ToString() + "&command_name=" + commandName;

                this.rwRunInputOutput.VisibleOnPageLoad = true;
                this.rwRunInputOutput.Title = "Task " + (commandName == "OpenOutput" ? "Output" : "Input");
                this.rwRunInputOutput.Width = Unit.Pixel(900);
                this.rwRunInputOutput.Height = Unit.Pixel(700);
            }

            // "ConfirmTrue" contains no underscore, so it never reaches the block above. It only
            // hides the input/output window and reloads the grid.
            if (e.Argument == "ConfirmTrue") {
                this.rwRunInputOutput.VisibleOnPageLoad = false;
                rgLog.Rebind();
            }
        }

        /// <summary>
        ///     Refresh the Log
        /// </summary>
        protected void btnRefresh_Click(object sender, EventArgs e)
        {
            rgLog.Rebind();
        }

        protected void ibtnRefresh_Click(object sender, ImageClickEventArgs e)
        {
            rgLog.Rebind();
        }

        private void GetGridDataSource()
        {
            // The task ID is read when the grid binds, not when the selector changes, so every
            // rebind uses the selector's current value.
            int sTask = ucCategoryTasks.TaskID;
            // Group join plus DefaultIfEmpty and SelectMany works as a left outer join. A run
            // linked to several schedule tasks appears once per schedule task, and a run with none
            // still appears once. Only Completed and Failed runs are
            // listed.
            rgLog.DataSource = (from a in dataContext.RunLogs
                                where a.TaskID == sTask && (a.StatusID == (byte)StatusID.Failed || a.StatusID == (byte)StatusID.Completed)
                                join p in dataContext.ScheduleTasks on a.ScheduleTaskID equals (int?)p.ScheduleTaskID into scheduleTasks
                                select new
                                {
                                    RunID = a.RunID,
                                    QueueTime = a.QueueTime,
                                    UserName = a.User.UserName,
                                    ScheduleTasks = scheduleTasks.DefaultIfEmpty(),
                                    StatusName = a.StatusID == (byte)StatusID.Completed ? "Completed" : "Failed",
                                    EndTime = a.EndTime
                                }).SelectMany(m => (from b in m.ScheduleTasks
                                                    select new
                                                    {
                                                        RunID = m.RunID,
                                                        QueueTime = m.QueueTime,
                                                        UserName = m.UserName,
                                                        ScheduleTaskName = b.ScheduleTaskName,
                                                        StatusName = m.StatusName,
                                                        EndTime = m.EndTime
                                                    })).OrderByDescending(n => n.EndTime);
        }

        #endregion

        protected void rgLog_NeedDataSource(object sender, GridNeedDataSourceEventArgs e)
        {
            GetGridDataSource();
            // The window is hidden here so that a details window opened by an earlier command does
            // not appear again when the grid reloads.
            this.rwTaskOutput.VisibleOnPageLoad = false;
        }

        protected void ibOpenTaskDetails_Command(object sender, CommandEventArgs e)
        {
            if (e.CommandName == "OpenDetails")
            {
                // CommandArgument is used directly as the run ID. For example, an argument of 42
                // opens TaskDetails.aspx?run_id=42&canRestart=true, and the details page is always
                // allowed to offer a restart.
                rwTaskOutput.NavigateUrl = "/pages/history/TaskDetails.aspx?run_id=" +
                    e.CommandArgument.ToString() + "&canRestart=true";

                this.rwTaskOutput.VisibleOnPageLoad = true;

                this.rwTaskOutput.Width = Unit.Pixel(700);
                this.rwTaskOutput.Height = Unit.Pixel(500);
            }
        }
    }
}
