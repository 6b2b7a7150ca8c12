/*
 * Lets an admin choose the application database, or lets anyone choose it while no database exists
 * yet. The choice is either a LocalDB file kept beside the site or SQL Server credentials. On
 * submit, a connection string is built and the database is prepared through Support, with an
 * optional copy of the current data. The settings are then saved through SettingsService, and if
 * the database has no users, the current Windows user is seeded as an admin. Page_Load and the
 * checkbox handler share TypeOfDbServerControlsEnabled, so the inputs and validators follow the
 * LocalDB checkbox on every request.
 */
using System;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.UI;
using Automation.Foundation;
using Automation.Foundation.Common;
using Automation.Foundation.Data;
using Automation.Interface.App;
using Telerik.Web.UI;

namespace Automation.Interface.UserControls.Setup
{
    public class AddDbConnection : UserControl
    {
        private const string RedirectPage = "/pages/Running/Tasks.aspx";

        protected RadScriptManager RadScriptManager1;
        protected System.Web.UI.WebControls.Image ImageSQLAzureScript;
        protected System.Web.UI.WebControls.Label lblError;
        protected System.Web.UI.UpdatePanel UpdatePanel1;
        protected System.Web.UI.WebControls.CheckBox cbUseLocalDB;
        protected RadTextBox tbxServerName;
        protected System.Web.UI.WebControls.Image ImageSQLServerScript;
        protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator1;
        protected RadTextBox tbxDatabaseName;
        protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator2;
        protected RadTextBox tbxLogin;
        protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator3;
        protected System.Web.UI.WebControls.TextBox tbxPassword;
        protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator4;
        protected System.Web.UI.WebControls.CheckBox cbTransferDb;
        protected System.Web.UI.WebControls.Image ImageSqlTransfer;
        protected System.Web.UI.WebControls.Button btnSubmit;
        protected RadToolTip rttSqlScript;
        protected RadToolTip rttSqlAzureScript;
        protected RadToolTip rttSqlTransfer;

        /// <summary>
        /// This shared instance loads the stored ConnectionData on first load and on submit, and
        /// saves the new settings.
        /// </summary>
        private SettingsService settingsService = new SettingsService();

        protected void Page_Load(object sender, EventArgs e)
        {
            UserInfo userInfo = new UserInfo();

            // If the connection to the database succeeded and the user don't have permission to visit the page for changing
            // the database connection (Admin only), on every request, a postback too.
            if (userInfo.DatabaseExists && !userInfo.IsInRole(RoleID.Admin))
            {
                // While no database exists, roles cannot be checked, so the page stays open to
                // every user for initial setup.
                AccessException.AccessDeniedRedirect("Access is denied for the current user role.");
            }

            if (!Page.IsPostBack)
            {
                ConnectionData connectionData = settingsService.Load<ConnectionData>();

                tbxServerName.Text = connectionData.Server;
                tbxDatabaseName.Text = connectionData.Database;
                tbxLogin.Text = connectionData.Login;
                // The password is stored protected; null means none was saved, so the box is left
                // empty.
                tbxPassword.Text = connectionData.Password == null ? string.Empty : Encryption.UnprotectString(connectionData.Password);
                cbUseLocalDB.Checked = connectionData.DbType == (byte)DbType.LocalDB;
                // Transfer is offered only when a current database exists to copy from.
                cbTransferDb.Enabled = userInfo.DatabaseExists;
            }

            // Runs on every request, postbacks included, so the required validators stay disabled
            // while LocalDB is checked and do not block a submit with empty SQL Server fields.
            TypeOfDbServerControlsEnabled();
        }

