/*
 * Manages the users attached to one schedule task, which is picked by the schedule_task_id query
 * string, and for each of them whether they may run it and which notifications they get. The
 * attached users are stored as one list setting on the task and accessed through SettingsService.
 * Every edit handler reads the whole list, changes it, and writes it back through SetParameters.
 * The grid is built in NeedDataSource by matching that list against the Users table for display
 * names. Page_Load ends the response for a missing or invalid id, and on first load sets the title
 * and fills the user combo box.
 */
#region Using Directives

using Automation.Foundation;
using Automation.Foundation.Data;

using Telerik.Web.UI;

using System;
using System.Collections.Generic;
using System.Data.Linq;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

#endregion Using Directives

namespace Automation.Interface.UserControls.New
{
    public class ScheduleUsers : System.Web.UI.UserControl
    {
        protected RadScriptManager RadScriptManager1;
        protected RadComboBox rcbUsers;
        protected Button btnAddUser;
        protected Label lblError;
        protected RadGrid rgUsers;
        protected Button btnCancel;
        protected RadAjaxManager RadAjaxManager1;

        /// <summary>
        /// Created once per control instance and used for the task name and all user lookups.
        /// </summary>
        private readonly AutomationDataContext dataContext;
        private readonly SettingsService settings;
        /// <summary>
        /// Parsed again on every access; returns -1 both when the key is absent and when it is not
        /// an integer, e.g. "12" gives 12 while "abc" or no key gives -1.
        /// </summary>
        private int ScheduleTaskID
        {
            get
            {
                if (Request.QueryString["schedule_task_id"] != null)
                {
                    int res;
                    if (Int32.TryParse(Request.QueryString["schedule_task_id"], out res))
                    {
                        return res;
                    }
                    return -1;
                }
                return -1;
            }
        }

        public ScheduleUsers()
            : base()
        {
            dataContext = new AutomationDataContext(ConnString.Automation);
            settings = new SettingsService();
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            // Stops all further processing, so no handler ever runs with the -1 id.
            if (ScheduleTaskID == -1)
            {
                Response.End();
            }
            if (!IsPostBack)
            {
                // Single requires exactly one task with this id and throws otherwise.
                Page.Title
                    = dataContext.ScheduleTasks.Single(
                            m => m.ScheduleTaskID == ScheduleTaskID).ScheduleTaskName + " Users";
                Init();
            }
        }


        private void Init()
        {
            // Item text falls back to UserName when FirstName is null, e.g. FirstName null,
            // UserName "u7", LastName "Ng" gives "u7 Ng (u7)"; the list is sorted by that text.
            rcbUsers.DataSource = dataContext.Users.Select(m =>
                                            new {
                                                m.UserID,
                                                name = (m.FirstName ?? m.UserName) + " " + m.LastName + " (" + m.UserName + ")",
                                                m.UserName
                                            }
                                        ).OrderBy(m => m.name);
            rcbUsers.DataBind();
        }

