/*
 * Shows a task's input parameters in a Telerik grid, one row per parameter, and builds a typed
 * list of parameter values from what the user enters. FillGrid or the grid's NeedDataSource event
 * loads the rows for TaskID. As each row is created, an input control matching its interface type
 * is added under a fixed ID, and SetParameters and CanAdd find it again by that ID. SetParameters
 * writes saved values into those controls; CanAdd reads them back, checks required fields and data
 * types, marks errors in each row and returns the values serialized. When Schedule is true and
 * ScheduleTaskID is not -1, CanAdd reads values stored for that schedule for upload and password
 * rows left blank.
 */
using System;
using System.Collections.Generic;
using System.Data.Linq.SqlClient;
using System.IO;
using System.Linq;
using System.Web.UI.WebControls;
using Automation.Foundation;
using Automation.Foundation.Common;
using Automation.Foundation.Data;
using Telerik.Web.UI;

namespace Automation.Interface.UserControls.Common
{
    public class TaskParameters : System.Web.UI.UserControl
    {
        // *** Class Level Members ***
        private DataTypeSupport dataTypeSupport = new DataTypeSupport();
        /// <summary>
        /// One context serves the grid query, the schedule lookups in CanAdd and the description
        /// lookup, so all of them read through the same connection string.
        /// </summary>
        private AutomationDataContext dataContext = new AutomationDataContext(ConnString.Automation);

        /// <summary>
        /// Every row's input control gets this ID in rgParameters_ItemCreated, and SetParameters
        /// and CanAdd look the control up by it, so all three must use the same name.
        /// </summary>
        private const string valueControlName = "valueControl";
        private SettingsService settingService = new SettingsService();

        protected RadGrid rgParameters;
        protected RadToolTip rttParameter;

        // *** Properties ***
        #region Properties
        public int TaskID { get; set; }
        /// <summary>
        /// CanAdd reads stored schedule values only when Schedule is true and ScheduleTaskID is not
        /// -1; the two properties are always tested together.
        /// </summary>
        public bool Schedule { get; set; }
        public int ScheduleTaskID { get; set; }
        #endregion

        // *** Methods ***
        #region Methods

        private void GetGridDataSource()
        {
            // The filter, sort and projection run in the database up to ToList. The join with the
            // data type lookup then runs in memory, so a parameter whose DataTypeID has no lookup
            // entry is dropped from the grid. Enumerable.Join keeps the outer sequence's order, so
            // the rows stay sorted by ListOrder.
            var gridSource =
                dataContext.TaskParameters
                    .Where(m => m.TaskID == TaskID)
                    .OrderBy(m => m.ListOrder)
                    .Select(m =>
                        new { m.ParameterID, m.ParameterName, m.Required, m.DataTypeID, m.InterfaceTypeID }
                    ).ToList()
                    .Join(Foundation.Data.Lookups.ParameterDataTypes, m => m.DataTypeID, b => b.DataTypeID,
                        (m, b) => new
                        {
                            m.ParameterID,
                            m.ParameterName,
                            m.Required,
                            m.DataTypeID,
                            m.InterfaceTypeID,
                            b.DataTypeName
                        });

            // The row fields include ParameterID, Required, DataTypeID and InterfaceTypeID, which
            // SetParameters, CanAdd and ItemCreated read back by name as data keys.
            rgParameters.DataSource = gridSource;
        }

        #endregion

        // *** Events Handling ***
        #region Control Events

        public void FillGrid(int task_id)
        {
            // TaskID must be set before the query runs, because GetGridDataSource filters on it.
            TaskID = task_id;
            GetGridDataSource();
            rgParameters.DataBind();
        }

        protected void rgParameters_NeedDataSource(object sender, GridNeedDataSourceEventArgs e)
        {
            // The grid raises this when it needs its data again, and the query uses whatever
            // TaskID holds at that moment.
            GetGridDataSource();
        }

