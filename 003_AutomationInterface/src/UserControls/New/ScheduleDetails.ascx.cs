/*
 * Creates or edits a schedule for the task named by "task_id" and lists the triggers attached to
 * that schedule. The schedule being edited is identified by a session value, where -1 means a new
 * schedule. On the first request FillGrid and FillSchedule load the parameter grid and the form
 * fields. Saved validates the form and inserts or updates the schedule through one shared data
 * context. The trigger buttons call Saved first, so a new schedule already has a database ID when
 * a trigger window opens. The trigger grid is built from the TaskSchedules links for the current
 * schedule.
 */
using Automation.Foundation;
using Automation.Foundation.Data;
using Automation.Interface.App;
using System;
using System.Collections.Generic;
using System.Linq;
using Telerik.Web.UI;
using Telerik.Web.UI.GridExcelBuilder;
using System.Web.UI.WebControls;
using System.Web.UI;

namespace Automation.Interface.UserControls.New
{
    public partial class ScheduleDetails : System.Web.UI.UserControl
    {
        #region Private Variables

        /// <summary>
        /// One context serves every handler in a request; Saved and lbDelete_Command queue their
        /// changes on it and commit them with its SubmitChanges.
        /// </summary>
        private AutomationDataContext dataContext = new AutomationDataContext(ConnString.Automation);
        private UserInfo userInfo = new UserInfo();
        private SettingsService settings = new SettingsService();
        private Support support = new Support();

        #endregion

        #region Private Properties

        /// <summary>
        /// Returns -1 when "task_id" is missing or not an integer; Page_Load then ends the
        /// response.
        /// </summary>
        private int TaskID
        {
            get
            {
                if (Request.QueryString["task_id"] != null)
                {
                    int taskId;
                    return int.TryParse(Request.QueryString["task_id"], out taskId) ? taskId : -1;
                }

                return -1;
            }
        }

        /// <summary>
        /// Kept in session under "ScheduleTaskID", so it survives postbacks; Saved sets it after
        /// inserting a new schedule so later trigger actions use the new ID.
        /// </summary>
        private int ScheduleTaskID
        {
            get
            {
                if (Session["ScheduleTaskID"] != null)
                {
                    int taskId;
                    return int.TryParse(Session["ScheduleTaskID"].ToString(), out taskId) ? taskId : -1;
                }

                return -1;
            }
            set
            {
                Session["ScheduleTaskID"] = value;
            }
        }
        #endregion

        /// <summary>
        /// Without a valid task the response ends at once. Otherwise the AJAX links and the
        /// parameter control's schedule mode and ID are set on every request, postbacks included,
        /// so the control always matches the current session value.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            if (TaskID != -1)
            {
                if (!IsPostBack)
                {
                    FillGrid();
                    FillSchedule();
                }
            }
            else
            {
                Response.End();
            }

            RadAjaxManager1.AjaxSettings.AddAjaxSetting(btnSchedule, ucTaskParameters);
            RadAjaxManager1.AjaxSettings.AddAjaxSetting(rgSchedules, ucTaskParameters);

