/*
 * Lists, in a Telerik RadGrid, the schedules of the task picked in ucCategoryTasks and handles the
 * grid's row commands. Each refresh runs through GetGridDataSource, which queries the LINQ to SQL
 * context and adds per-schedule counts read from SettingsService; FillGrid then binds the result.
 * Row commands open a RadWindow on a details, users, linked-schedules or input page, remove a
 * schedule, or queue a manual run as a RunLog. Windows open through VisibleOnPageLoad, so handlers
 * that finish an action switch it off to keep a window from reopening on later postbacks.
 */
using System;
using System.Web;
using System.Web.UI.WebControls;
using Automation.Foundation.Data;
using System.Collections.Generic;
using Automation.Foundation;
using System.Linq;
using Telerik.Web.UI;

namespace Automation.Interface.UserControls.New
{
    public partial class Schedule : System.Web.UI.UserControl
    {
        #region  Fields    ==========
        /// <summary>
        /// Instance fields are created anew on each request, so pending LINQ changes live only
        /// until that request's SubmitChanges.
        /// </summary>
        AutomationDataContext dataContext = new AutomationDataContext(ConnString.Automation);
        UserInfo userInfo = new UserInfo();
        SettingsService settings = new SettingsService();
        #endregion

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            // Picking another task in the category picker rebinds the grid for the new TaskID.
            ucCategoryTasks.TaskChanged += ucCategoryTasks_TaskChanged;
        }

        protected void ucCategoryTasks_TaskChanged(object sender, EventArgs e)
        {
            FillGrid();
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            // Event handlers do not survive postbacks, so the AJAX handler is attached again on
            // every load.
            RadAjaxManager.GetCurrent(Page).AjaxRequest += manager_AjaxRequest;
        }

        /// <summary>
        /// Binds explicitly and clears any earlier submission message, so a stale run ID does not
        /// stay on screen after a refresh.
        /// </summary>
        void FillGrid()
        {
            GetGridDataSource();
            rgSchedules.DataBind();
            lblTaskSubmitted.Text = string.Empty;
        }


        private void GetGridDataSource()
        {
            var taskID = ucCategoryTasks.TaskID;
            List<ScheduleItem> list = new List<ScheduleItem>();
            // Keeps only schedule tasks of the selected task that have at least one TaskSchedule
            // link; LastScheduleRun comes from the schedule of the first link.
            var schedule = from s in dataContext.ScheduleTasks
                           where s.TaskID == taskID &&
                           (from t in s.TaskSchedules select t).Any()
                           orderby s.ScheduleTaskID
                           select new
                           {
                               s.ScheduleTaskID,
                               s.ScheduleTaskName,
                               s.TaskSchedules.First().Schedule.LastScheduleRun,
                               s.Enabled,
                               s.User.UserName,
                               s.OptionsJson
                           };

            foreach (var m in schedule)
            {
                var item = new ScheduleItem { ScheduleTaskID = m.ScheduleTaskID, 
                    ScheduleTaskName = m.ScheduleTaskName, 
                    LastScheduleRun = m.LastScheduleRun, 
                    Enabled = m.Enabled, 
                    UserName = m.UserName,
                    InputName = settings.ExistsOptionJson(SettingStructure.ScheduleTask.Column.Input, m.OptionsJson) ? "Edit" : "Add"
                };

                list.Add(item);

                // Falls back to an empty list, so a task with no stored users gets a count of 0.
                var scheduleUsers = settings.GetSetting<List<ScheduleTaskUser>>(
                    SettingSet.ScheduleTask,
                    m.ScheduleTaskID,
                    SettingStructure.ScheduleTask.Column.Users, new List<ScheduleTaskUser>());

                if (scheduleUsers != null)
                {
                    item.UserCount = scheduleUsers.Count;
                }

                var scheduleLinkedSchedules = settings.GetSetting<List<ScheduleTaskLinkedSchedule>>(
                    SettingSet.ScheduleTask,
                    m.ScheduleTaskID,
                    SettingStructure.ScheduleTask.Column.LinkedSchedules, new List<ScheduleTaskLinkedSchedule>());

                if (scheduleLinkedSchedules != null)
                {
                    item.LinkedScheduleCount = scheduleLinkedSchedules.Count;
                }
            }

            rgSchedules.DataSource = list;
        }

