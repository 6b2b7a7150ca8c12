/*
 * Serves as the first-run setup step that lets the signed-in Windows user register themselves when
 * the database exists but holds no users. Page_Load checks in order: a database must exist, the
 * request must carry a Windows account name, and the user table must be empty; each failed check
 * leaves through a redirect. Only after all three pass does the form get filled, and the click
 * handler then inserts the user with the chosen role.
 */
using System;
using Automation.Foundation.Data;
using Automation.Interface.App;
using Telerik.Web.UI;

namespace Automation.Interface.UserControls.Setup
{
    public class AddAdmin : System.Web.UI.UserControl
    {
        private const string RedirectPage = "/pages/Running/Tasks.aspx";
        private const string RedirectNoDbPage = "/pages/Setup/AddDbConnection.aspx";

        protected RadScriptManager RadScriptManager1;
        protected RadTextBox tbxUserName;
        protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator1;
        protected RadTextBox tbxFirstName;
        protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator2;
        protected RadTextBox tbxLastName;
        protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator3;
        protected RadTextBox tbxEmail;
        protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator4;
        protected System.Web.UI.WebControls.RegularExpressionValidator RegularExpressionValidator3;
        protected RadComboBox rcbRole;
        protected System.Web.UI.WebControls.Button btnAddUser;

        protected void Page_Load(object sender, EventArgs e)
        {
            UserInfo userInfo = new UserInfo();

            // Response.Redirect(string) ends the response, so the checks after it do not run once
            // one redirect fires.
            if (!userInfo.DatabaseExists)
            {
                Response.Redirect(RedirectNoDbPage);
            }

            if (UserInfo.AccountName == string.Empty)
            {
                AccessException.AccessDeniedRedirect(
                    "Configure IIS security to use Windows authentication.");
            }

            if (!userInfo.NoUsers)
            {
                Response.Redirect(RedirectPage);
            }

            if (!Page.IsPostBack)
            {
                tbxUserName.Text = Context.User.Identity.Name.Split('\\')[1];
                rcbRole.DataSource = Lookups.Roles;
                rcbRole.DataBind();
                // Preselects the role whose display text is exactly "Admin".
                rcbRole.Items.FindItemByText("Admin").Selected = true;
            }
        }

        protected void btnAddUser_Click(object sender, EventArgs e)
        {
            using (var dataContext = new AutomationDataContext(ConnString.Automation))
            {
                var user = new User
                {
                    UserName = tbxUserName.Text.Trim(),
                    FirstName = tbxFirstName.Text.Trim(),
                    LastName = tbxLastName.Text.Trim(),
                    Email = tbxEmail.Text.Trim()
                };
                // The role row is added to the user's UserRoles collection, so the single
                // SubmitChanges below inserts both records together.
                user.UserRoles.Add(new UserRole
                {
                    RoleID = Convert.ToInt32(rcbRole.SelectedValue),
                    UserID = user.UserID
                });
                user.Active = true;
                dataContext.Users.InsertOnSubmit(user);
                dataContext.SubmitChanges();

                Response.Redirect(RedirectPage);
            }
        }
    }
}
