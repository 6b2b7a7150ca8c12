/*
 * Edits the list of schedules linked to the schedule task named in the query string, keeping that
 * list in one settings column rather than in a table of its own. The ucCategoryTasks control picks
 * a task, and its TaskChanged event refills the schedule combo with that task's schedules. Adding
 * or deleting a link reads the whole list from SettingsService, changes it in memory, writes it
 * back through SetParameters and rebinds the grid. On each NeedDataSource the grid rebuilds its
 * rows from the stored list, joining each entry to ScheduleTasks for names and pruning entries
 * whose schedule no longer exists.
 */
using Automation.Foundation;
using Automation.Foundation.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Telerik.Web.UI;

namespace Automation.Interface.UserControls.New
{
    public class ScheduleLinkedSchedules : System.Web.UI.UserControl
    {
        protected RadScriptManager RadScriptManager1;
        protected Automation.Interface.UserControls.Common.CategoryTasks ucCategoryTasks;
        protected RadComboBox rcbScheduleTasks;
        protected RadComboBox rcbLinkedScheduleEvents;
        protected Button btnAddLinkedSchedule;
        protected Label lblError;
        protected RadGrid rgLinkedSchedules;
        protected Button btnCancel;
        protected RadAjaxManager RadAjaxManager1;

        /// <summary>
        /// Parsed again on every access; -1 when schedule_task_id is missing or not an integer, so
        /// "12a" gives -1, which Page_Load treats as a reason to end the response.
        /// </summary>
        private int ScheduleTaskID
        {
            get
            {
                if (Request.QueryString["schedule_task_id"] != null)
                {
                    int scheduleTaskID;
                    if (int.TryParse(Request.QueryString["schedule_task_id"], out scheduleTaskID)){
                        return scheduleTaskID;
                    }
                    else
                {
                    return -1;
                }
                }
                else
            {
                return -1;
            }
            }
        }

        /// <summary>
        /// Created with each instance of the control, and shared by all handlers below.
        /// </summary>
        private AutomationDataContext dataContext = new AutomationDataContext(ConnString.Automation);
        private SettingsService settings = new SettingsService();

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            // Wiring the handler in OnInit lets a task change in ucCategoryTasks refill the
            // schedule combo during the same postback.
            ucCategoryTasks.TaskChanged += new EventHandler(ucCategoryTasks_TaskChanged);
        }

        protected void ucCategoryTasks_TaskChanged(object sender, EventArgs e)
        {
            FillShedulePickList();
        }


        protected void Page_Load(object sender, EventArgs e)
        {
            if (ScheduleTaskID == -1)
            {
                // Ends the request so nothing is rendered for a missing or invalid id.
                Response.End();
            }

            if (!IsPostBack)
            {
                // Single throws if no schedule task has this id.
                this.Page.Title = "Link the schedules to run after the schedule: " +
                    dataContext.ScheduleTasks.Single(m => m.ScheduleTaskID == ScheduleTaskID).ScheduleTaskName;

                // Both combos are bound only on first load; after that the schedule combo changes
                // only when the task changes.
                Init();
                FillShedulePickList();
            }
        }


        private void Init()
        {
            rcbLinkedScheduleEvents.DataSource = Lookups.LinkedScheduleEvents;
            rcbLinkedScheduleEvents.DataBind();
        }

        private void FillShedulePickList()
        {
            // Lists only schedules of the task currently chosen in ucCategoryTasks; if none match,
            // the combo is empty and the add handler reports that no schedule is selected.
            var scheduleTasks = dataContext.ScheduleTasks.Where(m =>
                m.TaskID == ucCategoryTasks.TaskID).Select(m => new { m.ScheduleTaskID, m.ScheduleTaskName }).ToList();

            rcbScheduleTasks.DataSource = scheduleTasks;
            rcbScheduleTasks.DataBind();
        }

