/*
 * Edits the pick list of one task parameter, whose ID comes from the ParameterID query string
 * value. The list is kept as a List<ParameterItem> in the parameter's PickList setting through
 * SettingsService. The grid reads it in NeedDataSource, and the add, update, delete, drag-and-drop
 * and clear handlers each load the list, change it, pass it to SetParameters and rebind the grid.
 * SetParameters renumbers ListOrder from zero, saves or deletes the setting, and switches the
 * TaskParameter row's interface type between DropDown and TextBox according to the item count.
 * Cancel only asks the client page to close.
 */
using Automation.Foundation;
using static Automation.Foundation.Data.Lookups;
using Telerik.Web.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using Automation.Foundation.Data;
using System.Web.UI;

namespace Automation.Interface.UserControls.Develop
{
    public partial class ParameterPickList : System.Web.UI.UserControl
    {
        /// <summary>
        /// One data context per control instance, shared by Page_Load, btnAdd_Click, SetParameters
        /// and the other handlers, so a SubmitChanges call saves whatever TaskParameter changes
        /// that context is tracking.
        /// </summary>
        AutomationDataContext dataContext = new AutomationDataContext(ConnString.Automation);
        SettingsService settings = new SettingsService();

        /// <summary>
        /// ParameterID is read again from the query string on every access, so each handler in this
        /// control depends on the same ParameterID value being present in the URL.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            // A missing or non-numeric ParameterID reads as -1, and the request is ended before
            // any lookup runs with it.
            if (ParameterID == -1)
            {
                // no parameter ID, just end
                Response.End();
            }

            if (!IsPostBack)
            {
                // Single throws if no TaskParameter row has this ID, so an unknown but numeric ID
                // fails here on the first load.
                this.Page.Title = dataContext.TaskParameters.Single(m => m.ParameterID == ParameterID).ParameterName + " Pick List Items";
                Init();
            }
        }

        private void Init()
        {
            // Binding the grid raises NeedDataSource, which loads the items.
            this.rgPickListItems.DataBind();
        }

