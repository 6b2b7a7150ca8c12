/*
 * Lets a user manage which people are attached to one task, with the task picked by the task_id
 * query value. On first load it sets the page title from the task and fills a combo box with every
 * user. The grid lists the task's users through NeedDataSource. Add, delete and checkbox events
 * each write one TaskUser row at once and, where rows change, rebind the grid. All handlers share
 * the one data context created with the control.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Automation.Foundation.Data;

namespace Automation.Interface.UserControls.Develop
{
    public partial class TaskUsers : System.Web.UI.UserControl
    {
        /// <summary>
        /// One context per control instance, so every query and SubmitChanges in a request goes
        /// through the same change tracker.
        /// </summary>
        AutomationDataContext dataContext = new AutomationDataContext(ConnString.Automation);

        protected void Page_Load(object sender, EventArgs e)
        {
            // TaskID is -1 when task_id is missing or not an integer; the response is cut off
            // before any query can run against that value.
            if (this.TaskID == -1)
            { Response.End(); }

            if (!IsPostBack)
            {
                // Single throws if no task has this ID, so an unknown but well-formed task_id
                // fails here.
                this.Page.Title = dataContext.Tasks.Single(m => m.TaskID == this.TaskID).TaskName + " Users";
                Init();
            }
        }

        private void Init()
        {
            // A user with no first name shows as the bare user name; otherwise as e.g. "Ann Lee
            // (alee)" for FirstName Ann, LastName Lee, UserName alee. The list is sorted on that
            // display text.
            rcbUsers.DataSource = dataContext.Users
                .Select(m => new
                {
                    UserID = m.UserID,
                    name = m.FirstName == null ? m.UserName : (m.FirstName + " " + m.LastName) + " ("+m.UserName+")" ,
                    m.UserName
                })
                .OrderBy(m => m.name);
            rcbUsers.DataBind();
        }

        protected void btnCancel_Click(object sender, EventArgs e)
        {
            // Runs the client-side CloseOnSubmit function once the page loads after the postback.
            string strScript = "<script>CloseOnSubmit()</script>";
            ScriptManager.RegisterStartupScript(Page, this.Page.GetType(), "CloseOnSubmit", strScript, false);
        }

        protected void rgUsers_NeedDataSource(object sender, Telerik.Web.UI.GridNeedDataSourceEventArgs e)
        {
            // Builds names with the same rule as the combo box, so a grid row and its combo entry
            // read alike.
            rgUsers.DataSource = dataContext.TaskUsers.Where(m => m.TaskID == this.TaskID)
                .Select(m => new
                {
                    m.UserID,
                    Name = m.User.FirstName == null ? m.User.UserName : (m.User.FirstName + " " + m.User.LastName) + " (" + m.User.UserName + ")",
                    m.CanRun,
                    m.NotifyOnStart,
                    m.NotifyOnSuccess,
                    m.NotifyOnFailure
                });
        }

        protected void rgUsers_ItemDataBound(object sender, Telerik.Web.UI.GridItemEventArgs e)
        {
            // Header, footer and other grid items have no lbDelete, so only data rows are touched.
            if (e.Item is Telerik.Web.UI.GridDataItem)
            {
                Telerik.Web.UI.GridDataItem item = e.Item as Telerik.Web.UI.GridDataItem;
                string Name = item["Name"].Text;

                (item.FindControl("lbDelete") as LinkButton).Attributes["onclick"] = "return confirm('Are you sure you want to remove " + HttpUtility.JavaScriptStringEncode(Name) + " task user?')";
            }
        }

        protected void lbDelete_Command(object sender, CommandEventArgs e)
        {
            if (e.CommandName == "Delete")
            {
                // The command argument carries the user ID of the row being removed.
                int UserID = Convert.ToInt32(e.CommandArgument);

                // Single throws if the row was already removed, for example by a second delete of
                // the same row.
                dataContext.TaskUsers.DeleteOnSubmit(dataContext.TaskUsers.Single(m => m.TaskID == this.TaskID && m.UserID == UserID));
                dataContext.SubmitChanges();
                // Rebind raises NeedDataSource again, so the grid reflects the deletion.
                rgUsers.Rebind();
            }
        }

        protected void cbCanRun_CheckedChanged(object sender, EventArgs e)
        {
            CheckBox cb = (CheckBox)sender;
            // The checkbox sits inside a grid row, whose ItemIndex picks that row's entry in
            // DataKeyValues.
            Telerik.Web.UI.GridDataItem item = (Telerik.Web.UI.GridDataItem)cb.NamingContainer;

            int id = item.ItemIndex;
            int UserID = (int)rgUsers.MasterTableView.DataKeyValues[id]["UserID"];

            TaskUser user = dataContext.TaskUsers.Single(m => m.TaskID == this.TaskID && m.UserID == UserID);
            user.CanRun = cb.Checked;
            // Each toggle is saved right away; the grid is not rebound because the checkbox
            // already shows the new state.
            dataContext.SubmitChanges();
        }

        protected void cbNotifyOnStart_CheckedChanged(object sender, EventArgs e)
        {
            CheckBox cb = (CheckBox)sender;
            Telerik.Web.UI.GridDataItem item = (Telerik.Web.UI.GridDataItem)cb.NamingContainer;

            int id = item.ItemIndex;
            int UserID = (int)rgUsers.MasterTableView.DataKeyValues[id]["UserID"];

            TaskUser user = dataContext.TaskUsers.Single(m => m.TaskID == this.TaskID && m.UserID == UserID);
            user.NotifyOnStart = cb.Checked;
            dataContext.SubmitChanges();
        }

        protected void cbNotifyOnSuccess_CheckedChanged(object sender, EventArgs e)
        {
            CheckBox cb = (CheckBox)sender;
            Telerik.Web.UI.GridDataItem item = (Telerik.Web.UI.GridDataItem)cb.NamingContainer;

            int id = item.ItemIndex;
            int UserID = (int)rgUsers.MasterTableView.DataKeyValues[id]["UserID"];

            TaskUser user = dataContext.TaskUsers.Single(m => m.TaskID == this.TaskID && m.UserID == UserID);
            user.NotifyOnSuccess = cb.Checked;
            dataContext.SubmitChanges();
        }

        protected void cbNotifyOnFailure_CheckedChanged(object sender, EventArgs e)
        {
            CheckBox cb = (CheckBox)sender;
            Telerik.Web.UI.GridDataItem item = (Telerik.Web.UI.GridDataItem)cb.NamingContainer;

            int id = item.ItemIndex;
            int UserID = (int)rgUsers.MasterTableView.DataKeyValues[id]["UserID"];

            TaskUser user = dataContext.TaskUsers.Single(m => m.TaskID == this.TaskID && m.UserID == UserID);
            user.NotifyOnFailure = cb.Checked;
            dataContext.SubmitChanges();
        }

        protected void btnAddUser_Click(object sender, EventArgs e)
        {
            // No selection in the combo box means nothing to add.
            if (rcbUsers.SelectedValue.Trim().Length == 0)
            { return; }

            // A user already linked to this task is skipped without any message, so duplicates are
            // never inserted.
            if (dataContext.TaskUsers.Any(m => m.TaskID == this.TaskID && m.UserID == Convert.ToInt32(rcbUsers.SelectedValue)))
            { return; }

            TaskUser user = new TaskUser();
            user.UserID = Convert.ToInt32(rcbUsers.SelectedValue);
            // New links default to run rights plus success and failure notices, but no start
            // notice.
            user.CanRun = true;
            user.NotifyOnStart = false;
            user.NotifyOnSuccess = true;
            user.NotifyOnFailure = true;
            user.TaskID = this.TaskID;
            dataContext.TaskUsers.InsertOnSubmit(user);
            dataContext.SubmitChanges();
            rgUsers.Rebind();
        }

        #region Properties
        private int TaskID
        {
            get
            {
                // The query string is read and parsed again on every access; it is never cached.
                if (Request.QueryString["task_id"] != null)
                {
                    int result;
                    if (int.TryParse(Request.QueryString["task_id"], out result))
                    { return result; }
                    else
                    { return -1; }
                }
                else
                { return -1; }
            }
        }

        #endregion
    }
}