        /// <summary>
        /// Telerik raises this when the grid needs data on its own, for example when paging or
        /// sorting; it only sets DataSource because the grid binds afterwards.
        /// </summary>
        protected void rgSchedules_NeedDataSource(object sender, GridNeedDataSourceEventArgs e)
        {
            GetGridDataSource();
        }

        private void manager_AjaxRequest(object sender, AjaxRequestEventArgs e)
        {
            // Every AJAX request rebinds first; "ConfirmTrue" also closes both windows, and
            // "ConfirmFalse" or any other argument leaves them as they are.
            FillGrid();
            switch (e.Argument)
            {
                case "ConfirmTrue":
                    rwSchedules.VisibleOnPageLoad = false;
                    rwScheduleUsers.VisibleOnPageLoad = false;
                    break;
                case "ConfirmFalse":
                    break;
            }
        }

        protected void ibOpenScheduleDetails_Command(object sender, CommandEventArgs e)
        {
            // If the command name is not "OpenDetails", id stays empty and the URL ends with
            // "ScheduleTaskID=".
            string id = string.Empty;
            if (e.CommandName == "OpenDetails")
            {
                id = e.CommandArgument.ToString();
            }

            rwSchedules.NavigateUrl = @"/pages/new/ScheduleDetails.aspx?task_id=" + ucCategoryTasks.TaskID.ToString() + "&ScheduleTaskID=" + id;
            // Stores the id as a string, whereas btnAddSchedule_Click stores the int -1 for a new
            // schedule.
            Session["ScheduleTaskID"] = id;
            rwSchedules.VisibleOnPageLoad = true;

            rwSchedules.Width = Unit.Pixel(900);
            rwSchedules.Height = Unit.Pixel(700);
        }

        protected void rgSchedules_ItemDataBound(object sender, GridItemEventArgs e)
        {
            if (e.Item is GridDataItem)
            {
                GridDataItem dataBoundItem = e.Item as GridDataItem;
                string scheduleTaskName = dataBoundItem["ScheduleTaskName"].Text;

                LinkButton confirmButton = e.Item.FindControl("lbDelete") as LinkButton;
                // The name is JavaScript-encoded so quotes in it cannot break the script;
                // returning false from confirm cancels the postback.
                confirmButton.Attributes["onclick"] = "return confirm('Are you sure you want to delete " + HttpUtility.JavaScriptStringEncode(scheduleTaskName) + " schedule?')";
            }
        }

        protected void lbDelete_Command(object sender, CommandEventArgs e)
        {
            if (e.CommandName == "DeleteSchedule")
            {
                // Stops the details window from reopening after the delete postback.
                rwSchedules.VisibleOnPageLoad = false;

                int ScheduleTaskID = Convert.ToInt32(e.CommandArgument);
                
                // Single requires exactly one matching row and throws otherwise; this removes the
                // link between the task and its schedule.
                dataContext.TaskSchedules.DeleteOnSubmit(dataContext.TaskSchedules.Single(m => m.ScheduleTaskID == ScheduleTaskID));
                // Picks the Schedule whose own TaskSchedules link belongs to this schedule task,
                // so the schedule row is removed together with its link.
                dataContext.Schedules.DeleteOnSubmit(
                    dataContext.Schedules.Single(m => m.ScheduleID == m.TaskSchedules.Single(n => n.ScheduleTaskID == ScheduleTaskID).ScheduleID));


                var scheduleTask = dataContext.ScheduleTasks.FirstOrDefault(m => m.ScheduleTaskID == ScheduleTaskID);


                if (scheduleTask != null)
                {
                    // The schedule task row is kept but disabled; after the rebind it leaves the
                    // grid, because the query requires at least one TaskSchedule link.
                    scheduleTask.Enabled = false;
                }

                dataContext.SubmitChanges();

                // Only the stored users column is cleared; the linked-schedules setting is left in
                // place.
                settings.DeleteSettingColumn(SettingSet.ScheduleTask, ScheduleTaskID, SettingStructure.ScheduleTask.Column.Users);

                FillGrid();
            }
        }