        protected void btnCancel_Click(object sender, EventArgs e)
        {
            // Calls CloseOnSubmit, a client function the hosting page must define.
            string scriptString = "<script>CloseOnSubmit()</script>";
            ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "CloseOnSubmit", scriptString, false);
        }

        protected void rgLinkedSchedules_NeedDataSource(object sender, GridNeedDataSourceEventArgs e)
        {
            List<ScheduleLinkedSchedule> output = new List<ScheduleLinkedSchedule>();
            // Without the setting the grid gets an empty list.
            if (settings.Exists(SettingSet.ScheduleTask, ScheduleTaskID, SettingStructure.ScheduleTask.Column.LinkedSchedules))
            {
                List<ScheduleTaskLinkedSchedule> linkedSchedulesParameters = settings.GetSetting(SettingSet.ScheduleTask,
                    ScheduleTaskID, SettingStructure.ScheduleTask.Column.LinkedSchedules, new List<ScheduleTaskLinkedSchedule>()).ToList();
                // Enumerates a copy, because the else branch removes entries from
                // linkedSchedulesParameters, and changing a list while enumerating it throws.
                foreach (ScheduleTaskLinkedSchedule item in linkedSchedulesParameters.ToList())
                {
                    var schedule = dataContext.ScheduleTasks.Where(m => m.ScheduleTaskID == item.LinkedScheduleTaskID).Select(m => new { Name = m.ScheduleTaskName, m.Task.TaskName, 
                        CategoryName = m.Task.TaskCategory.CategoryName }).FirstOrDefault();
                    if (schedule != null)
                    {
                        // EventName stays null when the stored EventID has no match in
                        // Lookups.LinkedScheduleEvents.
                        output.Add(new ScheduleLinkedSchedule
                        {
                            LinkedScheduleTaskID = item.LinkedScheduleTaskID,
                            ScheduleName = schedule.Name,
                            EventName = Lookups.LinkedScheduleEvents.Where(m => m.EventID == item.EventID).Select(m => m.Name).FirstOrDefault(),
                            ScheduleTask = schedule.TaskName,
                            ScheduleCategory = schedule.CategoryName
                        });
                    }
                    else
                    {
                        // An entry whose linked schedule was deleted is dropped and the setting is
                        // written back at once, once per stale entry.
                        linkedSchedulesParameters.RemoveAll(m => m.LinkedScheduleTaskID == item.LinkedScheduleTaskID);
                        SetParameters(linkedSchedulesParameters);
                    }
                }
            }
            rgLinkedSchedules.DataSource = output;
        }

        protected void rgLinkedSchedules_ItemDataBound(object sender, GridItemEventArgs e)
        {
            if (e.Item is GridDataItem)
            {
                GridDataItem item = e.Item as GridDataItem;
                // JavaScriptStringEncode escapes quotes in the name so it cannot end the confirm
                // string early.
                string scheduleName = item["ScheduleName"].Text;
                (item.FindControl("lbDelete") as LinkButton).Attributes["onclick"] = "return confirm('Are you sure you want to remove " + HttpUtility.JavaScriptStringEncode(scheduleName) + " linked schedule?')";
            }
        }

        protected void lbDelete_Command(object sender, CommandEventArgs e)
        {
            if (e.CommandName == "Delete")
            {
                // The row's CommandArgument carries the linked schedule task id.
                int LinkedScheduleTaskID = Convert.ToInt32(e.CommandArgument);
                List<ScheduleTaskLinkedSchedule> linkedSchedulesParameters = settings.GetSetting<List<ScheduleTaskLinkedSchedule>>(SettingSet.ScheduleTask,
                    ScheduleTaskID, SettingStructure.ScheduleTask.Column.LinkedSchedules);
                // Removes every entry with that id, duplicates included.
                linkedSchedulesParameters.RemoveAll(m => m.LinkedScheduleTaskID == LinkedScheduleTaskID);
                SetParameters(linkedSchedulesParameters);
                // Rebind raises NeedDataSource again, so the grid reloads from the stored setting.
                rgLinkedSchedules.Rebind();
            }
        }

        private void SetParameters(List<ScheduleTaskLinkedSchedule> linkedSchedules)
        {
            // An empty list removes the column instead of storing an empty list.
            if (linkedSchedules.Count > 0)
            {
                settings.SetSetting(SettingSet.ScheduleTask, ScheduleTaskID, SettingStructure.ScheduleTask.Column.LinkedSchedules, linkedSchedules);
            }
            else
            {
                settings.DeleteSettingColumn(SettingSet.ScheduleTask, ScheduleTaskID, SettingStructure.ScheduleTask.Column.LinkedSchedules);
            }
        }

        protected void btnAddLinkedSchedule_Click(object sender, EventArgs e)
        {
            // Returns with no message when no event is selected.
            if (rcbLinkedScheduleEvents.SelectedValue.Trim().Length == 0)
            {
                return;
            }
            lblError.Text = string.Empty;
            int scheduleTaskID;
            // An empty combo or a non-numeric value, such as an empty string, counts as no
            // selection.
            if (rcbScheduleTasks.Items.Count == 0 || !int.TryParse(rcbScheduleTasks.SelectedValue, out scheduleTaskID))
            {
                lblError.Text = "Task Schedule must be selected";
                return;
            }
            // Checks again that the schedule exists, because it may have been deleted after the
            // combo was bound.
            if (!dataContext.ScheduleTasks.Any(m =>m.ScheduleTaskID == scheduleTaskID))
            {
                lblError.Text= "Task Schedule ID does not exist";
                return;
            }
            List<ScheduleTaskLinkedSchedule> linkedSchedulesParameters = settings.GetSetting(SettingSet.ScheduleTask,
                    ScheduleTaskID, SettingStructure.ScheduleTask.Column.LinkedSchedules, new List<ScheduleTaskLinkedSchedule>());
            // Duplicates are judged by linked id only, so a schedule can be linked once whatever
            // the event.
            if (linkedSchedulesParameters.Any(m => m.LinkedScheduleTaskID == Convert.ToInt32(rcbScheduleTasks.SelectedValue)))
            {
                lblError.Text = "Task schedule was added already";
                return;
            }
            // Convert.ToInt32 throws FormatException if the selected event value is not numeric.
            int eventID = Convert.ToInt32(rcbLinkedScheduleEvents.SelectedValue);
            linkedSchedulesParameters.Add(new ScheduleTaskLinkedSchedule
            {
                LinkedScheduleTaskID = scheduleTaskID,
                EventID = eventID
            });
            // Saves the extended list, then Rebind shows the new row.
            SetParameters(linkedSchedulesParameters);
            rgLinkedSchedules.Rebind();
        }
    }
}