            ucTaskParameters.Schedule = true;
            ucTaskParameters.ScheduleTaskID = ScheduleTaskID;
        }
        #region Private Methods
        private void FillSchedule()
        {
            // The query is deferred; Any and Single below run it against the database.
            var scheduleTasks = dataContext.ScheduleTasks.Where(m => m.ScheduleTaskID == ScheduleTaskID);

            rcbPriority.DataSource = Lookups.Priorities;
            rcbPriority.DataBind();

            // The default priority comes from the task's settings, or Normal when unset, and an
            // existing schedule's own priority overwrites it below.
            rcbPriority.SelectedValue = settings.GetSetting<int>(SettingSet.Task, TaskID, SettingStructure.Task.Column.DefaultPriorityID, (int)PriorityID.Normal).ToString();

            // A schedule ID that doesn't exist in the database, such as a stale session value, is
            // treated like a new schedule.
            if (ScheduleTaskID == -1 || !scheduleTasks.Any())
            {
                // A new schedule offers a non-admin no admin priority either.
                if (!userInfo.IsInRole(RoleID.Admin)) rcbPriority.Items.Remove(rcbPriority.Items.FindItemByValue("1"));
                return;
            }
            var scheduleTask = scheduleTasks.Single();

            // Each stored parameter is copied into a DataParameter; a null binary value stays null
            // instead of becoming an empty array.
            if (scheduleTask.ScheduleTaskParameters.Count > 0)
            {
                List<DataParameter> parameters = new List<DataParameter>();
                foreach (var p in scheduleTask.ScheduleTaskParameters)
                {
                    parameters.Add(new DataParameter()
                    {
                        ParameterID = p.ParameterID,
                        Value = p.ParameterXml,
                        ValueBytes = p.ParameterBinary == null ? null : p.ParameterBinary.ToArray()
                    });
                }
                ucTaskParameters.SetParameters(parameters);
            }

            rtbComment.Text = scheduleTask.Comment;
            rcbPriority.SelectedValue = scheduleTask.PriorityID.ToString();
            // This parses as (priority is admin && user is admin) || priority is not admin.
            // Example: an admin priority with a non-admin user gives false, so the combo is
            // disabled and the user can't change it; a non-admin priority enables it for everyone.
            rcbPriority.Enabled = Lookups.Priorities.Where(m => m.PriorityID == scheduleTask.PriorityID).Single().Admin
                && userInfo.IsInRole(RoleID.Admin) || !Lookups.Priorities.Where(m => m.PriorityID == scheduleTask.PriorityID).Single().Admin;

            // When a non-admin may edit the priority, the item with value "1" is removed from the
            // choices.
            if (rcbPriority.Enabled && !userInfo.IsInRole(RoleID.Admin))
            {
                rcbPriority.Items.Remove(rcbPriority.Items.FindItemByValue("1"));
            }

            rtbScheduleName.Text = scheduleTask.ScheduleTaskName;
            cbEnabled.Checked = scheduleTask.Enabled;
        }
        private void FillGrid()
        {
            ucTaskParameters.FillGrid(TaskID);
        }
        /// <summary>
        /// Returns true only after SubmitChanges; it returns false without writing when the
        /// parameter control rejects its input, the name is blank, or a new schedule's name is
        /// already taken.
        /// </summary>
        private bool Saved()
        {
            List<DataParameter> parameterList;
            bool canAdd;
            canAdd = ucTaskParameters.CanAdd(out parameterList);
            if (canAdd)
            {
                lblScheduleError.Text = String.Empty;
                if (rtbScheduleName.Text.Trim().Length == 0)
                {
                    lblScheduleError.Text = "Please enter Schedule name";
                    return false;
                }
                if (ScheduleTaskID == -1)
                {
                    // Uniqueness is checked only when creating: the trimmed name is compared with
                    // the other schedules of the same task.
                    int existScheduleName = dataContext.ScheduleTasks.Where(m => m.TaskID == TaskID && m.ScheduleTaskName == rtbScheduleName.Text.Trim()).Any() == false ? 0 : 1;
                    if (existScheduleName == 1)
                    {
                        lblScheduleError.Text = "Schedule name for the task must be unique";
                        return false;
                    }
                }
                UserInfo ui = new UserInfo();
                // This object is filled and inserted only in the create branch; after
                // SubmitChanges its generated ScheduleTaskID is read back.
                ScheduleTask scheduleTask = new ScheduleTask();
                if (ScheduleTaskID == -1)
                {
                    foreach (DataParameter item in parameterList)
                    {
                        scheduleTask.ScheduleTaskParameters.Add(CreateScheduleParameter(item));
                    }
                    scheduleTask.ScheduleTaskName = rtbScheduleName.Text.Trim();
                    // The comment is stored only when it isn't blank, and the untrimmed text is
                    // kept.
                    if (rtbComment.Text.Trim().Length > 0)
                        scheduleTask.Comment = rtbComment.Text;
                    scheduleTask.TaskID = TaskID;
                    scheduleTask.PriorityID = Convert.ToByte(rcbPriority.SelectedValue);
                    scheduleTask.Enabled = cbEnabled.Checked;
                    scheduleTask.UserID = ui.UserID;
                    scheduleTask.Updated = DateTime.Now;
                    scheduleTask.Created = DateTime.Now;
                    dataContext.ScheduleTasks.InsertOnSubmit(scheduleTask);
                }
                else
                {
                    var scheduledTask = dataContext.ScheduleTasks.Single(m => m.ScheduleTaskID == ScheduleTaskID);

                    // The existing parameters are deleted and replaced by the current list, both
                    // in the same submit.
                    dataContext.ScheduleTaskParameters
                        .DeleteAllOnSubmit(scheduledTask.ScheduleTaskParameters
                        .Where(m => m.ScheduleTaskID == ScheduleTaskID));

                    foreach (DataParameter item in parameterList)
                    {
                        scheduledTask.ScheduleTaskParameters.Add(CreateScheduleParameter(item));
                    }

                    // A blank comment clears the stored comment to null.
                    scheduledTask.Comment = rtbComment.Text.Trim().Length > 0 ? rtbComment.Text : null;

                    scheduledTask.Enabled = cbEnabled.Checked;
                    scheduledTask.ScheduleTaskName = rtbScheduleName.Text.Trim();
                    scheduledTask.PriorityID = Convert.ToByte(rcbPriority.SelectedValue);

                }

                // One SubmitChanges commits the insert or update together with the parameter
                // changes.
                dataContext.SubmitChanges();

                if (ScheduleTaskID == -1)
                {
                    // Only after a create, the generated ID is copied into the session, and the
                    // task's users with their run and notification flags are copied into the new
                    // schedule's Users setting.
                    ScheduleTaskID = scheduleTask.ScheduleTaskID;
                    var users = dataContext.TaskUsers
                        .Where(m => m.TaskID == TaskID)
                        .Select(m => new { m.UserID, m.CanRun, m.NotifyOnStart, m.NotifyOnSuccess, m.NotifyOnFailure });
                    if (users.Count() > 0)
                    {
                        List<ScheduleTaskUser> scheduleUsers = new List<ScheduleTaskUser>();

                        foreach (var item in users)
                        {
                            scheduleUsers.Add(new ScheduleTaskUser()
                            {
                                UserID = item.UserID,
                                CanRun = item.CanRun,
                                NotifyOnStart = item.NotifyOnStart,
                                NotifyOnFailure = item.NotifyOnFailure,
                                NotifyOnSuccess = item.NotifyOnSuccess
                            });
                        }

                        settings.SetSetting(SettingSet.ScheduleTask, ScheduleTaskID, SettingStructure.ScheduleTask.Column.Users, scheduleUsers);
                    }
                }

                return true;
            }

            return false;
        }
        #endregion