        protected void btnAddSchedule_Click(object sender, EventArgs e)
        {
            rwSchedules.NavigateUrl = @"/pages/new/ScheduleDetails.aspx?task_id=" + ucCategoryTasks.TaskID.ToString();
            Session["ScheduleTaskID"] = -1;
            rwSchedules.VisibleOnPageLoad = true;

            rwSchedules.Width = Unit.Pixel(900);
            rwSchedules.Height = Unit.Pixel(700);
        }

        protected void lbSubmit_Command(object sender, CommandEventArgs e)
        {
            if (e.CommandName == "SubmitSchedule")
            {

                rwSchedules.VisibleOnPageLoad = false;

                int ScheduleTaskID = Convert.ToInt32(e.CommandArgument);

                var scheduleTask = dataContext.ScheduleTasks.FirstOrDefault(m => m.ScheduleTaskID == ScheduleTaskID);

                if (scheduleTask == null)
                {
                    return;
                }

                RunLog log = new RunLog();

                log.TaskID = scheduleTask.TaskID;
                log.PriorityID = scheduleTask.PriorityID;
                log.Comment = scheduleTask.Comment;
                // Queued, not scheduled, and owned by the current user, which marks the row as a
                // manual run.
                log.StatusID = (byte)StatusID.Queued;
                log.QueueTime = DateTime.Now;
                log.Scheduled = false;
                log.UserID = userInfo.UserID;
                log.ScheduleTaskID = ScheduleTaskID;

                // Uses the schedule of the first link, the same one whose LastScheduleRun the grid
                // shows.
                var schedule = dataContext.Schedules.Single(m => m.ScheduleID == scheduleTask.TaskSchedules.First().ScheduleID);
                schedule.LastScheduleRun = DateTime.Now;


                // Only parameter IDs are copied into the run.
                foreach (var parameter in scheduleTask.ScheduleTaskParameters)
                {
                    RunParameter runParameter = new RunParameter();
                    runParameter.ParameterID = parameter.ParameterID;
                    log.RunParameters.Add(runParameter);
                }

                dataContext.RunLogs.InsertOnSubmit(log);
                // Submitting first makes the inserted row's RunID available for the command and
                // the message below.
                dataContext.SubmitChanges();

                var sql = SettingsService.UpdateParametersCommand;
                // The format takes the new RunID as argument 0 and the schedule task ID as
                // argument 1.
                dataContext.ExecuteCommand(string.Format(sql, log.RunID, ScheduleTaskID));

                lblTaskSubmitted.Text = "Submitted: Run ID = " + log.RunID.ToString();
            }
        }

        protected void lbUsers_Command(object sender, CommandEventArgs e)
        {
            string id = string.Empty;
            if (e.CommandName == "OpenUsers")
            {
                id = e.CommandArgument.ToString();
            }

            // The users, linked-schedules and input pages all share the rwScheduleUsers window, so
            // opening one replaces whatever it showed.
            rwScheduleUsers.NavigateUrl = @"/pages/new/ScheduleUsers.aspx?schedule_task_id=" + id;
            rwScheduleUsers.VisibleOnPageLoad = true;

            rwScheduleUsers.Width = Unit.Pixel(900);
            rwScheduleUsers.Height = Unit.Pixel(700);
        }        

        protected void lbLinkedSchedules_Command(object sender, CommandEventArgs e)
        {
            string id = string.Empty;
            if (e.CommandName == "OpenLinkedSchedules")
            {
                id = e.CommandArgument.ToString();
            }

            rwScheduleUsers.NavigateUrl = @"/pages/new/ScheduleLinkedSchedules.aspx?schedule_task_id=" + id;
            rwScheduleUsers.VisibleOnPageLoad = true;

            rwScheduleUsers.Width = Unit.Pixel(900);
            rwScheduleUsers.Height = Unit.Pixel(700);
        }

        protected void lbInput_Command(object sender, CommandEventArgs e)
        {
            string id = string.Empty;
            if (e.CommandName == "OpenInput")
            {
                id = e.CommandArgument.ToString();
            }

            // Unlike the users page, the input page also receives the currently selected task ID.
            rwScheduleUsers.NavigateUrl = @"/pages/new/ScheduleInput.aspx?task_id=" + ucCategoryTasks.TaskID + "&schedule_task_id=" + id;
            rwScheduleUsers.VisibleOnPageLoad = true;

            rwScheduleUsers.Width = Unit.Pixel(900);
            rwScheduleUsers.Height = Unit.Pixel(700);
        }
    }
}
