/*
 * Edits the input string stored for one schedule task, using the owning task's input as both
 * fallback and baseline. Both ids come from the query string. Fill runs only on the first request:
 * it shows the schedule task's own input if it has one, and otherwise the task's input. On save,
 * text equal to the task's input removes the schedule-level entry instead of storing a copy, and
 * any other text is written into the schedule task's options. Either way, a startup script that
 * closes the window is registered.
 */
using Automation.Foundation;
using Automation.Foundation.Data;
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

// Upload Telerik AJAX controls
using Telerik.Web.UI;
using Task = Automation.Foundation.Data.Task;


namespace Automation.Interface.UserControls.Develop
{
    public partial class ScheduleInput : System.Web.UI.UserControl
    {
        /// <summary>
        /// Reads, writes and deletes entries inside the OptionsJson of both tasks and schedule
        /// tasks.
        /// </summary>
        private SettingsService settings = new SettingsService();

        /// <summary>
        /// Returns -1 when task_id is absent or not an integer, so "abc" gives -1; Fill treats -1
        /// as "no id".
        /// </summary>
        private int TaskID
        {
            get
            {
                if (Request.QueryString["task_id"] != null)
                {
                    if (int.TryParse(Request.QueryString["task_id"], out int i))
                    {
                        return i;
                    }
                    return -1;
                }
                return -1;
            }
        }

        /// <summary>
        /// Parsed the same way as TaskID, from schedule_task_id, with -1 meaning absent or
        /// unparsable.
        /// </summary>
        private int ScheduleTaskID
        {
            get
            {
                if (Request.QueryString["schedule_task_id"] != null)
                {
                    if (int.TryParse(Request.QueryString["schedule_task_id"], out int i))
                    {
                        return i;
                    }
                    return -1;
                }
                return -1;
            }
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            // Filling only on the first request keeps the user's edited text from being reset on
            // postback.
            if (!IsPostBack)
            {
                Fill();
            }
        }

        private void Fill()
        {
            // Both ids are required; if either is missing the text box stays empty.
            if (TaskID != -1 && ScheduleTaskID != -1)
            {
                using (AutomationDataContext dataContext = new AutomationDataContext(ConnString.Automation))
                {
                    var scheduleTask = dataContext.ScheduleTasks.FirstOrDefault(m => m.ScheduleTaskID == ScheduleTaskID);
                    if (scheduleTask != null)
                    {
                        string jsonOption = settings.GetOptionJson<string>(SettingStructure.ScheduleTask.Column.Input, scheduleTask.OptionsJson);
                        // Only null is rejected here, so an empty schedule-level value still wins,
                        // and the return skips the task fallback.
                        if (jsonOption != null)
                        {
                            rtbScheduleInput.Text = jsonOption;
                            return;
                        }
                    }

                    var task = dataContext.Tasks.FirstOrDefault(t => t.TaskID == TaskID);
                    if (task != null)
                    {
                        string jsonOption = settings.GetOptionJson<string>(SettingStructure.Task.Column.Input, task.OptionsJson);
                        // Unlike the schedule branch, an empty task input is not shown.
                        if (jsonOption != null && jsonOption.Length > 0)
                        {
                            rtbScheduleInput.Text = jsonOption;
                        }
                    }
                }
            }
        }

        protected void btnSaveAndClose_Click(object sender, EventArgs e)
        {
            if (rtbScheduleInput.Text != null)
            {
                // The length check runs before any database work; overlong text leaves the window
                // open with the message shown.
                if (rtbScheduleInput.Text.Length > SettingsService.MaxInputStringSize)
                {
                    lblError.Text = "Task input is too long. Maximum length is " + SettingsService.MaxInputStringSize.ToString() + " characters.";
                    return;
                }
                lblError.Text = string.Empty;

                using (AutomationDataContext dataContext = new AutomationDataContext(ConnString.Automation))
                {
                    Task task = dataContext.Tasks.FirstOrDefault(t => t.TaskID == TaskID);
                    ScheduleTask scheduleTask = dataContext.ScheduleTasks.FirstOrDefault(m => m.ScheduleTaskID == ScheduleTaskID);

                    // If either record is missing nothing is saved, but the window is still closed
                    // below.
                    if (task != null && scheduleTask != null)
                    {
                        string taskOption = settings.GetOptionJson<string>(SettingStructure.Task.Column.Input, task.OptionsJson);
                        // Example: if the task input is "{}" and the box still holds "{}", the
                        // schedule entry is deleted so the schedule task falls back to the task's
                        // input. Empty text never matches here and is stored below.
                        if (taskOption != null && taskOption.Length > 0 && taskOption == rtbScheduleInput.Text)
                        {
                            scheduleTask.OptionsJson = settings.DeleteOptionJson(SettingStructure.ScheduleTask.Column.Input, scheduleTask.OptionsJson);
                            dataContext.SubmitChanges();
                            string script = "<script>CloseOnSubmit()</script>";
                            ScriptManager.RegisterStartupScript(Page, Page.GetType(), "CloseOnSubmit", script, false);
                            return;
                        }

                        // Any text that differs from the task input, including empty text, is
                        // stored as the schedule-level input.
                        scheduleTask.OptionsJson = settings.SetOptionJson(SettingStructure.ScheduleTask.Column.Input, rtbScheduleInput.Text, scheduleTask.OptionsJson);
                        dataContext.SubmitChanges();
                    }
                }
            }
            // Also reached when the text is null or a record is missing, so the window always
            // closes.
            string script2 = "<script>CloseOnSubmit()</script>";
            ScriptManager.RegisterStartupScript(Page, Page.GetType(), "CloseOnSubmit", script2, false);
        }
    }
}