        protected void btnCancel_Click(object sender, EventArgs e)
        {
            // Runs the client-side CloseOnSubmit function once the response reaches the browser.
            string script = @"<script>CloseOnSubmit()</script>";
            ScriptManager.RegisterStartupScript(Page, Page.GetType(), "CloseOnSubmit", script, false);
        }
        protected void rgUsers_NeedDataSource(object sender, GridNeedDataSourceEventArgs e)
        {
            List<ScheduleUser> usersList = new List<ScheduleUser>();
            // With no stored setting the grid is bound to an empty list.
            if (settings.Exists(SettingSet.ScheduleTask, ScheduleTaskID, SettingStructure.ScheduleTask.Column.Users))
            {
                List<ScheduleTaskUser> users = settings.GetSetting<List<ScheduleTaskUser>>(SettingSet.ScheduleTask,
                                                        ScheduleTaskID, SettingStructure.ScheduleTask.Column.Users, new List<ScheduleTaskUser>()).ToList();
                // All users are loaded once and matched in memory per entry; ids with no matching
                // user are skipped, so they do not show in the grid but stay in the stored list.
                List<User> allUsers = dataContext.Users.ToList();
                foreach (ScheduleTaskUser user in users)
                {
                    var us = allUsers.Where(m => m.UserID == user.UserID).Select(m => new
                    {
                        Name = (m.FirstName ?? m.UserName) + " " + m.LastName
                    }).FirstOrDefault();
                    if (us != null)
                    {
                        usersList.Add(new ScheduleUser
                        {
                            UserID = user.UserID,
                            Name = us.Name,
                            CanRun = user.CanRun,
                            NotifyOnStart = user.NotifyOnStart,
                            NotifyOnFailure = user.NotifyOnFailure,
                            NotifyOnSuccess = user.NotifyOnSuccess
                        });
                    }
                }
            }
            rgUsers.DataSource = usersList;
        }
        protected void rgUsers_ItemDataBound(object sender, GridItemEventArgs e)
        {
            if (e.Item is GridDataItem)
            {
                GridDataItem item = (e.Item as GridDataItem);
                // The name is JavaScript-encoded so that quotes in it cannot break the confirm
                // string.
                var name = item["Name"].Text;
                LinkButton btnDelete = (item.FindControl("lbDelete") as LinkButton);
                btnDelete.Attributes["onclick"] = "return confirm('Are you sure you want to remove " + HttpUtility.JavaScriptStringEncode(name) + " task user?')";
            }
        }
        protected void lbDelete_Command(object sender, CommandEventArgs e)
        {
            if (e.CommandName == "Delete")
            {
                // CommandArgument carries the user id; a non-numeric value makes Convert.ToInt32
                // throw.
                int UserID = Convert.ToInt32(e.CommandArgument);
                // No default list is passed here, unlike in btnAddUser_Click.
                List<ScheduleTaskUser> users = settings.GetSetting<List<ScheduleTaskUser>>(SettingSet.ScheduleTask,
                                                        ScheduleTaskID, SettingStructure.ScheduleTask.Column.Users);
                // Removes every entry with this id, not just the first.
                users.RemoveAll(m => m.UserID == UserID);
                SetParameters(users);
                rgUsers.Rebind();
            }
        }

        /// <summary>
        /// Saves the list, or deletes the setting column when the list is empty. A task with no
        /// users therefore has no Users setting, and NeedDataSource then shows an empty grid.
        /// </summary>
        private void SetParameters(List<ScheduleTaskUser> users)
        {
            if (users.Count > 0)
            {
                settings.SetSetting(SettingSet.ScheduleTask, ScheduleTaskID, SettingStructure.ScheduleTask.Column.Users, users);
            }
            else
            {
                settings.DeleteSettingColumn(SettingSet.ScheduleTask, ScheduleTaskID, SettingStructure.ScheduleTask.Column.Users);
            }
        }