        protected void btnSubmit_Click(object sender, EventArgs e)
        {
            string connStr = string.Empty;
            string localDbPath = string.Empty;

            if (cbUseLocalDB.Checked)
            {
                // Builds the path from the directory two GetParent steps above the site root's
                // mapped path, followed by SettingsService.LocalDBFolder and LocalDBName.
                localDbPath = Path.Combine(
                    Directory.GetParent(Directory.GetParent(MapPath("~")).FullName).FullName,
                    SettingsService.LocalDBFolder, SettingsService.LocalDBName);
                connStr = string.Format(AppConnection.LocalDBMask, localDbPath);
            }
            else
            {
                connStr = String.Format(AppConnection.SqlServerMask, tbxServerName.Text, tbxDatabaseName.Text, 
                    tbxLogin.Text, tbxPassword.Text);
            }

            Support utility = new Support();
            // An empty string means success; any other text is the error message to show.
            string db_create_error = utility.SetupDatabase(connStr, cbTransferDb.Checked);

            // On failure nothing is saved and the user stays on the form with the message.
            if (db_create_error.Length > 0)
            {
                lblError.Text = db_create_error;
                return;
            }

            if (cbTransferDb.Checked)
            {
                // Loaded before Save below, so these are still the previous settings to compare
                // against.
                var dbConn = settingsService.Load<ConnectionData>();

                // Only perform a database transfer is the old and new databases on diff servers, diff catalogs, or diff connections (sa vs user).
                if (dbConn.Server.Trim() != tbxServerName.Text.Trim()
                    || dbConn.Database .Trim() != tbxDatabaseName.Text.Trim()
                    || dbConn.Login.Trim() != tbxLogin.Text.Trim())
                {
                    db_create_error = utility.TransferDatabase(ConnString.Automation, connStr);

                    if (db_create_error.Length > 0)
                    {
                        lblError.Text = db_create_error;
                        return;
                    }
                }
            }

            // The text box values are stored even for LocalDB; DbType and the file path are
            // overridden just below.
            var temp_connectionData = new ConnectionData
            {
                Server = tbxServerName.Text,
                Database = tbxDatabaseName.Text,
                Login = tbxLogin.Text,
                Password = Encryption.ProtectString(tbxPassword.Text),
                DbType = (byte)DbType.SqlServer
            };

            if (cbUseLocalDB.Checked)
            {
                temp_connectionData.DbType = (byte)DbType.LocalDB;
                temp_connectionData.LocalDBFilePath = localDbPath;
            }

            settingsService.Save(temp_connectionData);

            // If the database has no users, the current Windows user is seeded as an active admin
            // so someone can reach the admin-only pages.
            using (var dataContext = new AutomationDataContext(ConnString.Automation))
            {
                if(!dataContext.Users.Any())
                {
                    // Email notifications are switched off because the seeded user has an empty
                    // email.
                    new SettingsService().SetSetting(SettingStructure.Application.Column.NoEmailNotifications, true);
                    // Last() takes the segment after the final backslash, or the whole name if
                    // there is none: "CORP\jdoe" gives "jdoe", "jdoe" stays "jdoe".
                    string userName = HttpContext.Current.User.Identity.Name.Split('\\').Last();
                    var user = new User
                    {
                        UserName = userName,
                        FirstName = userName,
                        LastName = string.Empty,
                        Email = string.Empty,
                        Active = true
                    };
                    user.UserRoles.Add(new UserRole
                    {
                        RoleID = Lookups.Roles.Where(m => m.RoleName.ToLower().Contains("admin")).SingleOrDefault().RoleID,
                        UserID = user.UserID
                    });
                    dataContext.Users.InsertOnSubmit(user);
                    dataContext.SubmitChanges();
                }
            }

            Response.Redirect(RedirectPage);
        }

        protected void cbUseLocalDB_CheckedChanged(object sender, EventArgs e)
        {
            TypeOfDbServerControlsEnabled();
        }

        /// <summary>
        /// Toggles the four SQL Server inputs and their required validators together, so the fields
        /// and their validation are always enabled or disabled as a set.
        /// </summary>
        private void TypeOfDbServerControlsEnabled()
        {
            if (cbUseLocalDB.Checked)
            {
                tbxServerName.Enabled = false;
                tbxDatabaseName.Enabled = false;
                tbxLogin.Enabled = false;
                tbxPassword.Enabled = false;
                RequiredFieldValidator1.Enabled = false;
                RequiredFieldValidator2.Enabled = false;
                RequiredFieldValidator3.Enabled = false;
                RequiredFieldValidator4.Enabled = false;
            }
            else
            {
                tbxServerName.Enabled = true;
                tbxDatabaseName.Enabled = true;
                tbxLogin.Enabled = true;
                tbxPassword.Enabled = true;
                RequiredFieldValidator1.Enabled = true;
                RequiredFieldValidator2.Enabled = true;
                RequiredFieldValidator3.Enabled = true;
                RequiredFieldValidator4.Enabled = true;
            }
        }
    }
}
