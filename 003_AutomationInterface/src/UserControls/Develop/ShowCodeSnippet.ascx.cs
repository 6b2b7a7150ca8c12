/*
 * Shows a generated code snippet for the task named by the task_id query string value. On every
 * load it reads the task and its parameters, builds a [Parameter(...)] attribute string for each
 * parameter and a [TaskMetadata(...)] string for the task, and passes these to the CodeSnippet
 * template. The template's TransformText output fills the text box.
 */
using Automation.Foundation;
using Automation.Foundation.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using static Automation.Foundation.Data.Lookups;
using Automation.Interface.Design.templates;
using Task = Automation.Foundation.Data.Task;

namespace Automation.Interface.UserControls.Develop
{
    public partial class ShowCodeSnippet : System.Web.UI.UserControl
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            Fill();
        }

        private void Fill()
        {
            if (TaskID != -1)
            {
                // When task_id is missing or invalid, the text box is left unfilled.
                using (AutomationDataContext dataContext = new AutomationDataContext(ConnString.Automation))
                {
                    List<SnippetParameter> snippetParameters = new List<SnippetParameter>();
                    // Single throws when no task has this ID.
                    Task myTask = dataContext.Tasks.Single(m => m.TaskID == TaskID);
                    foreach (TaskParameter myParam in myTask.TaskParameters)
                    {
                        // The data type name comes from the ParameterDataTypes lookup table,
                        // matched by DataTypeID.
                        SnippetParameter snippetParam = new SnippetParameter() { parameterMemberName = myParam.ObjectMemberName, parameterDataType = ParameterDataTypes.Single(m => m.DataTypeID == myParam.DataTypeID).DataTypeName };

                        string attributeFormatted = "[Parameter]";
                        string formatNameOnly = "[Parameter(\"{0}\")]";
                        string formatNameOnlyNotReq = "[Parameter(\"{0}\", required=false)]";
                        string formatNameDescription = "[Parameter(\"{0}\",\"{1}\")]";
                        string formatNameDecriptionNotReq = "[Parameter(\"{0}\",\"{1}\", required=false)]";
                        
                        // Four attribute forms are chosen by two factors: whether the description
                        // is blank or whitespace, and whether the parameter is required. For
                        // example, a non-required parameter "Path" with no description gives
                        // [Parameter("Path", required=false)].
                        if (myParam.ParameterDescription == null || myParam.ParameterDescription.Trim().Length == 0)
                        {
                            if (myParam.Required)
                            {
                                attributeFormatted = string.Format(formatNameOnly, (myParam.ParameterName));
                            }
                            else
                            {
                                attributeFormatted = string.Format(formatNameOnlyNotReq, (myParam.ParameterName));
                            }
                        }
                        else if (myParam.Required)
                        {
                            // Names and descriptions are inserted into the attribute text as they
                            // are, with no escaping.
                            attributeFormatted = string.Format(formatNameDescription, (myParam.ParameterName), myParam.ParameterDescription);
                        }
                        else
                        {
                            attributeFormatted = string.Format(formatNameDecriptionNotReq, (myParam.ParameterName), myParam.ParameterDescription);
                        }
                        snippetParam.parameterAtrribute = attributeFormatted; 
                        snippetParameters.Add(snippetParam);
                    }

                    string taskFormat = "[TaskMetadata(\"{0}\")]";
                    string taskFormatWithDescription = "[TaskMetadata(\"{0}\",\"{1}\")]";
                    // The task attribute carries only the name unless a non-blank description
                    // exists.
                    string taskAttributeFormatted = string.Format(taskFormat, myTask.TaskName);
                    if (myTask.TaskDescription != null && myTask.TaskDescription.Trim().Length > 0)
                    {
                        taskAttributeFormatted = string.Format(taskFormatWithDescription, myTask.TaskName, myTask.TaskDescription);
                    }
                    // Spaces are removed from the task name to build the class name; for example,
                    // "Copy Files" becomes "CopyFiles".
                    CodeSnippet mySnippet = new CodeSnippet(myTask.ContractName, myTask.TaskName.Replace(" ", string.Empty), taskAttributeFormatted, snippetParameters);

                    this.rtbCodeSnippet.Text = mySnippet.TransformText();
                }
            }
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
                    // get task ID to show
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
