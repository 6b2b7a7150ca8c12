/*
 * Lists, adds, edits, deletes, reorders and configures one task's parameters in a RadGrid. The
 * task comes from the task_id query string. Page_Load ends the response when that id is unusable,
 * and it reads the task's type into taskTypeID for the insert and update checks. The grid gets its
 * rows through NeedDataSource, joined to the data type lookups and filled out with pick-list and
 * lock state from SettingsService. Grid commands and per-row controls write through the shared
 * data context and settings service, and most commands then call Rebind so the grid queries again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Automation.Foundation.Data;
using Automation.Foundation;
using Automation.Foundation.Common;
using Telerik.Web.UI;
using Task = Automation.Foundation.Data.Task;

namespace Automation.Interface.UserControls.Develop
{
    public partial class TaskParams : System.Web.UI.UserControl
    {
        /// <summary>
        /// Every handler in a request shares this one context, so SubmitChanges in any handler
        /// saves whatever entities have been changed through it so far.
        /// </summary>
        private AutomationDataContext dataContext = new AutomationDataContext(ConnString.Automation);
        private SettingsService settings = new SettingsService();
        DataTypeSupport dataTypeSupport = new DataTypeSupport();
        /// <summary>
        /// Set in Page_Load on every request, postbacks included, so the insert and update
        /// handlers, which run after load, always see the current task's type.
        /// </summary>
        private int taskTypeID;

        /// <summary>
        /// Returns -1 both when task_id is missing and when it does not parse as an int:
        /// "?task_id=abc" gives -1 and "?task_id=42" gives 42. The query string is read again on
        /// every access.
        /// </summary>
        private int TaskID
        {
            get
            {
                int taskId;
                if (Request.QueryString["task_id"] != null)
                    if (int.TryParse(Request.QueryString["task_id"], out taskId))
                        return taskId;
                    else
                        return -1;
                return -1;
            }
        }

        private bool NewTask
        {
            get { return TaskID == -1; }
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            // Ending the response here keeps any grid or command handler from running without a
            // task id.
            if (TaskID == -1)
            {
                Response.End();
            }

            RadAjaxManager radAjaxManager =
            Telerik.Web.UI.RadAjaxManager.GetCurrent(Page);

            if (!IsPostBack)
            {
                Page.Title = dataContext.Tasks.Single(m => m.TaskID == TaskID).TaskName + " Parameters";
            }

            // Runs on every request, not just the first load; Single throws if the numeric id
            // matches no task.
            Task taskInfo = dataContext.Tasks.Single(m => m.TaskID == TaskID);

            // The TaskTypeID option is read from the task's options XML; the insert and update
            // handlers compare it with TaskType.API before they allow HttpHeader parameters.
            taskTypeID = settings.GetOptionXML<int>(SettingStructure.Task.Column.TaskTypeID, taskInfo.TaskOptionsXml);
          }

        protected void btnCancel_Click(object sender, EventArgs e)
        {
            // Registered as a startup script so the client-side CloseOnSubmit function runs once
            // the response reaches the browser.
            string script = "<script>CloseOnSubmit()</script>";
            ScriptManager.RegisterStartupScript(this.Page, Page.GetType(), "CloseOnSubmit", script, false);
        }

        protected void rgParameters_NeedDataSource(object sender, GridNeedDataSourceEventArgs e)
        {
              // Ordering by ListOrder matters: the row-drop handler treats a grid item's index as
              // equal to the parameter's ListOrder.
              IOrderedQueryable<TaskParameter> query
            = from m in dataContext.TaskParameters
              where m.TaskID == TaskID
              orderby m.ListOrder
              select m;

              // The first projection runs in memory after ToList. The Join with
              // Lookups.ParameterDataTypes is an inner join, so a parameter whose DataTypeID has
              // no lookup entry is left out of the grid. PickListAction is "Edit" when a pick-list
              // setting exists and "Add" otherwise. ItemCount is the item count as text, or empty
              // when there is no setting. NoItems is true only when the setting exists and holds
              // zero items. Locked is true when the ParameterType setting, which defaults to Open,
              // holds anything other than Open.
              var parameters
              = (query.ToList().Select(m => new
              {
                  m.ParameterName,
                  m.ObjectMemberName,
                  m.DataTypeID,
                  m.Required,
                  m.ParameterID,
                  m.InterfaceTypeID,
              }).ToList().Join(Lookups.ParameterDataTypes, m => m.DataTypeID, b => b.DataTypeID, (m, b) => new
              {
                  m.ParameterName,
                  m.ObjectMemberName,
                  DataTypeName = b.DataTypeName,
                  m.Required,
                  m.DataTypeID,
                  m.ParameterID,
                  m.InterfaceTypeID,
                  Pickable = m.InterfaceTypeID == (int)InterfaceType.TextBox || m.InterfaceTypeID == (int)InterfaceType.Secret || m.InterfaceTypeID == (int)InterfaceType.TextArea || m.InterfaceTypeID == (int)InterfaceType.DropDown,
                  PickListAction = settings.Exists(SettingSet.Parameter, m.ParameterID, SettingStructure.Parameter.Column.PickList) ? "Edit" : "Add",
                  ItemCount = settings.Exists(SettingSet.Parameter, m.ParameterID, SettingStructure.Parameter.Column.PickList) ? settings.GetSetting<List<ParameterItem>>(SettingSet.Parameter, m.ParameterID, SettingStructure.Parameter.Column.PickList).Count.ToString() : String.Empty,
                  NoItems = settings.Exists(SettingSet.Parameter, m.ParameterID, SettingStructure.Parameter.Column.PickList) && (settings.GetSetting<List<ParameterItem>>(SettingSet.Parameter, m.ParameterID, SettingStructure.Parameter.Column.PickList).Count < 1),
                  Locked = settings.GetSetting<int>(SettingSet.Parameter, m.ParameterID, SettingStructure.Parameter.Column.ParameterType, (int)ParameterType.Open) != (int)ParameterType.Open
              })).ToList();

            rgParameters.DataSource = parameters;
        }

        protected void rgParameters_ItemDataBound(object sender, GridItemEventArgs e)
        {
            // Only data rows get the confirmation; header, footer and edit-form items fail the
            // cast and are skipped.
            GridDataItem item = e.Item as GridDataItem;
            if (item != null)
            {
                string name = item["ParameterName"].Text;
                var linkButton = item.FindControl("lbDelete") as LinkButton;
                // The parameter name is encoded as a JavaScript string, so quotes in a name cannot
                // end the confirm argument early.
                linkButton.Attributes["onclick"] = "return confirm('Are you sure you want to delete " + HttpUtility.JavaScriptStringEncode(name) + " parameter?')";
            }
        }

        /// <summary>
        /// ItemCreated runs each time grid items are built, postbacks included. That is why the
        /// text-mode combo is added here: it is recreated on every request, which lets its
        /// SelectedIndexChanged handler fire.
        /// </summary>
        protected void rgParameters_ItemCreated(object sender, GridItemEventArgs e)
        {
            if (e.Item is GridEditFormItem)
            {
                GridEditFormItem item = e.Item as GridEditFormItem;
                RadComboBox theList = (RadComboBox)item.FindControl("rcbDataType");
                if (theList != null)
                {
                    // Edit forms bind the data type combo to the same lookup list that the grid's
                    // join uses.
                    theList.DataSource = Lookups.ParameterDataTypes;
                }
            }
            if (e.Item is GridEditFormInsertItem)
            {
                GridEditFormInsertItem item = e.Item as GridEditFormInsertItem;
                RadComboBox theList = (RadComboBox)item.FindControl("rcbDataType");
                theList.DataSource = Lookups.ParameterDataTypes;
            }
            if (e.Item is GridDataItem)
            {
                GridDataItem item = (GridDataItem)e.Item;
                // The unboxing cast succeeds only when the stored data key value is a short.
                short interfaceTypeID = (short)item.GetDataKeyValue("InterfaceTypeID");
                PlaceHolder container = (PlaceHolder)e.Item.FindControl("phTextMode");

                // Text box, text area and secret rows get a combo of text modes whose values are
                // interface type ids. The row's current type is preselected, and a change posts
                // back at once. Drop-down rows get a fixed label instead, and any other interface
                // type gets no control.
                if (interfaceTypeID == (short)InterfaceType.TextBox || interfaceTypeID == (short)InterfaceType.TextArea || interfaceTypeID == (short)InterfaceType.Secret)
                {
                    RadComboBox dropDownList = new RadComboBox();
                    dropDownList.Width = Unit.Point(75);
                    dropDownList.DataSource = Lookups.TextModes;
                    dropDownList.DataTextField = "Name";
                    dropDownList.DataValueField = "Value";
                    dropDownList.SelectedValue = interfaceTypeID.ToString();
                    dropDownList.AutoPostBack = true;
                    dropDownList.SelectedIndexChanged += new RadComboBoxSelectedIndexChangedEventHandler(dropDownList_SelectedIndexChanged);
                    container.Controls.Add(dropDownList);
                }

                if (interfaceTypeID == (short)InterfaceType.DropDown)
                {
                    RadLabel lbl = new RadLabel();
                    lbl.Width = Unit.Point(60);
                    lbl.Text = "DropDown";
                    container.Controls.Add(lbl);
                }
            }
        }

        /// <summary>
        /// Takes the row from the combo's naming container, reads ParameterID from the grid's data
        /// keys at that row's index, and saves the chosen text mode as the parameter's
        /// InterfaceTypeID. The grid is not rebound.
        /// </summary>
        protected void dropDownList_SelectedIndexChanged(object sender, RadComboBoxSelectedIndexChangedEventArgs e)
        {
            RadComboBox dropDownList = (RadComboBox)sender;
            Int16 interfaceTypeID = System.Convert.ToInt16(dropDownList.SelectedValue);
            GridDataItem item = (GridDataItem)dropDownList.NamingContainer;
            int parameterID = (int)rgParameters.MasterTableView.DataKeyValues[item.ItemIndex]["ParameterID"];
            TaskParameter taskParameter = dataContext.TaskParameters.Single(m => m.ParameterID == parameterID);

            taskParameter.InterfaceTypeID = interfaceTypeID;
            dataContext.SubmitChanges();
        }

        protected void lbDelete_Command(object sender, CommandEventArgs e)
        {
            if (e.CommandName == "Delete")
            {
                int ParameterID = Convert.ToInt32(e.CommandArgument);

                // A parameter referenced by any schedule task cannot be deleted; the error names
                // the first schedule that references it.
                if (dataContext.ScheduleTaskParameters.Any(n => n.ParameterID == ParameterID))
                {
                    string scheduleName = dataContext.ScheduleTaskParameters.Where(n => n.ParameterID == ParameterID).First().ScheduleTask.ScheduleTaskName;
                    lblError.Text = "The parameter has set in the task schedule and cannot be deleted. Please remove a schedule " + scheduleName + " first.";
                    return;
                }

                // This task's run-log values for the parameter are deleted in the same
                // SubmitChanges as the parameter. The pick-list setting is removed only after that
                // submit returns, so a submit that throws leaves the setting in place.
                dataContext.RunParameters.DeleteAllOnSubmit(dataContext.RunParameters.Where(m => m.ParameterID == ParameterID && m.RunLog.TaskID == TaskID));
                dataContext.TaskParameters.DeleteOnSubmit(dataContext.TaskParameters.Single(m => m.ParameterID == ParameterID));

                dataContext.SubmitChanges();

                settings.DeleteSettingColumn(SettingSet.Parameter, ParameterID, SettingStructure.Parameter.Column.PickList);

                rgParameters.Rebind();
             }
        }
        /// <summary>
        /// The checks run in a fixed order, and the first failure sets lblError and returns without
        /// saving. They are: member name unique within the task, display name unique, member name
        /// not empty and without spaces, display name not empty, HttpHeader only on API tasks,
        /// environment variable length, and reserved environment variable names. Uniqueness is
        /// compared on trimmed text.
        /// </summary>
        protected void rgParameters_InsertCommand(object sender, GridCommandEventArgs e)
        {
            GridEditFormInsertItem editedItem = e.Item as GridEditFormInsertItem;

            Hashtable newValues = new Hashtable();
            editedItem.ExtractValues(newValues);

            RadComboBox dataType = (RadComboBox)editedItem.FindControl("rcbDataType");
            RadTextBox parameterName = (RadTextBox)editedItem.FindControl("tbxParameterName");
            RadTextBox objectMemberName = (RadTextBox)editedItem.FindControl("tbxObjectMemberName");
            CheckBox required = (CheckBox)editedItem.FindControl("cbRequired");

            if (dataContext.TaskParameters.Where(m => m.TaskID == TaskID).Any(m => m.ObjectMemberName.Trim() == objectMemberName.Text.Trim()))
            {
                lblError.Text = "Please input unique class member name for the task";
                return;
            }

            if (dataContext.TaskParameters.Where(m => m.TaskID == TaskID).Any (m => m.ParameterName.Trim() == parameterName.Text.Trim()))
            {
                lblError.Text = "Please input unique parameter display name for the task";
                return;
            }

            if (objectMemberName.Text.Trim() == String.Empty)
            {
                lblError.Text = "Please input class member name of parameter";
                return;
            }

            if (objectMemberName.Text.Trim().Contains(" "))
            {
                lblError.Text = "Object member name of parameter cannot contain blank spaces";
                return;
            }

            if (parameterName.Text.Trim() == String.Empty)
            {
                lblError.Text = "Please input parameter display name";
                return;
            }

            if ((parameterName.Text.Trim() == String.Empty))
            {
                lblError.Text = "Please input parameter display name";
                return;
            }

            // Convert.ToByte throws when the selected value is not a number from 0 to 255.
            byte dataTypeID = System.Convert.ToByte(dataType.SelectedValue);

            if ((taskTypeID != (int)TaskType.API) && (dataTypeID == (int)ParameterDataTypeID.HttpHeader))
            {
                lblError.Text = "Task must be of Web API type to add http headers";
                return;
            }

            // The untrimmed length is compared with "> 256", so a name of exactly 256 characters
            // is accepted.
            if ((dataTypeID == (int)ParameterDataTypeID.EnvironmentVariable) &&
                (objectMemberName.Text.Length > 256))
            {
                lblError.Text = "Environment variable name must be less than 256 characters";
                return;
            }

            if (dataTypeID == (int)ParameterDataTypeID.EnvironmentVariable)
            {
                // The input and output file path variable names are reserved, so a user parameter
                // cannot use them as environment variable names.
                if ((objectMemberName.Text.Trim() == SettingsService.InputFilePathVariableName) ||
                    (objectMemberName.Text.Trim() == SettingsService.OutputFilePathVariableName))
                {
                    lblError.Text = "This environment variable name is reserved";
                    return;
                }
            }

            TaskParameter taskParameter = new TaskParameter();

            taskParameter.TaskID = TaskID;
            taskParameter.DataTypeID = dataTypeID;
            taskParameter.ObjectMemberName = objectMemberName.Text;
            taskParameter.ParameterName = parameterName.Text;
            taskParameter.Required = required.Checked;
            // The interface type is not entered in the form; DataTypeSupport derives it from the
            // chosen data type.
            taskParameter.InterfaceTypeID = dataTypeSupport.GetInterfaceType(dataTypeID);
            // New parameters go to the end. If the existing orders are 0, 1 and 2, the new one
            // gets 3; the first parameter of a task gets 0.
            taskParameter.ListOrder = dataContext.TaskParameters.Where(m => m.TaskID == TaskID).Any() ? (short)(dataContext.TaskParameters.Where(m => m.TaskID == TaskID).Max(m => m.ListOrder) + 1) : (short)0;

            dataContext.TaskParameters.InsertOnSubmit(taskParameter);

            dataContext.SubmitChanges();

            // The error text is cleared only after a successful save, so a message from an earlier
            // failed attempt stays until then.
            lblError.Text = String.Empty;
            rgParameters.Rebind();
        }
        /// <summary>
        /// Runs the same field checks as insert, except that uniqueness ignores the parameter being
        /// edited. Two extra checks come first and stop a data type change: one when the task has
        /// any schedule, and one when the parameter has pick-list items and the new type is not
        /// Bool, HttpHeader or EnvironmentVariable.
        /// </summary>
        protected void rgParameters_UpdateCommand(object sender, GridCommandEventArgs e)
        {
            GridEditableItem editedItem = e.Item as GridEditableItem;
            Hashtable newValues = new Hashtable();
            editedItem.ExtractValues(newValues);

            int ParameterID = (int)editedItem.GetDataKeyValue("ParameterID");
            Int16 InterfaceTypeID = (short)editedItem.GetDataKeyValue("InterfaceTypeID");

            RadComboBox dataType = (RadComboBox)editedItem.FindControl("rcbDataType");
            RadTextBox parameterName = (RadTextBox)editedItem.FindControl("tbxParameterName");
            RadTextBox objectMemberName = (RadTextBox)editedItem.FindControl("tbxObjectMemberName");
            CheckBox required = (CheckBox)editedItem.FindControl("cbRequired");

            // Single throws if the parameter no longer exists, for example after a delete in
            // another session.
            int currentDataTypeID = dataContext.TaskParameters.Single(m => m.ParameterID == ParameterID).DataTypeID;
            int newDataTypeID = System.Convert.ToByte(dataType.SelectedValue);

            // This counts schedules for the whole task, not only schedules that use this
            // parameter. Any scheduled task therefore blocks type changes on all of its
            // parameters, while edits that keep the type still pass.
            if (dataContext.TaskSchedules.Count(m => m.ScheduleTask.TaskID == TaskID) > 0 && currentDataTypeID != newDataTypeID)
            {
                string scheduleName = dataContext.ScheduleTasks.First(m => m.TaskID == TaskID).ScheduleTaskName;
                lblError.Text = "The parameter has been set in the task schedule and cannot change data type. Please remove a "+scheduleName+" schedule first.";
                return;
            }

            // A missing pick-list setting defaults to an empty list, so a parameter with no pick
            // list passes this check.
            if (settings.GetSetting<List<ParameterItem>>(SettingSet.Parameter, ParameterID, SettingStructure.Parameter.Column.PickList, new List<ParameterItem>()).OrderBy(m => m.ListOrder).Count() > 0 && currentDataTypeID != newDataTypeID
                && !((new[]{(int)ParameterDataTypeID.Bool, (int)ParameterDataTypeID.HttpHeader, (int)ParameterDataTypeID.EnvironmentVariable}).Contains(newDataTypeID))) //these types do not have pick list
            {
                lblError.Text = "The parameter has items of a different type in default values. Please clear them first.";
                return;
            }

            if (dataContext.TaskParameters.Where(m => m.TaskID == TaskID).Any(m => m.ObjectMemberName.Trim() == objectMemberName.Text.Trim() && m.ParameterID != ParameterID))
            {
                lblError.Text = "Please input unique object member name of parameter for the task";
                return;
            }

            if (dataContext.TaskParameters.Where(m => m.TaskID == TaskID).Any (m => m.ParameterName.Trim() == parameterName.Text.Trim() && m.ParameterID != ParameterID))
            {
                lblError.Text = "Please input unique parameter display name for the task";
                return;
            }

            if (objectMemberName.Text.Trim() == String.Empty)
            {
                lblError.Text = "Please input object member name of parameter";
                return;
            }

            if (objectMemberName.Text.Trim().Contains(" "))
            {
                lblError.Text = "Object member name of parameter cannot contain blank spaces";
                return;
            }

            if ((parameterName.Text.Trim() == String.Empty))
            {
                lblError.Text = "Please input parameter display name";
                return;
            }

            byte dataTypeID = System.Convert.ToByte(dataType.SelectedValue);

            if ((taskTypeID != (int)TaskType.API) && (dataTypeID == (int)ParameterDataTypeID.HttpHeader))
            {
                lblError.Text = "Task must be of Web API type to add http headers";
                return;
            }

            if ((dataTypeID == (int)ParameterDataTypeID.EnvironmentVariable) &&
                (objectMemberName.Text.Length > 256))
            {
                lblError.Text = "Environment variable name must be less than 256 characters";
                return;
            }

            if (dataTypeID == (int)ParameterDataTypeID.EnvironmentVariable)
            {
                if ((objectMemberName.Text.Trim() == SettingsService.InputFilePathVariableName) ||
                    (objectMemberName.Text.Trim() == SettingsService.OutputFilePathVariableName))
                {
                    lblError.Text = "This environment variable name is reserved";
                    return;
                }
            }

            IQueryable<TaskParameter> query
                = from m in dataContext.TaskParameters
                  where m.ParameterID == ParameterID
                  select m;

            // If the row disappeared after the earlier checks, nothing is saved, but the error is
            // still cleared and the grid rebound.
            if (query.Count() == 1)
            {
                var element = query.Single();
                element.DataTypeID = dataTypeID;
                element.ObjectMemberName = objectMemberName.Text;
                element.ParameterName = parameterName.Text;
                element.Required = required.Checked;
                // InterfaceTypeID is derived again only when the data type changes, so a text mode
                // picked in the row's combo survives edits that keep the type.
                if (currentDataTypeID != newDataTypeID)
                    element.InterfaceTypeID = dataTypeSupport.GetInterfaceType(dataTypeID);

                dataContext.SubmitChanges();
            }

            lblError.Text = String.Empty;
            rgParameters.Rebind();
        }

        protected void ibOpenPickList_Command(object sender, CommandEventArgs e)
        {
            int ParameterID = 0;

            if (e.CommandName == "OpenPickList")
            {
                ParameterID = Convert.ToInt32(e.CommandArgument);

                // ParameterID is an int, so the script text built here contains only digits and
                // possibly a minus sign.
                string script = "<script>OpenPickListWindow(" + ParameterID.ToString() + ")</script>";
                ScriptManager.RegisterStartupScript(this.Page, Page.GetType(), "OpenPickListWindow", script, false);
            }
        }

        /// <summary>
        /// Saves the row's Required flag as soon as the checkbox posts back, using ParameterID from
        /// the row's data keys; the grid is not rebound.
        /// </summary>
        protected void cbRequired_CheckedChanged(object sender, EventArgs e)
        {
            bool required = (sender as CheckBox).Checked;
            GridDataItem gridDataItem = ((sender as CheckBox).NamingContainer) as GridDataItem;
            int parameterID = (int)gridDataItem.GetDataKeyValue("ParameterID");
            dataContext.TaskParameters.FirstOrDefault(m => m.ParameterID == parameterID).Required = required;
            dataContext.SubmitChanges();
        }

        protected void cbLocked_CheckedChanged(object sender, EventArgs e)
        {
            bool locked = (sender as CheckBox).Checked;
            GridDataItem gridDataItem = ((sender as CheckBox).NamingContainer) as GridDataItem;
            int parameterID = (int)gridDataItem.GetDataKeyValue("ParameterID");
            // Checked stores Locked and unchecked stores Open in the ParameterType setting;
            // NeedDataSource reads that setting back as the Locked column.
            settings.SetSetting(SettingSet.Parameter, parameterID, SettingStructure.Parameter.Column.ParameterType, (locked != false) ? (int)ParameterType.Locked : (int)ParameterType.Open);
        }

        /// <summary>
        /// Acts only when the row is dropped on a data row, and moves only the first dragged item.
        /// First the orders are packed to 0..n-1 so that grid indexes match ListOrder. Then every
        /// other parameter gets (order+1)*10, and the dragged one gets (dropIndex+1)*10 minus 5 for
        /// Above or plus 5 for Below. Example with rows 0 to 3, dragging 3 above 1: the others
        /// become 10, 20 and 30, the dragged row becomes 15, and packing again gives old0, dragged,
        /// old1, old2.
        /// </summary>
        protected void rgParameters_RowDrop(object sender, GridDragDropEventArgs e)
        {
            if (e.DestDataItem != null)
            {
                List<TaskParameter> parameters = dataContext.TaskParameters.Where(m => m.TaskID == TaskID).ToList();
                OrderParameters(parameters);

                int dropIndex = e.DestDataItem.ItemIndex;
                int dragIndex = e.DraggedItems[0].ItemIndex;

                // SingleOrDefault throws if two parameters share a ListOrder, but the packing just
                // done makes each value unique.
                TaskParameter destParameter = parameters.SingleOrDefault(m => m.ListOrder == dropIndex);
                TaskParameter draggedParameter = parameters.SingleOrDefault(m => m.ListOrder == dragIndex);

                if ((draggedParameter != null) && (destParameter != null))
                {
                    foreach (TaskParameter parameter in parameters)
                    {
                        if (parameter == draggedParameter)
                            parameter.ListOrder = (short) ((dropIndex + 1)*10 + ((e.DropPosition == GridItemDropPosition.Above) ? -5 : 5));
                        else
                            parameter.ListOrder = (short) ((parameter.ListOrder + 1)*10);
                    }
                    OrderParameters(parameters);
                    dataContext.SubmitChanges();
                }
                rgParameters.Rebind();
            }
        }

        /// <summary>
        /// Renumbers the parameters 0, 1, 2 and so on in ascending ListOrder. OrderBy is stable, so
        /// parameters that share a value keep their current list order. Values are only changed on
        /// the tracked entities; the caller decides when to submit.
        /// </summary>
        private void OrderParameters(List<TaskParameter> parameters)
        {
            short order = 0;
            foreach (TaskParameter parameter in parameters.OrderBy(m => m.ListOrder))
                parameter.ListOrder = order++;
        }
    }
}