        protected void cbCanRun_CheckedChanged(object sender, EventArgs e)
        {
            CheckBox item = (CheckBox)sender;
            // The row index comes from the checkbox's grid row and is used to read UserID from the
            // grid's data keys, so UserID must be one of those keys.
            int gridItemInde = ((GridDataItem)item.NamingContainer).ItemIndex;
            int UserID = (int)rgUsers.MasterTableView.DataKeyValues[gridItemInde]["UserID"];
            List<ScheduleTaskUser> users = settings.GetSetting<List<ScheduleTaskUser>>(SettingSet.ScheduleTask,
                                                        ScheduleTaskID, SettingStructure.ScheduleTask.Column.Users);
            // SingleOrDefault throws if two entries share the id; btnAddUser_Click refuses
            // duplicates, which keeps this to one match. If no entry matches, the unchanged list
            // is still written back.
            ScheduleTaskUser user = users.SingleOrDefault(m => m.UserID == UserID);
            if (user != null)
            {
                user.CanRun = item.Checked;
            }
            SetParameters(users);
        }
        /// <summary>
        /// Same read, modify and save pattern as cbCanRun_CheckedChanged, applied to NotifyOnStart.
        /// </summary>
        protected void cbNotifyOnStart_CheckedChanged(object sender, EventArgs e)
        {
            CheckBox item = (CheckBox)sender;
            int gridItemInde = ((GridDataItem)item.NamingContainer).ItemIndex;
            int UserID = (int)rgUsers.MasterTableView.DataKeyValues[gridItemInde]["UserID"];
            List<ScheduleTaskUser> users = settings.GetSetting<List<ScheduleTaskUser>>(SettingSet.ScheduleTask,
                                                        ScheduleTaskID, SettingStructure.ScheduleTask.Column.Users);
            ScheduleTaskUser user = users.SingleOrDefault(m => m.UserID == UserID);
            if (user != null)
            {
                user.NotifyOnStart = item.Checked;
            }
            SetParameters(users);
        }
        /// <summary>
        /// Same pattern, applied to NotifyOnSuccess.
        /// </summary>
        protected void cbNotifyOnSuccess_CheckedChanged(object sender, EventArgs e)
        {
            CheckBox item = (CheckBox)sender;
            int gridItemInde = ((GridDataItem)item.NamingContainer).ItemIndex;
            int UserID = (int)rgUsers.MasterTableView.DataKeyValues[gridItemInde]["UserID"];
            List<ScheduleTaskUser> users = settings.GetSetting<List<ScheduleTaskUser>>(SettingSet.ScheduleTask,
                                                        ScheduleTaskID, SettingStructure.ScheduleTask.Column.Users);
            ScheduleTaskUser user = users.SingleOrDefault(m => m.UserID == UserID);
            if (user != null)
            {
                user.NotifyOnSuccess = item.Checked;
            }
            SetParameters(users);
        }
        /// <summary>
        /// Same pattern, applied to NotifyOnFailure.
        /// </summary>
        protected void cbNotifyOnFailure_CheckedChanged(object sender, EventArgs e)
        {
            CheckBox item = (CheckBox)sender;
            int gridItemInde = ((GridDataItem)item.NamingContainer).ItemIndex;
            int UserID = (int)rgUsers.MasterTableView.DataKeyValues[gridItemInde]["UserID"];
            List<ScheduleTaskUser> users = settings.GetSetting<List<ScheduleTaskUser>>(SettingSet.ScheduleTask,
                                                        ScheduleTaskID, SettingStructure.ScheduleTask.Column.Users);
            ScheduleTaskUser user = users.SingleOrDefault(m => m.UserID == UserID);
            if (user != null)
            {
                user.NotifyOnFailure = item.Checked;
            }
            SetParameters(users);
        }
        protected void btnAddUser_Click(object sender, EventArgs e)
        {
            // An empty or blank selection adds nothing.
            if (rcbUsers.SelectedValue.Trim().Length == 0)
            {
                return;
            }
            List<ScheduleTaskUser> users = settings.GetSetting<List<ScheduleTaskUser>>(SettingSet.ScheduleTask,
                                                        ScheduleTaskID, SettingStructure.ScheduleTask.Column.Users, new List<ScheduleTaskUser>());
            // The combo's selected value is taken to be the numeric UserID.
            int userID = Convert.ToInt32(rcbUsers.SelectedValue);
            // A user already in the list is ignored, keeping ids unique for the SingleOrDefault
            // lookups.
            if (users.Any(m => m.UserID == userID))
            {
                return;
            }
            // New users may run the task and are notified on failure and success, but not on
            // start.
            users.Add(new ScheduleTaskUser { UserID = userID, CanRun = true, NotifyOnStart = false, NotifyOnFailure = true, NotifyOnSuccess = true });
            SetParameters(users);
            // Rebind makes the grid raise NeedDataSource again, so the new row is read from the
            // saved setting.
            rgUsers.Rebind();
        }
    }
}