        public void SetParameters(List<DataParameter> parameters)
        {
            // Row i of Items and entry i of DataKeyValues describe the same parameter, so the keys
            // and the control are read by the same index.
            for (int i = 0; i < rgParameters.Items.Count; i++)
            {
                var ParameterID = Convert.ToInt32(rgParameters.MasterTableView.DataKeyValues[i]["ParameterID"]);
                // These unboxing casts need the keys to hold exactly int and short, or they throw
                // InvalidCastException. ParameterID goes through Convert and accepts any
                // convertible type.
                var DataTypeID = (int)rgParameters.MasterTableView.DataKeyValues[i]["DataTypeID"];
                var InterfaceTypeID = (short) rgParameters.MasterTableView.DataKeyValues[i]["InterfaceTypeID"];
                var ctrl = ((rgParameters.Items[i]).FindControl(valueControlName));
                // A row with no matching entry keeps the control as it was created. Two entries
                // with the same ParameterID make Single throw.
                var value = parameters.Where(m=>m.ParameterID == ParameterID);
                if (value.Any())
                {
                    switch(InterfaceTypeID)
                    {
                        // No file is written back. When no new file is uploaded, CanAdd reads the
                        // stored binary from ScheduleTaskParameters instead.
                        case (short)InterfaceType.FileUpload : { break; }
                        // GetValue turns the stored string into a value of the row's data type.
                        // Its text is then set as the selection, and the item values come from the
                        // pick list's Value field.
                        case (short)InterfaceType.DropDown :
                             ((RadComboBox)ctrl).SelectedValue = dataTypeSupport.GetValue(value.Single().Value, DataTypeID).ToString(); break;
                        // The casts require a Checkbox row's data type to convert to bool, and a
                        // DateTime row's to DateTime.
                        case (short)InterfaceType.Checkbox :
                             ((CheckBox)ctrl).Checked = (bool)dataTypeSupport.GetValue(value.Single().Value, DataTypeID); break;
                        case (short)InterfaceType.DateTime :
                             ((RadDateTimePicker)ctrl).SelectedDate = (DateTime) dataTypeSupport.GetValue(value.Single().Value, DataTypeID); break;
                        // A saved password is not written into the page either; a box left empty
                        // keeps it in CanAdd.
                        case (short)InterfaceType.Secret : break;
                        case (short)InterfaceType.TextArea :
                             ((TextBox) ctrl).Text = dataTypeSupport.GetValue(value.Single().Value, DataTypeID).ToString(); break;
                        default : // TextBox
                            ((RadTextBox) ctrl).Text = dataTypeSupport.GetValue(value.Single().Value, DataTypeID).ToString(); break;
                    }
                }
            }
        }

