/*
 * Edits the Input entry inside a task's OptionsJson document, for the task named by the task_id
 * query string value. Fill runs on the first load and copies any stored input into the text box.
 * The save handler checks the length, writes or removes the Input key through SettingsService,
 * submits the change, and then asks the client page to close.
 */
using Automation.Foundation;
using System;
using System.Linq;
using System.Web.UI;
using Telerik.Web.UI;
using Automation.Foundation.Data;

namespace Automation.Interface.UserControls.Develop
{
    public partial class TaskInput : System.Web.UI.UserControl
    {
        SettingsService settings = new SettingsService();
        protected void Page_Load(object sender, EventArgs e)
        {

            if (!IsPostBack)
            {
                Fill();
            }
        }

        /// <summary>
        /// Fill any JSON 'document' properties.
        /// </summary>
        private void Fill()
        {
            if (TaskID != -1)
            {
                using (AutomationDataContext dc = new AutomationDataContext(ConnString.Automation))
                {
                    var myTask = dc.Tasks.FirstOrDefault(t => t.TaskID == TaskID);
                    if (myTask != null)
                    {
                        // GetOptionJson reads the Input key from the task's OptionsJson string.
                        // Null or empty input leaves the text box as it is.
                        var input = settings.GetOptionJson<string>(Automation.Foundation.Data.SettingStructure.Task.Column.Input, myTask.OptionsJson);
                        if (input != null && input.Length > 0)
                        {
                            this.rtbTaskInput.Text = input;
                        }
                    }
                }
            }
        }

        protected void btnSaveAndClose_Click(object sender, EventArgs e)
        {
            if (this.rtbTaskInput.Text != null)
            {
                // Over-long text stops the save before the close script is registered, so the
                // dialog stays open and shows the error.
                if (this.rtbTaskInput.Text.Length > SettingsService.MaxInputStringSize)
                {
                    this.lblError.Text = "Task input is too long. Maximum length is " + SettingsService.MaxInputStringSize.ToString() + " characters.";
                    return;
                }
                else
                {
                    this.lblError.Text = string.Empty;
                }
                using (AutomationDataContext dc = new AutomationDataContext(ConnString.Automation))
                {
                    Automation.Foundation.Data.Task myTask = dc.Tasks.FirstOrDefault(t => t.TaskID == TaskID);
                    if (myTask != null)
                    {
                        // Whitespace-only text removes the Input key rather than storing blanks.
                        // Any other text is stored untrimmed.
                        if (this.rtbTaskInput.Text.Trim().Length == 0)
                        {
                            myTask.OptionsJson = settings.DeleteOptionJson(Automation.Foundation.Data.SettingStructure.Task.Column.Input, myTask.OptionsJson);
                        }
                        else
                        {
                            myTask.OptionsJson = settings.SetOptionJson(Automation.Foundation.Data.SettingStructure.Task.Column.Input, this.rtbTaskInput.Text, myTask.OptionsJson);
                        }
                        // When no task matches the ID, nothing is saved, but the dialog is still
                        // closed below.
                        dc.SubmitChanges();
                    }
                }
            }
            string csname1 = "CloseOnSubmit";
            string cstext1 = "<script>CloseOnSubmit()</script>";
            ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), csname1, cstext1, false);
        }

        /// <summary>
        /// Returns the task_id query string value, or -1 when it is missing or not a valid int.
        /// </summary>
        private int TaskID
        {
            get
            {
                if (Request.QueryString["task_id"] != null)
                {
                    // get task ID to edit
                    int tID;
                    if (int.TryParse(Request.QueryString["task_id"], out tID))
                    {
                        return tID;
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
    }
}
