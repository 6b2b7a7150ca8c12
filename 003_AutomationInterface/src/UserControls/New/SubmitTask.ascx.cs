/*
 * Lets a user pick a task, fill in its parameters and queue a one-off run, and lists the saved
 * schedules for that task with actions to add, edit, delete, run or configure them. The TaskID
 * chosen in ucCategoryTasks drives everything: it feeds the parameter grid, the default priority
 * and the schedule grid query. Detail views open in RadWindows by setting NavigateUrl and
 * VisibleOnPageLoad during a postback, and the schedule editor gets its ScheduleTaskID through
 * Session. Those windows call back through the page's RadAjaxManager with string arguments that
 * close them, refresh the grid or open trigger details.
 */
using Automation.Foundation;
using Automation.Foundation.Data;
using Automation.Interface.UserControls.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Telerik.Web.UI;

namespace Automation.Interface.UserControls.New
{
    public class SubmitTask : UserControl
    {
        protected CategoryTasks ucCategoryTasks;
        protected Label lblTaskSubmitted;
        protected Button btnSubmit;
        protected CheckBox cbNotifyOnlyMe;
        protected RadComboBox rcbPriority;
        protected TaskParameters ucTaskParameters;
        protected TextBox tbComment;
        protected RadGrid rgSchedules;
        protected RadWindowManager RadWindowManager1;
        protected RadWindow rwSchedules;
        protected RadWindow rwScheduleUsers;
        protected RadWindow rwTriggers;
        protected RadAjaxManager RadAjaxManager1;

        /// <summary>
        /// One data context per control instance, shared by the grid query, the delete handler and
        /// the schedule run handler within a request.
        /// </summary>
        private AutomationDataContext dataContext = new AutomationDataContext(ConnString.Automation);
        private UserInfo userInfo = new UserInfo();
        private SettingsService settings = new SettingsService();

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            // Attached in OnInit on every request, so a task change raised during any postback
            // reaches the handler.
            ucCategoryTasks.TaskChanged += ucCategoryTasks_TaskChanged;
        }

        protected void ucCategoryTasks_TaskChanged(object sender, EventArgs e)
        {
            // FillGrid reloads the parameters and the default priority; Rebind makes the schedule
            // grid raise NeedDataSource again with the new TaskID.
            FillGrid();
            rgSchedules.Rebind();
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            // Priorities and the first fill run only on the initial load, so a postback does not
            // reset the priority the user picked.
            if (IsPostBack == false)
            {
                InitPriorities();
                FillGrid();
            }

            // Maps triggers to updated panels: submitting refreshes the parameters panel, and
            // changing the task refreshes both the parameters and the schedule grid.
            RadAjaxManager1.AjaxSettings.AddAjaxSetting(btnSubmit, ucTaskParameters);

            RadAjaxManager1.AjaxSettings.AddAjaxSetting(ucCategoryTasks, ucTaskParameters);
            RadAjaxManager1.AjaxSettings.AddAjaxSetting(ucCategoryTasks, rgSchedules);

            // Hooked on every load so that ajax requests raised from the client, such as those
            // sent by the pop-up windows, reach manager_AjaxRequest.
            Telerik.Web.UI.RadAjaxManager.GetCurrent(this.Page).AjaxRequest += new Telerik.Web.UI.RadAjaxControl.AjaxRequestDelegate(manager_AjaxRequest);
        }

        private void InitPriorities()
        {
            // Admins get every priority; other users get only those whose Admin flag is false.
            if (userInfo.IsInRole(RoleID.Admin))
            {
                rcbPriority.DataSource = Lookups.Priorities;
            }
            else
            {
                rcbPriority.DataSource = Lookups.Priorities.Where(m => m.Admin == false);
            }
            rcbPriority.DataBind();
        }

        private void FillGrid()
        {
            ucTaskParameters.FillGrid(ucCategoryTasks.TaskID);
            lblTaskSubmitted.Text = string.Empty;

            // The task's DefaultPriorityID setting, or Normal when the task has none.
            int priorityID= settings.GetSetting<int>(SettingSet.Task, ucCategoryTasks.TaskID, SettingStructure.Task.Column.DefaultPriorityID, Convert.ToInt32(PriorityID.Normal));

            if (userInfo.IsInRole(RoleID.Admin))
            {
                rcbPriority.SelectedValue = priorityID.ToString();
            }
            else
            {
                // A non-admin is never preselected High: a task defaulting to High shows Normal,
                // while any other default is kept as is.
                if (priorityID == Convert.ToInt32(PriorityID.High)) { rcbPriority.SelectedValue = Convert.ToInt32(PriorityID.Normal).ToString(); }
                else { rcbPriority.SelectedValue = priorityID.ToString(); }
            }
        }