        /// <summary>
        /// Returns true only if every row passes. On a failure it still walks all rows, so each bad
        /// row gets its own message, and parameters then holds only the rows that passed. Empty
        /// optional rows are left out of the list.
        /// </summary>
        public bool CanAdd(out List<DataParameter> parameters)
        {
            int intVal;
            object dataValue = null;
            bool required;
            var res = true;
            parameters = new List<DataParameter>();        

          for (int i = 0; i < rgParameters.Items.Count; i++)
            {
                object valueToValidate = null;
                var valueValidationRes = true;
                var isFile = false;
                UploadedFile upload = null;

                var ParameterID = Convert.ToInt32(rgParameters.MasterTableView.DataKeyValues[i]["ParameterID"]);
                var InterfaceTypeID = (short) rgParameters.MasterTableView.DataKeyValues[i]["InterfaceTypeID"];
                // intVal first holds the DataTypeID, which picks the validation case. The Int case
                // then reuses it for the parsed number.
                intVal = (int)rgParameters.MasterTableView.DataKeyValues[i]["DataTypeID"];
                required = Convert.ToBoolean(rgParameters.MasterTableView.DataKeyValues[i]["Required"]);
                var ctrl = ((rgParameters.Items[i]).FindControl(valueControlName));

                // Required
                bool isEmptyValue = true;
                switch (InterfaceTypeID)
                {
                    // The default type has no input, so its row gives no value.
                    case (short)InterfaceType.Empty:
                      isEmptyValue = false; 
                      // continue skips the required check and the error labels, so an Empty row
                      // never blocks the result and never adds a parameter.
                      continue;
                    case (short)InterfaceType.DropDown :
                      dataValue = ((RadComboBox)ctrl).SelectedValue;
                      // An empty SelectedValue counts as no value.
                      isEmptyValue = (string)dataValue == string.Empty; 
                      break;
                    case (short)InterfaceType.Checkbox :
                      dataValue = ((CheckBox)ctrl).Checked;
                      // A checkbox always has a value, so even a required checkbox passes the
                      // required check.
                      isEmptyValue = false; 
                      break;
                    case (short)InterfaceType.DateTime :
                      dataValue = ((RadDateTimePicker)ctrl).SelectedDate;
                      isEmptyValue = dataValue == null;
                      break;
                    case (short)InterfaceType.FileUpload :
                        var uploadedFile = ((RadAsyncUpload) ctrl).UploadedFiles;
                        // Only the first file is used; ItemCreated limits the control to one file
                        // input.
                        if (uploadedFile.Count > 0)
                        {                            
                            upload = uploadedFile[0];
                            var st = uploadedFile[0].InputStream;
                            var memStream = new MemoryStream();
                            // The upload stream is copied whole into a byte array, and that array
                            // becomes the value.
                            st.CopyTo(memStream);
                            dataValue = memStream.ToArray();
                            memStream.Dispose();
                            isEmptyValue = false;
                        }
                        else if (this.Schedule && this.ScheduleTaskID != -1)
                        {
                            // With no new file, a scheduled task uses the binary stored for this
                            // parameter. Single throws if the schedule has no row for it.
                            // Non-empty bytes are deserialized back into an object, and that
                            // object is then validated by data type.
                            var paramBytes = dataContext.ScheduleTaskParameters.Single(m => m.ScheduleTaskID == ScheduleTaskID && m.ParameterID == ParameterID).ParameterBinary.ToArray();
                            if (paramBytes != null && paramBytes.Count() > 0)
                            {
                                dataValue = Foundation.Common.Serialization.DeserializeFromBinary(paramBytes);
                                isEmptyValue = false;
                            }
                        }
                        break;
                    case (short)InterfaceType.TextArea :
                    case (short)InterfaceType.Secret :
                      // Text areas and password boxes are both plain TextBox controls, so one case
                      // reads both. The text is trimmed, so whitespace alone counts as empty.
                      dataValue = ((TextBox)ctrl).Text.Trim();
                      isEmptyValue = dataValue.ToString().Length == 0;
                      // Only an empty Secret row on a stored schedule is looked up.
                      // SingleOrDefault gives null when no row exists, and the box then stays
                      // empty.
                      var savedPassword = InterfaceTypeID == (short)InterfaceType.Secret && isEmptyValue && this.Schedule && this.ScheduleTaskID != -1 ?
                          dataContext.ScheduleTaskParameters.SingleOrDefault(m => m.ScheduleTaskID == ScheduleTaskID && m.ParameterID == ParameterID) : null;
                      if (savedPassword != null)
                      {
                          // The stored ParameterXml is converted by the row's data type and turned
                          // back into text, so it is validated below like typed input.
                          dataValue = dataTypeSupport.GetValue(savedPassword.ParameterXml, intVal).ToString();
                          isEmptyValue = false;
                      }
                      break;
                    default : // TextBox
                      dataValue = ((RadTextBox)ctrl).Text.Trim();
                      isEmptyValue = dataValue.ToString().Length == 0; 
                      break;
                }

                // If value is empty and required
                if (isEmptyValue && required)
                {
                    ((Label) (rgParameters.Items[i]).FindControl("lblError")).Text = "Required";
                    ((Label) (rgParameters.Items[i]).FindControl("lblError")).Visible = true;
                    ((Literal) (rgParameters.Items[i]).FindControl("litBrake")).Visible = true;
                    // valueValidationRes is cleared here too, but this row is already excluded
                    // from the validation branch below.
                    valueValidationRes = false;
                    res = false;
                }
                else
                {
                    ((Label)(rgParameters.Items[i]).FindControl("lblError")).Text = string.Empty;
                    ((Label)(rgParameters.Items[i]).FindControl("lblError")).Visible = false;
                    ((Literal) (rgParameters.Items[i]).FindControl("litBrake")).Visible = false;

                    // Inside this else, isEmptyValue and required are never both true, so the test
                    // reduces to !isEmptyValue. An empty optional value skips validation and is
                    // not added to parameters.
                    if (!isEmptyValue || required)
                    { 
                      // Validate
                      switch (intVal)
                      {
                          case (int)ParameterDataTypeID.String :
                          case (int)ParameterDataTypeID.HttpHeader :
                          case (int)ParameterDataTypeID.EnvironmentVariable :
                                // Text-like types need no parsing; the string itself is the value.
                                valueToValidate = dataValue.ToString();
                                valueValidationRes = true;
                                break;
                          case (int)ParameterDataTypeID.Int :
                            // Worked case: " 42 " has been trimmed to "42" and parses to 42. "4x"
                            // fails, and the row shows "Incorrect data type".
                            valueValidationRes = int.TryParse(dataValue.ToString(), out intVal);
                            valueToValidate = intVal;
                            break;
                          case (int)ParameterDataTypeID.Double :
                            double money;
                            valueValidationRes = double.TryParse(dataValue.ToString(), out money);
                            valueToValidate = money;
                            break;
                          case (int)ParameterDataTypeID.Long :
                            long longVal;
                            valueValidationRes = long.TryParse(dataValue.ToString(), out longVal);
                            valueToValidate = longVal;
                            break;
                          case (int)ParameterDataTypeID.Datetime :
                            DateTime dateTimeVal;
                            // A value from the date picker is a DateTime whose ToString output
                            // DateTime.TryParse reads back in the same culture. Typed text must
                            // parse the same way.
                            valueValidationRes = DateTime.TryParse(dataValue.ToString(), out dateTimeVal);
                            valueToValidate = dateTimeVal;
                            break;
                          case (int)ParameterDataTypeID.Bool :
                            bool boolVal;
                            // A checkbox value of true becomes "True" through ToString, and
                            // bool.TryParse accepts that.
                            valueValidationRes = bool.TryParse(dataValue.ToString(), out boolVal);
                            valueToValidate = boolVal;
                            break;
                          case (int)ParameterDataTypeID.Byte :
                            byte byteVal;
                            valueValidationRes = byte.TryParse(dataValue.ToString(), out byteVal);
                            valueToValidate = byteVal;
                            break;
                          case (int)ParameterDataTypeID.Short :
                            short shortVal;
                            valueValidationRes = short.TryParse(dataValue.ToString(), out shortVal);
                            valueToValidate = shortVal;
                            break;
                          case (int)ParameterDataTypeID.Bytes :  // Attachment (fake upload)
                            // A Bytes row needs a non-empty byte array. The cast requires that the
                            // value came from the upload path as bytes.
                            valueValidationRes = dataValue != null && ((byte[])dataValue).Count() > 0;
                            valueToValidate = dataValue;
                            isFile = true;
                            break;
                          // A list of files, as the Load Task Files task takes it: the uploaded file,
                          // or the list stored with the schedule.
                          case (int)ParameterDataTypeID.Complex :
                            valueValidationRes = true;
                            // A new upload is wrapped in a one-item TaskFile list with its name
                            // parts, content type, length and bytes. Without one, the value read
                            // from the schedule passes through as it is.
                            valueToValidate = upload == null ? dataValue : new List<TaskFile> { new TaskFile { FileName = upload.GetName(), FileExtention = upload.GetExtension(),
                                FileNameWithoutExtension = upload.GetNameWithoutExtension(), ContentType = upload.ContentType, ContentLenght = upload.ContentLength, Content = (byte[])dataValue } };
                            isFile = true;
                            break;
                      }
                      if (valueValidationRes)
                      {
                          // File values go into ValueBytes as binary, and every other value goes
                          // into Value as serialized text.
                          if (isFile)
                          {
                            parameters.Add(new DataParameter(){ ParameterID = ParameterID, Required = required, ValueBytes = Foundation.Common.Serialization.SerializeToBinary(valueToValidate)});
                          }
                          else
                          {
                            parameters.Add(new DataParameter(){ ParameterID = ParameterID, Required = required, Value = Foundation.Common.Serialization.SerializeToString(valueToValidate)});
                          }

                          ((Label)(rgParameters.Items[i]).FindControl("lblError")).Text = string.Empty;
                          ((Label)(rgParameters.Items[i]).FindControl("lblError")).Visible = false;
                          ((Literal)(rgParameters.Items[i]).FindControl("litBrake")).Visible = false;                      
                      }
                      else
                      {
                          ((Label)(rgParameters.Items[i]).FindControl("lblError")).Text = "Incorrect data type";
                          ((Label)(rgParameters.Items[i]).FindControl("lblError")).Visible = true;
                          ((Literal)(rgParameters.Items[i]).FindControl("litBrake")).Visible = true;
                          // Only the overall result fails. The loop goes on, so later rows are
                          // still checked and may still be added.
                          res = false;
                      }
                    }
                }
            }
            // True means every non-Empty row was either filled and valid, or empty and optional.
            return res;
        }