        /// <summary>
        /// Saving first guarantees a real schedule task ID. The window argument is
        /// "&lt;scheduleTaskId&gt;_&lt;scheduleId&gt;", for example "12_5".
        /// </summary>
        protected void ibOpenTriggerDetails_Command(object sender, CommandEventArgs e)
        {
            if (Saved())
            {
                if (e.CommandName == "OpenDetails")
                {
                    string ScheduleID = e.CommandArgument.ToString();
                    string stOpenWindow = "<script>OpenTriggerWindow('" + ScheduleTaskID.ToString() + "_" + ScheduleID.ToString() + "')</script>";
                    ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "OpenTriggerWindow", stOpenWindow, false);
                }
            }
        }

        protected void btnAddTrigger_Click(object sender, EventArgs e)
        {
            if (Saved())
            {
                // "-1" as the schedule part asks the trigger window for a new trigger.
                string stOpenWindow = "<script>OpenTriggerWindow('" + ScheduleTaskID.ToString() + "_" + "-1" + "')</script>";
                ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "OpenTriggerWindow", stOpenWindow, false);
            }
        }

        protected void lbDelete_Command(object sender, CommandEventArgs e)
        {
            if (e.CommandName == "DeleteSchedule")
            {
                // The link row and the schedule row are deleted together; Single throws unless
                // exactly one row matches, for example when the schedule isn't linked to this
                // schedule task.
                int ScheduleID = Convert.ToInt32(e.CommandArgument);
                dataContext.TaskSchedules.DeleteOnSubmit(dataContext.TaskSchedules.Where(m => m.ScheduleID == ScheduleID && m.ScheduleTaskID == ScheduleTaskID).Single());
                dataContext.Schedules.DeleteOnSubmit(dataContext.Schedules.Where(m => m.ScheduleID == ScheduleID).Single());
                dataContext.SubmitChanges();
                rgSchedules.Rebind();
            }
        }

        protected void btnSchedule_Click(object sender, EventArgs e)
        {
            if (Saved())
            {
                string script = "<script>CloseOnSubmit()</script>";
                ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "CloseOnSubmit", script, false);
            }
        }

        /// <summary>
        /// Null values leave the entity's binary or XML column at its default.
        /// </summary>
        private ScheduleTaskParameter CreateScheduleParameter(DataParameter parameter)
        {
            ScheduleTaskParameter scheduleTaskParameter = new ScheduleTaskParameter();
            scheduleTaskParameter.ParameterID = parameter.ParameterID;
            if (parameter.Value != null)
                scheduleTaskParameter.ParameterXml = parameter.Value;
            if (parameter.ValueBytes != null)
                scheduleTaskParameter.ParameterBinary = parameter.ValueBytes;
            return scheduleTaskParameter;
        }

        protected void btnCancel_Click(object sender, EventArgs e)
        {
            string script = "<script>CloseOnSubmit()</script>";
            ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "CloseOnSubmit", script, false);
        }

        protected void rgSchedule_NeedDataSource(object sender, GridNeedDataSourceEventArgs e)
        {
            List<TriggerItem> scheduleList = new List<TriggerItem>();
            // The linked schedule IDs are read first, then the matching schedules are loaded.
            List<int> taskSchedules = dataContext.TaskSchedules.Where(m => m.ScheduleTaskID == ScheduleTaskID).Select(m => m.ScheduleID).ToList();
            foreach (var s in dataContext.Schedules.Where(m => taskSchedules.Contains(m.ScheduleID)))
            {
                // A schedule with neither a name nor a description is passed to SetupScheduleName
                // before those fields are copied into the grid item.
                if (s.ScheduleName == null && s.ScheduleDescription == null)
                    support.SetupScheduleName(s);
                TriggerItem ti = new TriggerItem()
                {
                    ScheduleID = s.ScheduleID,
                    TriggerName = s.ScheduleName,
                    TriggerDescription = s.ScheduleDescription
                };
                scheduleList.Add(ti);
            }
            rgSchedules.DataSource = scheduleList;
        }

        protected void rgSchedules_ItemDataBound(object sender, GridItemEventArgs e)
        {
            if (e.Item is GridDataItem)
            {
                GridDataItem item = e.Item as GridDataItem;
                // The trigger name is JavaScript-encoded before it goes into the confirm text, so
                // quotes in the name can't end the string literal; the delete postback runs only
                // when the user confirms.
                string triggerName = item["TriggerName"].Text;
                ((LinkButton)item.FindControl("lbDelete")).Attributes["onclick"] = "return confirm('Are you sure you want to delete " + System.Web.HttpUtility.JavaScriptStringEncode(triggerName) + " trigger?')";
            }
        }
    }
}