        protected void rgSchedule_NeedDataSource(object sender, GridNeedDataSourceEventArgs e)
        {
            int task_id=ucCategoryTasks.TaskID;

            List<ScheduleItem> scheduleItems = new List<ScheduleItem>();

            // Only the needed columns are projected, newest schedule first by ID; LastScheduleRun
            // comes from the schedule of the first TaskSchedules link.
            var scheduletasks = dataContext.ScheduleTasks.Where(m => m.TaskID == task_id).
                        Select(s => new
                        {
                            s.ScheduleTaskID,
                            s.ScheduleTaskName,
                            LastScheduleRun = s.TaskSchedules.First().Schedule.LastScheduleRun,                                
                            s.Enabled,
                            s.User.UserName,
                            s.OptionsJson
                        }).OrderByDescending(m => m.ScheduleTaskID).ToList();

            foreach (var scheduletask in scheduletasks)
            {
                ScheduleItem scheduleItem = new ScheduleItem
                {
                    ScheduleTaskID = scheduletask.ScheduleTaskID,
                    ScheduleTaskName = scheduletask.ScheduleTaskName,
                    LastScheduleRun = scheduletask.LastScheduleRun,
                    Enabled = scheduletask.Enabled,
                    UserName = scheduletask.UserName,
                };
                // The Input column reads "Edit" when the schedule's options already hold an Input
                // entry, otherwise "Add".
                scheduleItem.InputName = settings.ExistsOptionJson(SettingStructure.ScheduleTask.Column.Input, scheduletask.OptionsJson) ? "Edit" : "Add";
                scheduleItems.Add(scheduleItem);

                // The user list lives in the settings store, not in ScheduleTasks; with no setting
                // the empty default gives a count of 0.
                List<ScheduleTaskUser> scheduleTaskUsers = settings.GetSetting<List<ScheduleTaskUser>>(SettingSet.ScheduleTask, scheduletask.ScheduleTaskID, SettingStructure.ScheduleTask.Column.Users, new List<ScheduleTaskUser>());

                if (scheduleTaskUsers != null)
                {
                    scheduleItem.UserCount = scheduleTaskUsers.Count;
                }

                // Linked schedules are counted the same way from their own settings column.
                List<ScheduleTaskLinkedSchedule> scheduleTaskLinkedSchedules = settings.GetSetting<List<ScheduleTaskLinkedSchedule>>(SettingSet.ScheduleTask, scheduletask.ScheduleTaskID, SettingStructure.ScheduleTask.Column.LinkedSchedules, new List<ScheduleTaskLinkedSchedule>());

                if (scheduleTaskLinkedSchedules != null)
                {
                    scheduleItem.LinkedScheduleCount = scheduleTaskLinkedSchedules.Count;
                }
            }


            rgSchedules.DataSource = scheduleItems;
        }


        private void manager_AjaxRequest(object sender, AjaxRequestEventArgs e)
        {
            int scheduleTaskID = 0;
            string triggerID;
            // Arguments of the form "scheduleTaskID_triggerID", e.g. "42_7", open TriggerDetails
            // with ScheduleTaskID=42 and ScheduleID=7; an argument without an underscore or with a
            // non-numeric prefix skips this and falls through to the switch, where it matches no
            // case.
            if (e.Argument.Contains("_") && int.TryParse(e.Argument.Split('_')[0], out scheduleTaskID))
            {
                triggerID = e.Argument.Split('_')[1];

                rwTriggers.NavigateUrl = "/pages/new/TriggerDetails.aspx?ScheduleTaskID=" + scheduleTaskID.ToString() + "&ScheduleID=" + triggerID;
                rwTriggers.VisibleOnPageLoad = true;
                rwTriggers.Width = Unit.Pixel(900);
                rwTriggers.Height = Unit.Pixel(700);
            }

            switch (e.Argument)
            {
                // Sent when the schedule windows close: both are hidden, the grid is reloaded to
                // show changes, and the ScheduleTaskID handed over in Session is cleared.
                case "ConfirmClose":
                    rwSchedules.VisibleOnPageLoad = false;
                    rwScheduleUsers.VisibleOnPageLoad = false;
                    rgSchedules.Rebind();

                    Session["ScheduleTaskID"] = null;
                    break;
                // Hides the trigger window so it is not reopened on the next load.
                case "RefreshChild":
                    rwTriggers.VisibleOnPageLoad = false;
                    rwSchedules.DataBind();
                    break;
            }
        }

