/*
 * Shows the stored output or input text of one run in a text box, picking the run and the kind of
 * text from the query string. On the first request Fill reads the run from the database. For
 * output it shows only the run's own value. For input it falls back from the run to its schedule
 * task and then to its task, and the first non-empty value wins. The close button only registers a
 * client script.
 */
using Automation.Foundation;
using Automation.Foundation.Data;
using Automation.Interface.App;
using System;
using System.Linq;
using Telerik.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI;


namespace Automation.Interface.UserControls.History
{
    public partial class RunInputOutput : System.Web.UI.UserControl
    {

        #region Private Variables

        private SettingsService settings = new SettingsService();
        #endregion

        #region Private Properties

        /// <summary>
        /// Returns -1 when "run_id" is absent or not an integer (for example "abc"), and Fill then
        /// shows nothing.
        /// </summary>
        private int RunID
        {
            get
            {
                if (Request.QueryString["run_id"] != null)
                {
                    int runId;
                    return int.TryParse(Request.QueryString["run_id"], out runId) ? runId : -1;
                }

                return -1;
            }
        }

        /// <summary>
        /// When "command_name" is absent this returns an empty string, so neither branch in Fill
        /// matches and the text box keeps its markup content.
        /// </summary>
        private string CommandName
        {
            get
            {
                if (Request.QueryString["command_name"] != null)
                {
                    return Request.QueryString["command_name"];
                }

                return String.Empty;
            }
        }
        #endregion

        protected void Page_Load(object sender, EventArgs e)
        {
            

            // Text is loaded only on the first request, so postbacks such as the close button
            // don't query the database again.
            if (!IsPostBack)
            {
                Fill();
            }

            
        }

        private void Fill()
        {
            if (RunID != -1)
            {
                // The context is disposed at the end of the using block, so every lookup for the
                // fallback chain has to happen inside it.
                using (AutomationDataContext dataContext = new AutomationDataContext(ConnString.Automation))
                {
                    var run = dataContext.RunLogs.FirstOrDefault(t => t.RunID == RunID);

                    if (run != null)
                    {
                        // The command is compared exactly and case-sensitively: "openoutput"
                        // matches neither branch.
                        if (CommandName == "OpenOutput")
                        {
                            var output = settings.GetOptionJson<string>(SettingStructure.Run.Column.Output, run.OptionsJson);
                            // A null or empty output leaves the text box unchanged; output has no
                            // fallback, unlike input.
                            if ((output != null) && (output.Length > 0))
                            {
                                rtbRunInputOutput.Text = output;
                            }
                        }
                        else if (CommandName == "OpenInput")
                        {
                            var input = settings.GetOptionJson<string>(SettingStructure.Run.Column.Input, run.OptionsJson);
                            if ((input != null) && (input.Length > 0))
                            {
                                rtbRunInputOutput.Text = input;
                            }
                            else
                            {
                                // The input fallback order is the run's options, then the schedule
                                // task's options, then the task's options.
                                var scheduleTask = dataContext.ScheduleTasks.FirstOrDefault(m => m.ScheduleTaskID == run.ScheduleTaskID);
                                if (scheduleTask != null)
                                {
                                    var schInput = settings.GetOptionJson<string>(SettingStructure.ScheduleTask.Column.Input, scheduleTask.OptionsJson);
                                    if ((schInput != null) && (schInput.Length > 0))
                                    {
                                        rtbRunInputOutput.Text = schInput;
                                        // The return skips the task lookup once the schedule task
                                        // supplied a non-empty input.
                                        return;
                                    }

                                }

                                // This is reached when the run has no matching schedule task or
                                // its input is empty; if the task's input is also empty, the text
                                // box stays unchanged.
                                var task = dataContext.Tasks.FirstOrDefault(t => t.TaskID == run.TaskID);
                                if (task != null)
                                {
                                    var taskInput = settings.GetOptionJson<string>(SettingStructure.Task.Column.Input, task.OptionsJson);
                                    if ((taskInput != null) && (taskInput.Length > 0))
                                    {
                                        rtbRunInputOutput.Text = taskInput;
                                    }

                                } 
                                
                            }
                        }   
                    }                    
                }
            }
        }

        /// <summary>
        /// The registered script calls the client function CloseOnSubmit, which the hosting page
        /// must define.
        /// </summary>
        protected void btnClose_Click(object sender, EventArgs e)
        {
            string script = "<script>CloseOnSubmit()</script>";
            ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "CloseOnSubmit", script, false);
        }
          
    }
}
