/*
 * Manages task categories and the grid of tasks. Detail, parameter, user, input, snippet and
 * upload pages open in the rwTasks window. The selected category is stored as a per-user setting
 * under PageCategoryUID and restored when the combo box is filled, so selecting, adding and
 * editing a category all write it. One data context created with the control serves every handler.
 * CategoryGroup switches between the category edit fields and the new/edit/delete links. AJAX
 * requests from the client arrive in manager_AjaxRequest, which either opens the parameter pick
 * list or closes windows and refreshes.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Telerik.Web.UI;
using Automation.Foundation;
using Automation.Foundation.Data;
using System.Data;
using Task = Automation.Foundation.Data.Task;

namespace Automation.Interface.UserControls.Develop
{
    public partial class Tasks : System.Web.UI.UserControl
    {
        /// <summary>
        /// Created with the control and used by every handler in the request.
        /// </summary>
        private AutomationDataContext dataContext = new AutomationDataContext(Automation.Foundation.Data.ConnString.Automation);
        private UserInfo userInfo = new UserInfo();
        private SettingsService settingsService = new SettingsService();
        /// <summary>
        /// Key of the user setting that remembers the last selected category.
        /// </summary>
        private const string PageCategoryUID = "TaskListCategoryID";

        protected void Page_Load(object sender, EventArgs e)
        {
            // The handler is attached on every load, postbacks included, so AJAX requests in this
            // request reach manager_AjaxRequest.
            RadAjaxManager manager = RadAjaxManager.GetCurrent(Page);
            manager.AjaxRequest += new RadAjaxControl.AjaxRequestDelegate(manager_AjaxRequest);

            if (!IsPostBack)
            {
                // FillCategories already hides the edit group, so the call below repeats that
                // state.
                FillCategories();

                CategoryGroup(false);
            }
        }

        private void FillCategories()
        {
            rcbCategory.DataSource = dataContext.TaskCategories.OrderBy(m => m.CategoryName);
            rcbCategory.DataBind();

            // A stored id is applied only if it is still listed, so the id of a deleted category
            // is ignored and the combo box keeps its default selection.
            int categoryID = settingsService.GetSetting<int>(SettingSet.User, userInfo.UserID, PageCategoryUID);
            if (categoryID > 0 && rcbCategory.Items.Any(m => m.Value == categoryID.ToString()))
            {
                rcbCategory.SelectedValue = categoryID.ToString();
            }

            CategoryGroup(false);
        }

        protected void rcbCategory_SelectedIndexChanged(object sender, Telerik.Web.UI.RadComboBoxSelectedIndexChangedEventArgs e)
        {
            rtbCategoryName.Text = string.Empty;
            rtbCategoryDescription.Text = string.Empty;
            lblError.Text = string.Empty;
            // Convert.ToInt32 throws if the selected value is empty or not numeric.
            int categoryID = Convert.ToInt32(rcbCategory.SelectedValue);
            settingsService.SetSetting(SettingSet.User, userInfo.UserID, PageCategoryUID, categoryID);

            CategoryGroup(false);

            rgTasks.Rebind();
        }

        /// <summary>
        /// Passing true shows the name and description inputs with the Add and Cancel links and
        /// hides New, Edit and Delete; false reverses every one of these.
        /// </summary>
        private void CategoryGroup(bool visible)
        {
            lbAddCategory.Visible = visible;
            lbCancel.Visible = visible;
            lblCategoryDescription.Visible = visible;
            lblCategoryName.Visible = visible;
            rtbCategoryName.Visible = visible;
            rtbCategoryDescription.Visible = visible;
            lbNewCategory.Visible = !visible;
            lbEditCategory.Visible = !visible;
            lbDeleteCategory.Visible = !visible;
        }

        private void manager_AjaxRequest(object sender, Telerik.Web.UI.AjaxRequestEventArgs e)
        {
            // A numeric argument is taken as a parameter id, so "42" opens
            // ParameterPickList.aspx?ParameterID=42 in the pick list window.
            if (int.TryParse(e.Argument, out int parameterID))
            {
                rwPickList.NavigateUrl = "/pages/Develop/ParameterPickList.aspx?ParameterID=" + parameterID.ToString();
                rwPickList.VisibleOnPageLoad = true;
                rwPickList.Width = Unit.Pixel(900);
                rwPickList.Height = Unit.Pixel(700);

            }

            // "ConfirmTrue" closes both windows and refreshes the grid; "RefreshChild" closes only
            // the pick list and rebinds the task window; other non-numeric arguments do nothing.
            if (e.Argument == "ConfirmTrue")
            {
                rwPickList.VisibleOnPageLoad = false;
                rwTasks.VisibleOnPageLoad = false;
                rgTasks.Rebind();
            }

            if (e.Argument == "RefreshChild")
            {
                rwPickList.VisibleOnPageLoad = false;
                rwTasks.DataBind();
            }
        }

        /// <summary>
        /// Any other command name leaves taskID empty, so the page opens with an empty task_id.
        /// </summary>
        protected void ibOpenTaskDetails_Command(object sender, CommandEventArgs e)
        {
            string taskID = string.Empty;
            if (e.CommandName == "OpenDetails")
            {
                taskID = e.CommandArgument.ToString();
            }
            rwTasks.NavigateUrl = "/pages/develop/TaskDetails.aspx?task_id=" + taskID;
            rwTasks.VisibleOnPageLoad = true;
            rwTasks.Width = Unit.Pixel(900);
            rwTasks.Height = Unit.Pixel(700);
        }

        protected void rgTasks_ItemDataBound(object sender, GridItemEventArgs e)
        {
            if (e.Item is GridDataItem)
            {
                GridDataItem item = e.Item as GridDataItem;
                string taskName = item["TaskName"].Text;
                LinkButton lb = item.FindControl("lbDelete") as LinkButton;
                // JavaScriptStringEncode escapes quotes in the task name so it fits inside the
                // single-quoted confirm text; returning the confirm result lets Cancel stop the
                // postback.
                lb.Attributes["onclick"] = "return confirm('Are you sure you want to delete " + HttpUtility.JavaScriptStringEncode(taskName) + " task?')";
            }
        }

        protected void lbDelete_Command(object sender, CommandEventArgs e)
        {
            if (e.CommandName == "Delete")
            {
                rwTasks.VisibleOnPageLoad = false;

                int taskID = Convert.ToInt32(e.CommandArgument);

                // Single throws if no task has this id.
                Task x = dataContext.Tasks.Single(m => m.TaskID == taskID);

                // Parameter setting sets are removed while x.TaskParameters can still be read,
                // before the task is deleted.
                foreach (TaskParameter c in x.TaskParameters)
                {
                    settingsService.DeleteSettingSet(SettingSet.Parameter, c.ParameterID);
                }

                // ToList loads the schedule tasks first. Only the LinkedSchedules column of each
                // schedule task's settings is removed, not the whole set.
                foreach (ScheduleTask c in dataContext.ScheduleTasks.Where(m => m.TaskID == taskID).ToList())
                {
                    settingsService.DeleteSettingColumn(SettingSet.ScheduleTask, c.ScheduleTaskID, SettingStructure.ScheduleTask.Column.LinkedSchedules);
                }

                dataContext.Tasks.DeleteOnSubmit(x);
                dataContext.SubmitChanges();
                // The task's own setting set is removed only after SubmitChanges succeeds, so a
                // failed delete keeps it.
                settingsService.DeleteSettingSet(SettingSet.Task, taskID);

                rgTasks.Rebind();
            }
        }

        protected void btnAdd_Click(object sender, EventArgs e)
        {
            // Adding needs a numeric category id; without one no window opens.
            if (int.TryParse(rcbCategory.SelectedValue, out int categoryID))
            {
                rwTasks.NavigateUrl = "/pages/develop/TaskDetails.aspx?CategoryID=" + categoryID.ToString();
                rwTasks.VisibleOnPageLoad = true;
                rwTasks.Width = Unit.Pixel(900);
                rwTasks.Height = Unit.Pixel(620);
            }
        }

        /// <summary>
        /// Deletion is refused while any task still belongs to the selected category.
        /// </summary>
        protected void lbDeleteCategory_Click(object sender, EventArgs e)
        {
            // check if category is used
            if (dataContext.Tasks.Any(m => m.TaskCategory.CategoryID == Convert.ToInt32(rcbCategory.SelectedValue)))
            {
                lblError.Text = "Category with available tasks cannot be deleted";
            }
            else
            {
                dataContext.TaskCategories.DeleteOnSubmit(dataContext.TaskCategories
                                                      .Single(m => m.CategoryID == Convert.ToInt32(rcbCategory.SelectedValue)));
                dataContext.SubmitChanges();
                lblError.Text = string.Empty;
                // Refilling re-reads the saved category; because the deleted id is no longer
                // listed, that setting is ignored.
                FillCategories();
                rgTasks.Rebind();
            }
        }

        protected void lbAddCategory_Click(object sender, EventArgs e)
        {
            // A name made only of spaces counts as empty.
            if (rtbCategoryName.Text.Trim().Length == 0)
            {
                lblError.Text = "Please input new category name";
                return;
            }
            else if (lbAddCategory.Text == "Add")
            {
                // Add mode compares names after trimming both sides, so " Build " matches "Build".
                if (dataContext.TaskCategories.Any(m => m.CategoryName.Trim() == rtbCategoryName.Text.Trim()))
                {
                    lblError.Text = "The category name already exists";
                    return;
                }
                else
                {
                    dataContext.TaskCategories.InsertOnSubmit(new TaskCategory()
                    {
                        CategoryName = rtbCategoryName.Text.Trim(),
                        CategoryDescription = rtbCategoryDescription.Text.Trim()
                    });
                }
            }
            else
            {
                // Edit mode excludes the category being edited, so saving it under its own name is
                // allowed.
                if (dataContext.TaskCategories.Any(m => m.CategoryName.Trim() == rtbCategoryName.Text.Trim() &&
                                                      m.CategoryID != Convert.ToInt32(rcbCategory.SelectedValue)))
                {
                    lblError.Text = "The category name already exists";
                    return;
                }
                else
                {
                    TaskCategory category = dataContext.TaskCategories.Single(m => m.CategoryID == Convert.ToInt32(rcbCategory.SelectedValue));
                    category.CategoryName = rtbCategoryName.Text.Trim();
                    category.CategoryDescription = rtbCategoryDescription.Text.Trim();
                }
            }

            dataContext.SubmitChanges();
            lblError.Text = string.Empty;
            FillCategories();

            // After the refill, the new or renamed category is found by its trimmed name and
            // selected. That id is then saved as the user's category.
            rcbCategory.Items.FindItemByText(rtbCategoryName.Text.Trim()).Selected = true;
            int categoryID = Convert.ToInt32(rcbCategory.SelectedValue);
            settingsService.SetSetting(SettingSet.User, userInfo.UserID, PageCategoryUID, categoryID);
            rgTasks.Rebind();
            rtbCategoryName.Text = string.Empty;
            rtbCategoryDescription.Text = string.Empty;
            CategoryGroup(false);
        }

        protected void lbParams_Command(object sender, CommandEventArgs e)
        {
            string taskID = string.Empty;
            if (e.CommandName == "OpenParams")
            {
                taskID = e.CommandArgument.ToString();
            }
            rwTasks.NavigateUrl = "/pages/develop/TaskParams.aspx?task_id=" + taskID;
            rwTasks.VisibleOnPageLoad = true;
            rwTasks.Width = Unit.Pixel(900);
            rwTasks.Height = Unit.Pixel(700);
        }

        protected void lbUsers_Command(object sender, CommandEventArgs e)
        {
            string taskID = string.Empty;
            if (e.CommandName == "OpenUsers")
            {
                taskID = e.CommandArgument.ToString();
            }
            rwTasks.NavigateUrl = "/pages/develop/TaskUsers.aspx?task_id=" + taskID;
            rwTasks.VisibleOnPageLoad = true;
            rwTasks.Width = Unit.Pixel(900);
            rwTasks.Height = Unit.Pixel(700);
        }

        protected void lbNewCategory_Click(object sender, EventArgs e)
        {
            // The link text is the mode flag read by lbAddCategory_Click: "Add" inserts a
            // category, and any other text updates the selected one.
            lbAddCategory.Text = "Add";
            CategoryGroup(true);
        }

        protected void lbCancel_Click(object sender, EventArgs e)
        {
            rtbCategoryName.Text = string.Empty;
            rtbCategoryDescription.Text = string.Empty;
            lblError.Text = string.Empty;
            CategoryGroup(false);
        }

        protected void lbEditCategory_Click(object sender, EventArgs e)
        {
            // int.Parse below throws when nothing numeric is selected.
            rtbCategoryName.Text = rcbCategory.SelectedItem.Text;
            rtbCategoryDescription.Text = dataContext.TaskCategories.Single(m => m.CategoryID == int.Parse(rcbCategory.SelectedValue)).CategoryDescription;
            lbAddCategory.Text = "Save";
            CategoryGroup(true);
        }

        protected void ibCodeTemplate_Command(object sender, CommandEventArgs e)
        {
            string taskID = string.Empty;
            if (e.CommandName == "OpenSnippet")
            {
                taskID = e.CommandArgument.ToString();
            }
            rwTasks.NavigateUrl = "/pages/develop/ShowCodeSnippet.aspx?task_id=" + taskID;
            rwTasks.VisibleOnPageLoad = true;
            rwTasks.Width = Unit.Pixel(900);
            rwTasks.Height = Unit.Pixel(700);
        }

        protected void lbInput_Command(object sender, CommandEventArgs e)
        {
            string taskID = string.Empty;
            if (e.CommandName == "OpenInput")
            {
                taskID = e.CommandArgument.ToString();
            }
            rwTasks.NavigateUrl = "/pages/develop/TaskInput.aspx?task_id=" + taskID;
            rwTasks.VisibleOnPageLoad = true;
            rwTasks.Width = Unit.Pixel(900);
            rwTasks.Height = Unit.Pixel(700);
        }

        protected void lbUploadTask_Click(object sender, EventArgs e)
        {
            // The category name is URL-encoded so spaces or & survive the query string, where
            // UploadFiles reads it as category_name.
            rwTasks.NavigateUrl = "/pages/develop/UploadFiles.aspx?category_name=" + HttpUtility.UrlEncode(rcbCategory.SelectedItem.Text.Trim());
            rwTasks.VisibleOnPageLoad = true;
            rwTasks.Width = Unit.Pixel(500);
            rwTasks.Height = Unit.Pixel(700);
        }
    }
}