        protected void btnCancel_Click(object sender, EventArgs e)
        {
            string csname1 = "CloseOnSubmit";
            string cstext1 = "<script>CloseOnSubmit()</script>";
            // Emits a startup script that calls the client function CloseOnSubmit on the page when
            // it loads. Nothing is saved here.
            ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), csname1, cstext1, false);
        }

        protected void rgPickListItems_NeedDataSource(object sender, GridNeedDataSourceEventArgs e)
        {
            // When the PickList setting is absent, the grid gets an empty list and shows no rows.
            if (settings.Exists(Automation.Foundation.Data.SettingSet.Parameter, ParameterID, SettingStructure.Parameter.Column.PickList))
            {
                // Rows are shown in ListOrder order. The row index that RowDrop reads therefore
                // matches the zero-based ListOrder that SetParameters writes.
                this.rgPickListItems.DataSource = settings.GetSetting<List<ParameterItem>>(Automation.Foundation.Data.SettingSet.Parameter, ParameterID, SettingStructure.Parameter.Column.PickList).OrderBy(m => m.ListOrder).ToList();
            }
            else
            {
                this.rgPickListItems.DataSource = new List<ParameterItem>();
            }
        }

        protected void rgPickListItems_ItemDataBound(object sender, GridItemEventArgs e)
        {
            if (e.Item is GridDataItem)
            {
                GridDataItem mainDataItem = e.Item as GridDataItem;

                // The cell text of the Value column becomes the item name shown in the delete
                // prompt.
                string columnValue = mainDataItem["Value"].Text;

                // define a reference variable to the Delete LinkButton:
                System.Web.UI.WebControls.LinkButton removeButton = mainDataItem.FindControl("lbDelete") as System.Web.UI.WebControls.LinkButton;
                // JavaScriptStringEncode escapes quotes in the value so they cannot end the script
                // string. When the user declines, confirm returns false and the click does not
                // post back.
                removeButton.Attributes["onclick"] = "return confirm('Are you sure you want to remove " + System.Web.HttpUtility.JavaScriptStringEncode(columnValue) + " pick list item?')";
            }
        }

        protected void lbDelete_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
        {
            // Evalutes the value of CommandName property. "Delete" is activated when onCommand event fires.
            if (e.CommandName == "Delete")
            {
                // Every item whose Name equals the command argument is removed, so duplicates by
                // Name all go at once.
                string pickListItemValueToDelete = e.CommandArgument.ToString();
                List<ParameterItem> items = settings.GetSetting<List<ParameterItem>>(Automation.Foundation.Data.SettingSet.Parameter, ParameterID, SettingStructure.Parameter.Column.PickList);
                items.RemoveAll(m => m.Name == pickListItemValueToDelete);
                // Removing an item can drop the count to one or zero, and SetParameters then
                // changes the interface type or deletes the setting.
                SetParameters(items);
                rgPickListItems.Rebind();
            }
        }

        /// <summary>
        /// Every change to the list is saved here. Items are renumbered 0, 1, 2… in their current
        /// ListOrder order; for example, orders 10, 15, 20 become 0, 1, 2. OrderBy is stable, so
        /// equal orders keep their list order.
        /// </summary>
        private void SetParameters(List<ParameterItem> parameters)
        {
            int i = 0;
            foreach (ParameterItem p in parameters.OrderBy(m => m.ListOrder))
            {
                p.ListOrder = i++;
            }
            if (parameters.Count > 0)
            {
                settings.SetSetting(Automation.Foundation.Data.SettingSet.Parameter, ParameterID, SettingStructure.Parameter.Column.PickList, parameters);
            }
            else
            {
                // With no items left, both the PickList and ParameterType columns are removed from
                // the parameter's settings.
                settings.DeleteSettingColumn(Automation.Foundation.Data.SettingSet.Parameter, ParameterID, SettingStructure.Parameter.Column.PickList);
                settings.DeleteSettingColumn(Automation.Foundation.Data.SettingSet.Parameter, ParameterID, SettingStructure.Parameter.Column.ParameterType);
            }

            // Two or more items always force the DropDown interface type.
            if (parameters.Count > 1)
            {
                var myparameter = dataContext.TaskParameters.Single(m => m.ParameterID == ParameterID);
                myparameter.InterfaceTypeID = (short)InterfaceType.DropDown;
                dataContext.SubmitChanges();
            }

            // At one item or fewer the interface falls back to TextBox. This only happens when it
            // is currently DropDown, so any other interface type chosen elsewhere is kept.
            if (parameters.Count <= 1)
            {
                var myparameter = dataContext.TaskParameters.Single(m => m.ParameterID == ParameterID);
                if (myparameter.InterfaceTypeID == (short)InterfaceType.DropDown)
                {
                    myparameter.InterfaceTypeID = (short)InterfaceType.TextBox; // default
                    dataContext.SubmitChanges();
                }
            }
        }
        protected void btnAdd_Click(object sender, EventArgs e)
        {
            lblError.Text = string.Empty;

            // First duplicate check, using the trimmed text exactly as typed, before the value is
            // parsed.
            if (this.rgPickListItems.MasterTableView.FindItemByKeyValue("Value", this.rtbValue.Text.Trim()) != null)
            {
                this.lblError.Text = "Value must be unique";
                return;
            }

            // The parameter's data type decides how the text is parsed below.
            int DataTypeID = dataContext.TaskParameters.Single(m => m.ParameterID == ParameterID).DataTypeID;

            var value = this.rtbValue.Text.Trim();
            Object parsedValue = null;
            bool isParsed = false;

            // DateTime values are kept as plain strings without parsing. Any
            // type not listed leaves isParsed false and is rejected.
            switch (DataTypeID)
            {
                case (short)ParameterDataTypeID.Datetime:
                case (short)ParameterDataTypeID.String:
                    parsedValue = value.Trim().ToString();
                    isParsed = true;
                    break;
                case (short)ParameterDataTypeID.Int:
                    int intvalue;
                    // TryParse leaves intvalue at 0 on failure. That 0 is never used, because
                    // isParsed is false and the method returns.
                    isParsed = Int32.TryParse(value.ToString(), out intvalue);
                    parsedValue = intvalue;
                    break;
                case (short)ParameterDataTypeID.Double:
                    Double doublevalue;
                    isParsed = Double.TryParse(value.ToString(), out doublevalue);
                    parsedValue = doublevalue;
                    break;
                case (short)ParameterDataTypeID.Long:
                    Int64 longvalue;
                    isParsed = Int64.TryParse(value.ToString(), out longvalue);
                    parsedValue = longvalue;
                    break;
                case (short)ParameterDataTypeID.Byte:
                    byte bytevalue;
                    isParsed = byte.TryParse(value.ToString(), out bytevalue);
                    parsedValue = bytevalue;
                    break;
                case (short)ParameterDataTypeID.Short:
                    short shortvalue;
                    isParsed = short.TryParse(value.ToString(), out shortvalue);
                    parsedValue = shortvalue;
                    break;
            }

            if (!isParsed)
            {
                // The error names the expected type using the DataTypeName from the lookup table.
                this.lblError.Text = "Value must be a " + Automation.Foundation.Data.Lookups.ParameterDataTypes.Single(m => m.DataTypeID == DataTypeID).DataTypeName + " data type";
                return;
            }
            else
            {
                // The lookup is repeated with the parsed object rather than the typed text; for
                // example, "007" for an Int parameter is looked up here as 7.
                if (this.rgPickListItems.MasterTableView.FindItemByKeyValue("Value", parsedValue) != null)
                {
                    this.lblError.Text = "Value must be unique";
                    return;
                }
            }

            // An empty list is passed as the fallback for the case where no PickList setting
            // exists yet.
            List<ParameterItem> items = settings.GetSetting<List<ParameterItem>>(Automation.Foundation.Data.SettingSet.Parameter, ParameterID, SettingStructure.Parameter.Column.PickList, new List<ParameterItem>());

            // Name keeps the trimmed text as typed, and Value holds the parsed object. ListOrder
            // places the item last; SetParameters then renumbers.
            items.Add(new ParameterItem() { Name = value, Value = parsedValue, ListOrder = items.Count });

            SetParameters(items);

            this.rgPickListItems.Rebind();
        }

        protected void rgPickListItems_RowDrop(object sender, GridDragDropEventArgs e)
        {
            if (e.DestDataItem != null)
            {
                // Stored orders are first normalized to 0…n-1, so they line up with the grid's row
                // indexes, which were bound in ListOrder order.
                List<ParameterItem> items = settings.GetSetting<List<ParameterItem>>(Automation.Foundation.Data.SettingSet.Parameter, ParameterID, SettingStructure.Parameter.Column.PickList, new List<ParameterItem>()).ToList();

                int i = 0;
                foreach (ParameterItem p in items.OrderBy(m => m.ListOrder))
                {
                    p.ListOrder = i++;
                }

                int dropIndex = e.DestDataItem.ItemIndex;
                int dragIndex = e.DraggedItems[0].ItemIndex;

                // Single throws if no item, or more than one item, has that order.
                ParameterItem dropList = items.Single(m => m.ListOrder == dropIndex);
                ParameterItem dragList = items.Single(m => m.ListOrder == dragIndex);

                if (dragList != null && dropList != null)
                {
                    foreach (ParameterItem item in items)
                    {
                        if (item == dragList)
                        {
                            // Other items are spread to (order+1)*10, and the dragged item lands 5
                            // below or above its target. For example, with A,B,C,D at 0–3,
                            // dropping D above B gives A=10, D=15, B=20, C=30, and SetParameters
                            // renumbers them to A,D,B,C = 0–3.
                            item.ListOrder = (short)(((dropIndex + 1) * 10) + ((e.DropPosition == GridItemDropPosition.Above) ? -5 : 5));
                        }
                        else
                        {
                            item.ListOrder = (short)((item.ListOrder + 1) * 10);
                        }
                    }

                    // The spaced orders are only temporary; SetParameters turns them back into
                    // consecutive indexes before saving.
                    SetParameters(items);

                    dataContext.SubmitChanges();
                    rgPickListItems.Rebind();

                }
            }
        }

        protected void rgPickListItems_UpdateCommand(object sender, GridCommandEventArgs e)
        {
            System.Collections.Hashtable newValues = new System.Collections.Hashtable();
            (e.Item as GridEditableItem).ExtractValues(newValues);

            // The old key value is used to find the item being edited in the stored list.
            object oldValue = (e.Item as GridEditableItem).GetDataKeyValue("Value");

            // The edit is applied only when a new value is present and no grid row already has it
            // as its key. Otherwise the handler does nothing.
            if (newValues["Value"] != null && this.rgPickListItems.MasterTableView.FindItemByKeyValue("Value", newValues["Value"]) == null)
            {
                List<ParameterItem> items = settings.GetSetting<List<ParameterItem>>(Automation.Foundation.Data.SettingSet.Parameter, ParameterID, SettingStructure.Parameter.Column.PickList);

                // Stored values and the old key are compared as strings, so an int 5 matches a key
                // of "5".
                ParameterItem itemEdit = items.FirstOrDefault(m => (m.Value).ToString() == (oldValue).ToString());

                if (itemEdit != null)
                {
                    itemEdit.Name = newValues["Value"].ToString().Trim();
                    // The edited value is parsed to the type the item is stored with, as an added
                    // item is parsed to the parameter's data type.
                    try { itemEdit.Value = Convert.ChangeType(newValues["Value"].ToString().Trim(), itemEdit.Value.GetType()); }
                    catch (Exception ex) when (ex is FormatException || ex is OverflowException)
                    {
                        // When the conversion fails, the error is shown and the list is left
                        // unsaved.
                        int DataTypeID = dataContext.TaskParameters.Single(m => m.ParameterID == ParameterID).DataTypeID;
                        this.lblError.Text = "Value must be a " + Automation.Foundation.Data.Lookups.ParameterDataTypes.Single(m => m.DataTypeID == DataTypeID).DataTypeName + " data type";
                        return;
                    }
                    SetParameters(items);
                    rgPickListItems.Rebind();
                }
            }
        }

        /// <summary>
        /// Returns the ParameterID query string value, or -1 when it is missing or not a valid int.
        /// </summary>
        private int ParameterID
        {
            get
            {
                if (Request.QueryString["ParameterID"] != null)
                {
                    // get parameter ID to edit
                    int pID;
                    if (int.TryParse(Request.QueryString["ParameterID"], out pID))
                    {
                        return pID;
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
        protected void lbClear_Click(object sender, EventArgs e)
        {
            if (settings.Exists(Automation.Foundation.Data.SettingSet.Parameter, ParameterID, SettingStructure.Parameter.Column.PickList))
            {
                // Clearing goes through SetParameters with an empty list, which deletes the
                // PickList and ParameterType columns and turns a DropDown parameter back into a
                // TextBox.
                List<ParameterItem> items = settings.GetSetting<List<ParameterItem>>(Automation.Foundation.Data.SettingSet.Parameter, ParameterID, SettingStructure.Parameter.Column.PickList);
                items.Clear();
                SetParameters(items);
                rgPickListItems.Rebind();
            }
        }
    }
}