        /// <summary>
        /// Builds the input control for each data row when the grid creates that row, so the
        /// control exists for SetParameters and CanAdd to find by valueControlName.
        /// </summary>
        protected void rgParameters_ItemCreated(object sender, GridItemEventArgs e)
        {
            if (e.Item is GridDataItem)
            {
                var editItem = (GridDataItem) e.Item;
                var InterfaceTypeID = (short) editItem.GetDataKeyValue("InterfaceTypeID");
                var phValue = (PlaceHolder) e.Item.FindControl("phValue");

                settingService = new SettingsService();
                var parameterID = (int)editItem.GetDataKeyValue("ParameterID");
                // The pick list and the lock type come from the parameter's settings. With nothing
                // stored, the defaults give an empty list and Open, so the row stays editable.
                var pickList = settingService.GetSetting(SettingSet.Parameter, parameterID,
                            Foundation.Data.SettingStructure.Parameter.Column.PickList, new List<ParameterItem>());
                pickList = pickList.OrderBy(m => m.ListOrder).ToList();
                // Any parameter type other than Open locks the row. Drop-downs, text areas,
                // password boxes and text boxes are then disabled; checkboxes, date pickers and
                // uploads are not.
                var isLocked = settingService.GetSetting(SettingSet.Parameter, parameterID,
                            Foundation.Data.SettingStructure.Parameter.Column.ParameterType, (int)ParameterType.Open) != (int)ParameterType.Open;

                switch (InterfaceTypeID)
                {
                    case (short)InterfaceType.Empty : break;
                    case (short)InterfaceType.DropDown :
                        var comboBox = new RadComboBox();
                         comboBox.Width = Unit.Percentage(100);
                         comboBox.DropDownAutoWidth = RadComboBoxDropDownAutoWidth.Enabled;
                        // An optional, unlocked list gets a blank first item so that no choice can
                        // be made. AppendDataBoundItems keeps that item when the pick list is
                        // bound.
                        if ((bool)editItem.GetDataKeyValue("Required") == false && isLocked == false)
                        {
                            comboBox.Items.Insert(0, new RadComboBoxItem(string.Empty));
                            comboBox.AppendDataBoundItems = true;
                        }
                        comboBox.DataSource = pickList;
                        comboBox.DataTextField = "Value";
                        // Text and value are both the item's Value, so the value saved is the text
                        // shown.
                        comboBox.DataValueField = "Value";
                        comboBox.ID = valueControlName;
                        comboBox.Enabled = isLocked == false;
                        phValue.Controls.Add(comboBox);
                        break;
                    case (short)InterfaceType.Checkbox :
                        var checkBox = new CheckBox();
                        checkBox.ID = valueControlName;
                        phValue.Controls.Add(checkBox);
                        break;
                    case (short)InterfaceType.DateTime :
                        var dateTimePicker = new RadDateTimePicker();
                        dateTimePicker.SelectedDate = null;
                        dateTimePicker.ID = valueControlName;
                        phValue.Controls.Add(dateTimePicker);
                        break;
                    case (short)InterfaceType.FileUpload :
                        var asyncUpload = new RadAsyncUpload();
                        // A single file input matches CanAdd, which reads only the first uploaded
                        // file.
                        asyncUpload.MaxFileInputsCount = 1;
                        asyncUpload.ID = valueControlName;
                        phValue.Controls.Add(asyncUpload);
                        break;
                    case (short)InterfaceType.TextArea :
                        var txt = new TextBox();
                        txt.Width = Unit.Percentage(99);
                        txt.Rows = 3;
                        txt.ID = valueControlName;
                        txt.TextMode = TextBoxMode.MultiLine;
                        txt.Enabled = isLocked == false;
                        // A pick list of exactly one item fills the box with that value; with two
                        // or more items, text inputs ignore the list.
                        if (pickList.Count == 1)
                        {
                          txt.Text = pickList[0].Value.ToString();
                        }
                        phValue.Controls.Add(txt);
                        break;
                    case (short)InterfaceType.Secret :
                        var pwd = new TextBox();
                        pwd.Width = Unit.Percentage(99);
                        pwd.Height = Unit.Pixel(18);
                        pwd.ID = valueControlName;
                        pwd.TextMode = TextBoxMode.Password;
                        pwd.Enabled = isLocked == false;
                        if (pickList.Count == 1)
                        {
                          pwd.Text = pickList[0].Value.ToString();
                          // A password-mode TextBox does not render its Text, so the value
                          // attribute is set to put the single pick-list value into the page.
                          pwd.Attributes["value"] = pickList[0].Value.ToString();
                        }
                        phValue.Controls.Add(pwd);
                        break;
                    default : 
                        var textBox = new RadTextBox();
                        textBox.Width = Unit.Percentage(100);
                        textBox.ID = valueControlName;
                        textBox.Enabled = isLocked == false;
                        if (pickList.Count == 1)
                        {
                          textBox.Text = pickList[0].Value.ToString();
                        }
                        phValue.Controls.Add(textBox);
                        break;
                }
            }
        }

        protected void ibDescription_Command(object sender, CommandEventArgs e)
        {
            // The command argument carries the parameter ID; Single throws if no parameter has it.
            var param = dataContext.TaskParameters.Single(m => m.ParameterID == Convert.ToInt32(e.CommandArgument));
            var description = param.ParameterDescription;
            // A null or whitespace-only description shows "No description" in the tooltip instead
            // of blank text.
            if (description == null || description.Trim().Length == 0)
            {
                rttParameter.Text = "No description";
            }
            else
            {
                rttParameter.Text = description;
            }
        }     
        #endregion
    }
}