        protected void ibOpenScheduleDetails_Command(object sender, CommandEventArgs e)
        {
            // Stays empty unless the command is OpenDetails, and that empty value is what goes
            // into Session.
            string scheduleTaskID = string.Empty;

            if (e.CommandName == "OpenDetails")
            {
                scheduleTaskID = e.CommandArgument.ToString();
            }

            rwSchedules.NavigateUrl = "/pages/new/ScheduleDetails.aspx?" +
                "task_id=" + ucCategoryTasks.TaskID;
            // ScheduleDetails reads the schedule to edit from Session; btnAddSchedule_Click stores
            // -1 here instead.
            Session["ScheduleTaskID"] = scheduleTaskID;
            rwSchedules.VisibleOnPageLoad = true;
            rwSchedules.Width = Unit.Pixel(900);
            rwSchedules.Height = Unit.Pixel(700);
        }

        protected void rgSchedules_ItemDataBound(object sender, GridItemEventArgs e)
        {
            if (e.Item is GridDataItem)
            {
                GridDataItem dataItem = e.Item as GridDataItem;
                string scheduleName = dataItem["ScheduleTaskName"].Text;
                LinkButton linkButton = dataItem.FindControl("lbDelete") as LinkButton;
                // JavaScriptStringEncode escapes quotes in the name, so a name like O'Brien does
                // not end the confirm string early; returning the confirm result cancels the
                // postback when the user declines.
                linkButton.Attributes["onclick"] = "return confirm('Are you sure you want to delete " + HttpUtility.JavaScriptStringEncode(scheduleName) + " schedule?')";
            }
        }

        protected void lbDelete_Command(object sender, CommandEventArgs e)
        {
            if (e.CommandName == "DeleteSchedule")
            {
                int ScheduleTaskID = Convert.ToInt32(e.CommandArgument);

                // Schedules are found through their TaskSchedules links, which still exist in the
                // database because nothing is sent until SubmitChanges; all three deletions then
                // go out in that one SubmitChanges.
                dataContext.TaskSchedules.DeleteAllOnSubmit(dataContext.TaskSchedules.Where(m => m.ScheduleTaskID == ScheduleTaskID));
                dataContext.Schedules.DeleteAllOnSubmit(dataContext.Schedules.Where(m => m.TaskSchedules.Any(n => n.ScheduleTaskID == ScheduleTaskID)));
            
                dataContext.ScheduleTasks.DeleteOnSubmit(dataContext.ScheduleTasks.Single(m => m.ScheduleTaskID == ScheduleTaskID));
                dataContext.SubmitChanges();


                // The schedule's users, input and linked schedules are kept in the settings store,
                // so they are removed separately once the database rows are gone.
                settings.DeleteSettingColumn(SettingSet.ScheduleTask, ScheduleTaskID, SettingStructure.ScheduleTask.Column.Users);
                settings.DeleteSettingColumn(SettingSet.ScheduleTask, ScheduleTaskID, SettingStructure.ScheduleTask.Column.Input);
                settings.DeleteSettingColumn(SettingSet.ScheduleTask, ScheduleTaskID, SettingStructure.ScheduleTask.Column.LinkedSchedules);
                rgSchedules.Rebind();
            }
        }

        protected void btnAddSchedule_Click(object sender, EventArgs e)
        {
            rwSchedules.NavigateUrl = "/pages/new/ScheduleDetails.aspx?" +
                "task_id=" + ucCategoryTasks.TaskID;
            Session["ScheduleTaskID"] = -1;
            rwSchedules.VisibleOnPageLoad = true;
            rwSchedules.Width = Unit.Pixel(900);
            rwSchedules.Height = Unit.Pixel(700);
        }

