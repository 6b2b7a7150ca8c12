/*
 * Backs an admin grid of users and their roles: the grid loads rows on demand, fills the role
 * combo in edit forms, and handles update, insert and delete commands. Each handler writes any
 * refusal into lblError and returns early, and on success rebinds the grid and clears the label.
 * Deleting a user also removes that user's setting set through SettingsService once the database
 * changes are submitted.
 */
using Automation.Foundation.Data;
using static Automation.Foundation.Data.Lookups;
using System;
using System.Collections;
using System.Linq;
using System.Drawing;
using System.Web;
using System.Web.UI.WebControls;
using Telerik.Web.UI;
using Automation.Foundation;
using Task = Automation.Foundation.Data.Task;

namespace Automation.Interface.UserControls.Admin
{
    public class Users : System.Web.UI.UserControl
    {
        protected Label lblError;
        protected RadGrid rgUsers;
        protected RadAjaxManager RadAjaxManager1;

        /// <summary>
        /// One context per control instance, shared by the grid query, delete, insert and the user
        /// field update; the role replacement uses its own context.
        /// </summary>
        AutomationDataContext dataContext = new AutomationDataContext(ConnString.Automation);
        /// <summary>
        /// Its UserID is compared with the target row to stop the current user from deleting,
        /// renaming or demoting themselves.
        /// </summary>
        UserInfo userInfo = new UserInfo();
        protected void Page_Load(object sender, EventArgs e)
        {

        }
        /// <summary>
        /// The inner query runs in the database and is materialised by ToList, then joined in
        /// memory with the Roles lookup to add each role's name. The join is inner, so a user whose
        /// RoleID has no match in Roles is left out, and only the first role of each user is
        /// listed.
        /// </summary>
        protected void rgUsers_NeedDataSource(object sender, GridNeedDataSourceEventArgs e)
        {
            rgUsers.DataSource = (from a in (from m in dataContext.Users
                                             select new
                                             {
                                                 m.UserID,
                                                 m.UserName,
                                                 m.FirstName,
                                                 m.LastName,
                                                 m.Email,
                                                 RoleID = m.UserRoles.First(a => a.UserID == m.UserID).RoleID
                                             }).ToList()
                                  join b in Roles on a.RoleID equals b.RoleID
                                  select new
                                  {
                                      a.UserID,
                                      a.UserName,
                                      a.FirstName,
                                      a.LastName,
                                      a.Email,
                                      a.RoleID,
                                      b.RoleName
                                  }).ToList();
        }
        /// <summary>
        /// The command argument carries the row's user ID; for example, if the current user has ID
        /// 5 and clicks delete on row 5, the label shows an error and nothing is deleted.
        /// </summary>
        protected void lbDelete_Command(object sender, CommandEventArgs e)
        {
            if (e.CommandName == "DeleteCommand")
            {
                int selectedUserID = Convert.ToInt32(e.CommandArgument);
                
                // if current user is the same as selected cannot proceed
                if (userInfo.UserID == selectedUserID)
                {
                    lblError.Text = "User cannot delete himself";
                    return;
                }

                // Single throws if no user has this ID. The role deletes, the cleared UserID on
                // the user's tasks and the user delete are all queued and go to the database in
                // the one SubmitChanges below.
                User userQ = dataContext.Users.Single(m => m.UserID == selectedUserID);

                // delete roles
                dataContext.UserRoles.DeleteAllOnSubmit(userQ.UserRoles);

                // update tasks and set user_id = null
                foreach (Task task in dataContext.Tasks.Where(m => m.UserID == userQ.UserID))
                {
                    task.UserID = null;
                }

                // delete user
                dataContext.Users.DeleteOnSubmit(userQ);

                dataContext.SubmitChanges();

                // delete user settings
                SettingsService service = new SettingsService();
                // Reached only after SubmitChanges succeeds, so a failed database delete leaves
                // the settings in place.
                service.DeleteSettingSet(SettingSet.User, selectedUserID);

                rgUsers.Rebind();
                lblError.Text = string.Empty;
            }
        }
        /// <summary>
        /// Runs per bound data row: incomplete rows turn red and the delete link gets a
        /// confirmation prompt naming the user.
        /// </summary>
        protected void rgUsers_ItemDataBound(object sender, GridItemEventArgs e)
        {
            if (e.Item is GridDataItem)
            {
                GridDataItem item = e.Item as GridDataItem;
                // The name is escaped with JavaScriptStringEncode before going into the confirm
                // script, so a quote in it cannot end the string literal; a false result from
                // confirm cancels the click.
                string userName = item["UserName"].Text;
                // An empty grid cell renders as "&nbsp;", so this flags rows missing a first name,
                // last name or email.
                if (item["FirstName"].Text == "&nbsp;" || item["LastName"].Text == "&nbsp;" || item["Email"].Text == "&nbsp;")
                {
                    e.Item.ForeColor = Color.Red;
                }
                (item.FindControl("lbDelete") as LinkButton).Attributes["onclick"] = "return confirm('Are you sure you want to delete " + HttpUtility.JavaScriptStringEncode(userName) + " user?')";
            }
        }
        /// <summary>
        /// Gives the role combo in edit forms the Roles lookup as data source; an insert form is
        /// also a GridEditFormItem, so both blocks run for it and set the same source.
        /// </summary>
        protected void rgUsers_ItemCreated(object sender, GridItemEventArgs e)
        {
            if (e.Item is GridEditFormItem)
            {
                GridEditFormItem editItem = e.Item as GridEditFormItem;
                RadComboBox combo = (RadComboBox)editItem.FindControl("rcbRole");

                if (combo != null)
                {
                    combo.DataSource = Roles;
                }
            }
            if (e.Item is GridEditFormInsertItem)
            {
                var editItem = e.Item as GridEditFormInsertItem;

                RadComboBox combo = (RadComboBox)editItem.FindControl("rcbRole");

                combo.DataSource = Roles;
            }
        }
        /// <summary>
        /// Two guards apply only when the row belongs to the current user: the user name must still
        /// equal UserInfo.AccountName, and an admin may only pick a role whose lower-cased text
        /// contains admin. For example, Administrator passes, while any role text without admin is
        /// refused.
        /// </summary>
        protected void rgUsers_UpdateCommand(object sender, GridCommandEventArgs e)
        {
            GridEditableItem editItem = e.Item as GridEditableItem;
            Hashtable oldValues = new Hashtable();
            editItem.ExtractValues(oldValues);
            int userID = (int)editItem.GetDataKeyValue("UserID");
            RadComboBox rcbRole = (RadComboBox)editItem.FindControl("rcbRole");
            RadTextBox tbxUserName = (RadTextBox)editItem.FindControl("tbxUserName");
            RadTextBox tbxFirstName = (RadTextBox)editItem.FindControl("tbxFirstName");
            RadTextBox tbxLastName = (RadTextBox)editItem.FindControl("tbxLastName");
            RadTextBox tbxEmail = (RadTextBox)editItem.FindControl("tbxEmail");

            // if current user is the same as selected and
            // if he tries to change user name cannot proceed
            if (userInfo.UserID == userID && UserInfo.AccountName != tbxUserName.Text.Trim())
            {
                lblError.Text = "User cannot change User Name for himself";
                return;
            }
            // if current user is the same as selected and
            // if he is Admin and 
            // he tries to change his role to a non-admin role cannot proceed
            if (userInfo.UserID == userID && userInfo.IsInRole(RoleID.Admin) && rcbRole.SelectedItem.Text.ToLower().Contains("admin")==false)
            {
                lblError.Text = "Admin user cannot change role for himself";
                return;
            }

            // If no user has this ID, Count is 0 and nothing is saved, yet the grid still rebinds
            // and the label is cleared.
            IQueryable<User> usersQ = dataContext.Users.Where(m => m.UserID == userID);
            if (usersQ.Count() == 1)
            {
                User user = usersQ.Single();
                user.UserName = tbxUserName.Text.Trim();
                user.FirstName = tbxFirstName.Text.Trim();
                user.LastName = tbxLastName.Text.Trim();
                user.Email = tbxEmail.Text.Trim();
                // Names and email are committed here, in a separate SubmitChanges from the role
                // change that follows.
                dataContext.SubmitChanges();
                // update role
                using (AutomationDataContext updateRoleObj = new AutomationDataContext(ConnString.Automation))
                {
                    // first delete roles
                    updateRoleObj.UserRoles.DeleteAllOnSubmit(updateRoleObj.UserRoles.Where(m => m.UserID == userID));
                    // add single role that is currently selected
                    UserRole roleObj = new UserRole();
                    // Together with the delete above, this leaves the user with exactly one role,
                    // the one selected in rcbRole.
                    roleObj.UserID = userID;
                    // Convert.ToInt32 throws on an empty or non-numeric SelectedValue.
                    roleObj.RoleID = Convert.ToInt32(rcbRole.SelectedValue);
                    updateRoleObj.UserRoles.InsertOnSubmit(roleObj);
                    updateRoleObj.SubmitChanges();
                }
            }
            rgUsers.Rebind();

            lblError.Text = string.Empty;
        }
        /// <summary>
        /// Duplicates are refused first: both sides are trimmed and first plus last names are
        /// compared concatenated, so Ann plus Lee and An plus nLee both give AnnLee and count as
        /// the same.
        /// </summary>
        protected void rgUsers_InsertCommand(object sender, GridCommandEventArgs e)
        {
            GridEditFormInsertItem editItem = e.Item as GridEditFormInsertItem;
            Hashtable newValues = new Hashtable();
            editItem.ExtractValues(newValues);
            RadComboBox rcbRole = (RadComboBox)editItem.FindControl("rcbRole");
            RadTextBox userName = (RadTextBox)editItem.FindControl("tbxUserName");
            RadTextBox firstName = (RadTextBox)editItem.FindControl("tbxFirstName");
            RadTextBox lastName = (RadTextBox)editItem.FindControl("tbxLastName");
            RadTextBox email = (RadTextBox)editItem.FindControl("tbxEmail");

            // cannot insert user where user name is duplicated or a combination of first name and last name
            if (dataContext.Users.FirstOrDefault(m => m.UserName.Trim() == userName.Text.Trim() || m.FirstName.Trim() + m.LastName.Trim() == firstName.Text.Trim() + lastName.Text.Trim()) != null)
            {
                lblError.Text = "User name or combination first name + last name already exists in the list";
                return;
            }

            User userObj = new User();
            userObj.UserName = userName.Text.Trim();
            userObj.FirstName = firstName.Text.Trim();
            userObj.LastName = lastName.Text.Trim();
            userObj.Email = email.Text.Trim();
            // New users start active; the role is attached through the UserRoles collection, so it
            // is submitted together with the user.
            userObj.Active = true;
            userObj.UserRoles.Add(new UserRole
            {
                RoleID = Convert.ToInt32(rcbRole.SelectedValue),
                UserID = userObj.UserID
            });
            dataContext.Users.InsertOnSubmit(userObj);
            dataContext.SubmitChanges();

            rgUsers.Rebind();
            lblError.Text = string.Empty;
        }
    }
}