        protected void lbSubmit_Command(object sender, CommandEventArgs e)
        {
            if (e.CommandName == "SubmitSchedule")
            {
                // Hides the schedule window so it does not reopen after this postback.
                rwSchedules.VisibleOnPageLoad = false;

                int ScheduleTaskID = Convert.ToInt32(e.CommandArgument);

                ScheduleTask scheduleTask = dataContext.ScheduleTasks.FirstOrDefault(m => m.ScheduleTaskID == ScheduleTaskID);

                // A schedule deleted in the meantime makes the click do nothing.
                if (scheduleTask == null) { return; }

                // The run takes task, priority and comment from the saved schedule, while status,
                // queue time, user and Scheduled=false mark it as a manual run queued now by the
                // current user.
                RunLog runLog = new RunLog();
                
                runLog.TaskID = scheduleTask.TaskID;
                runLog.PriorityID = scheduleTask.PriorityID;
                runLog.Comment = scheduleTask.Comment;

                runLog.StatusID = Convert.ToByte(StatusID.Queued);
                runLog.QueueTime = DateTime.Now;
                runLog.Scheduled = false;
                runLog.UserID = userInfo.UserID;
                runLog.ScheduleTaskID = ScheduleTaskID;


                // The machine set in the task's options XML wins; when it is missing or blank the
                // application-wide MachineToRun from the service properties JSON is used.
                string machineName = settings.GetOptionXML<string>(SettingStructure.Task.Column.MachineToRun, scheduleTask.Task.TaskOptionsXml);

                if (machineName == null || machineName.Trim().Length == 0)
                {
                    string properties = settings.GetSetting<string>(SettingStructure.Application.Column.AutomationServiceProperties);
                    machineName = settings.GetOptionJson<string>(SettingStructure.Application.Column.MachineToRun, properties);
                }

                if (machineName != null && machineName.Trim().Length > 0)
                {
                    // Only when some machine name was found does the run carry a waiting message
                    // naming it.
                    runLog.RunOptionsXml = settings.SetOptionXML(SettingStructure.Run.Column.WaitingMachineMessage, "Waiting to run on " + machineName + " machine...", runLog.RunOptionsXml);
                }

                // Each run parameter copies only the ParameterID from the schedule's parameters.
                foreach (ScheduleTaskParameter scheduleTaskParameter in scheduleTask.ScheduleTaskParameters)
                {
                    RunParameter runParameter = new RunParameter
                    {
                        ParameterID = scheduleTaskParameter.ParameterID
                    };
                    runLog.RunParameters.Add(runParameter);
                }

                dataContext.RunLogs.InsertOnSubmit(runLog);
                // The run must be inserted first, since the command below is formatted with
                // runLog.RunID as read after this submit.
                dataContext.SubmitChanges();

                string query = SettingsService.UpdateParametersCommand;

                // The command text takes the run ID as its first placeholder and the
                // ScheduleTaskID as its second.
                dataContext.ExecuteCommand(string.Format(query, runLog.RunID, ScheduleTaskID));

                lblTaskSubmitted.Text = "Submitted: Run ID = " + runLog.RunID.ToString();
            }
        }

        protected void lbUsers_Command(object sender, CommandEventArgs e)
        {
            string scheduleTaskID = string.Empty;

            if(e.CommandName == "OpenUsers")
            {
                scheduleTaskID = e.CommandArgument.ToString();
            }

            // Users, linked schedules and input all share the rwScheduleUsers window, so opening
            // one replaces whichever of them was showing.
            rwScheduleUsers.NavigateUrl = "/pages/new/ScheduleUsers.aspx?schedule_task_id=" + scheduleTaskID;
            rwScheduleUsers.VisibleOnPageLoad = true;
            rwScheduleUsers.Width = Unit.Pixel(900);
            rwScheduleUsers.Height = Unit.Pixel(700);
        }

        protected void lbLinkedSchedules_Command(object sender, CommandEventArgs e)
        {
            string scheduleTaskID = string.Empty;
            if (e.CommandName == "OpenLinkedSchedules")
            {
                scheduleTaskID = e.CommandArgument.ToString();
            }

            rwScheduleUsers.NavigateUrl = "/pages/new/ScheduleLinkedSchedules.aspx?schedule_task_id=" + scheduleTaskID;
            rwScheduleUsers.VisibleOnPageLoad = true;
            rwScheduleUsers.Width = Unit.Pixel(900);
            rwScheduleUsers.Height = Unit.Pixel(700);
        }

        protected void lbInput_Command(object sender, CommandEventArgs e)
        {
            string scheduleTaskID = string.Empty;
            if (e.CommandName == "OpenInput")
            {
                scheduleTaskID = e.CommandArgument.ToString();
            }

            // The input page gets both the current TaskID and the schedule ID; the schedule ID is
            // empty unless the command is OpenInput.
            rwScheduleUsers.NavigateUrl = "/pages/new/ScheduleInput.aspx?task_id=" + ucCategoryTasks.TaskID.ToString() + "&schedule_task_id=" + scheduleTaskID;
            rwScheduleUsers.VisibleOnPageLoad = true;
            rwScheduleUsers.Width = Unit.Pixel(900);
            rwScheduleUsers.Height = Unit.Pixel(700);
        }

        protected void btnSubmit_Click(object sender, EventArgs e)
        {
            long run_id;
            
            int task_id = ucCategoryTasks.TaskID;
            List<DataParameter> dataParameters;
            // CanAdd returns the parameter values in dataParameters; when it returns false nothing
            // is queued and the submitted message is cleared.
            if (ucTaskParameters.CanAdd(out dataParameters) == true)
            {
                Tasks tasks = new Tasks();
                // The run uses the priority chosen in the combo, converted to a byte, the comment
                // and the notify-only-me flag, and Add returns the new run ID shown to the user.
                run_id = tasks.Add(task_id, Convert.ToByte(rcbPriority.SelectedValue), tbComment.Text, dataParameters, cbNotifyOnlyMe.Checked, false, UserInfo.AccountName);
                lblTaskSubmitted.Text = "Submitted: Run ID = " + run_id.ToString();
            }
            else
            {
                lblTaskSubmitted.Text = string.Empty;
            }
        }
  
    }
}
