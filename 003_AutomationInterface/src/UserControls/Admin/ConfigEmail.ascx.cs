/*
 * Lets an admin view, test and save the SMTP and e-mail notification settings, all read and
 * written through one settings service. The first load fills the form from stored values and shows
 * any error passed in the query string. Later postbacks put the stored password back into the box
 * when it comes back empty. The test button sends a message using the values typed on the form.
 * Submit checks the port and the required fields, then saves the connection settings, addresses,
 * subjects, task-log flag and footer, and gives the default-to address to an admin user with no
 * e-mail. The disable-notifications checkbox saves its own flag as soon as it changes.
 */
using Automation.Foundation;
using Automation.Foundation.Data;
using System;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

namespace Automation.Interface.UserControls.Admin
{
    public partial class ConfigEmail : System.Web.UI.UserControl
    {
        /// <summary>
        /// A new settings service is created with each control instance, so each request gets its
        /// own; every read and write on this control goes through it.
        /// </summary>
        SettingsService settings = new SettingsService();

        protected void Page_Load(object sender, EventArgs e)
        {
            // Stored values are loaded only on the first request, because loading them on a
            // postback would overwrite what the user just typed.
            if (!Page.IsPostBack)
            {
                // Red is the starting colour, since the only message shown on first load is the
                // error from the query string.
                lblMessage.ForeColor = System.Drawing.Color.Red;
                Fill();
                if(Request.QueryString["errorMessage"] != null)
                {
                    // Encoding stops markup in the query string from being rendered into the page
                    // as HTML.
                    lblMessage.Text = HttpUtility.HtmlEncode(Request.QueryString["errorMessage"].ToString());
                }
            }
            else if (rtbPassword.Text.Length == 0)
            {
                // The saved password is never written into the page, so a box left empty keeps it.
                EmailSetting email = settings.GetSetting<EmailSetting>(SettingStructure.Application.Column.EmailSettings);
                // A null stored password becomes an empty box, which the required-field checks in
                // both click handlers then reject.
                rtbPassword.Text = email.Password == null ? string.Empty : Foundation.Common.Encryption.Decrypt(email.Password);
            }
        }

        private void Fill()
        {
            EmailSetting email = settings.GetSetting<EmailSetting>(SettingStructure.Application.Column.EmailSettings);
            rtbHost.Text = email.Host;
            // A stored port of 0 means none was saved, so a new install shows 25.
            rntbPort.Value = email.Port == 0 ? 25 : email.Port;
            rtbLogin.Text = email.Login;
            cbEnableSsl.Checked = email.EnableSsl;
            rtbPassword.Text = email.Password == null ? string.Empty : Foundation.Common.Encryption.Decrypt(email.Password);
            rtbDefaultfromEmail.Text = settings.GetSetting<string>(SettingStructure.Application.Column.EmailDefaultFrom);
            rtbDefaultToEmail.Text = settings.GetSetting<string>(SettingStructure.Application.Column.EmailDefaultTo);
            rtbDefaultErrorEmail.Text = settings.GetSetting<string>(SettingStructure.Application.Column.EmailDefaultToError);
            cbDisableNotifications.Checked = settings.GetSetting<bool>(SettingStructure.Application.Column.NoEmailNotifications);

            // The subjects, the task-log flag and the footer pass a fallback from the defaults
            // table, so an unsaved value shows that text; the reads above pass none.
            rtbDefaultStartSubject.Text =  settings.GetSetting<string>(SettingStructure.Application.Column.EmailStartSubject, SettingStructure.Application.Default.EmailStartSubject);
            rtbDefaultSuccessSubject.Text = settings.GetSetting<string>(SettingStructure.Application.Column.EmailSuccessSubject, SettingStructure.Application.Default.EmailSuccessSubject);
            rtbDefaultFailureSubject.Text = settings.GetSetting<string>(SettingStructure.Application.Column.EmailFailureSubject, SettingStructure.Application.Default.EmailFailureSubject);
            cbNoTaskLog.Checked = settings.GetSetting<bool>(SettingStructure.Application.Column.NoTaskLog, SettingStructure.Application.Default.NoTaskLog);
            tbEmailFooter.Text = settings.GetSetting<string>(SettingStructure.Application.Column.EmailFooter, SettingStructure.Application.Default.EmailFooter);               

        }

        protected void btnSendTestEmail_Click(object sender, EventArgs e)
        {
            lblMessage.ForeColor = System.Drawing.Color.Green;
            // The test uses the values now on the form rather than the saved ones, so settings can
            // be tried before they are saved; the error address and subjects are not needed here.
            if (rtbHost.Text.Trim() == string.Empty || rtbLogin.Text.Trim() == string.Empty || rtbPassword.Text.Trim() == string.Empty ||
                rtbDefaultfromEmail.Text.Trim() == string.Empty || rtbDefaultToEmail.Text.Trim() == string.Empty)
            {
                lblMessage.Text = "Please fill required fields";
                return;
            }

            System.Net.Mail.MailMessage message = new System.Net.Mail.MailMessage(rtbDefaultfromEmail.Text, rtbDefaultToEmail.Text);

            message.Subject = "Test email from Task Automation System";
            message.IsBodyHtml = true;
            // The body holds only the server's local send time, which tells one test message from
            // another.
            message.Body = "Sent at: " + DateTime.Now.ToString();

            System.Net.Mail.SmtpClient smtp = new System.Net.Mail.SmtpClient();
           
            System.Net.NetworkCredential Credential = new System.Net.NetworkCredential();
            Credential.UserName = rtbLogin.Text.Trim();
            Credential.Password = rtbPassword.Text.Trim();

            smtp.Host = rtbHost.Text.Trim();
            smtp.EnableSsl = cbEnableSsl.Checked;
            // The numeric box holds a nullable double; an empty box converts to 0.
            smtp.Port = Convert.ToInt32(rntbPort.Value);
            smtp.Credentials = Credential;

            // The success text is set before sending, and the catch replaces it with the exception
            // message in red if Send throws.
            lblMessage.Text = "Test email was sent to default email address";

            try
            {
                smtp.Send(message);
            }
            catch (Exception ex)
            {
                lblMessage.Text = "Error: " + ex.Message;
                lblMessage.ForeColor = System.Drawing.Color.Red;
            }         
            // These come after the try/catch, so they run both after a successful send and after a
            // caught failure.
            message.Dispose();
            smtp.Dispose();
        }

        protected void btnSubmit_Click(object sender, EventArgs e)
        {
            lblMessage.ForeColor = System.Drawing.Color.Red;
            int port = 25;
            // The port must parse as a whole number; for example 587 passes, while 25.5 fails and
            // stops the save before anything is written.
            if (!int.TryParse(rntbPort.Value.ToString(), out port))
            {
                lblMessage.Text = "Please input correct port number";
                return;
            }

            // On top of the fields the test needs, saving also requires the three subjects; the
            // error address and the footer may be left empty.
            if (rtbHost.Text.Trim() == string.Empty || rtbLogin.Text.Trim() == string.Empty || rtbPassword.Text.Trim() == string.Empty || 
                rtbDefaultfromEmail.Text.Trim() == string.Empty || rtbDefaultToEmail.Text.Trim() == string.Empty || rtbDefaultStartSubject.Text.Trim() == string.Empty || 
                rtbDefaultSuccessSubject.Text.Trim() == string.Empty || rtbDefaultFailureSubject.Text.Trim() == string.Empty)
            {
                lblMessage.Text = "Please fill required fields";
                return;
            }

            // Each field of the stored connection setting is filled in from the form below.
            EmailSetting mail = default(EmailSetting);
            mail.Host = rtbHost.Text;
            mail.Port = port;
            mail.Login = rtbLogin.Text;
            mail.EnableSsl = cbEnableSsl.Checked;           
            // Only the password is encrypted by the page itself; the whole setting is saved with the
            // SMTP key type.
            mail.Password = Foundation.Common.Encryption.Encrypt(rtbPassword.Text, true);

            // Addresses use the SMTP key type, subjects use EmailSubject, and the task-log flag
            // and footer use General.
            settings.SetSetting(SettingStructure.Application.Column.EmailSettings, mail, SettingKeyType.SMTP);
            settings.SetSetting(SettingStructure.Application.Column.EmailDefaultFrom, rtbDefaultfromEmail.Text, SettingKeyType.SMTP);
            settings.SetSetting(SettingStructure.Application.Column.EmailDefaultTo, rtbDefaultToEmail.Text, SettingKeyType.SMTP);
            settings.SetSetting(SettingStructure.Application.Column.EmailDefaultToError, rtbDefaultErrorEmail.Text, SettingKeyType.SMTP);
            settings.SetSetting(SettingStructure.Application.Column.EmailStartSubject, rtbDefaultStartSubject.Text, SettingKeyType.EmailSubject);
            settings.SetSetting(SettingStructure.Application.Column.EmailSuccessSubject, rtbDefaultSuccessSubject.Text, SettingKeyType.EmailSubject);
            settings.SetSetting(SettingStructure.Application.Column.EmailFailureSubject, rtbDefaultFailureSubject.Text, SettingKeyType.EmailSubject);
            settings.SetSetting(SettingStructure.Application.Column.NoTaskLog, cbNoTaskLog.Checked, SettingKeyType.General);
            settings.SetSetting(SettingStructure.Application.Column.EmailFooter, tbEmailFooter.Text, SettingKeyType.General);

            // The settings writes above are already done before this database step starts.
            using (AutomationDataContext context = new AutomationDataContext(ConnString.Automation))
            {
                // Picks the one role whose lower-cased name contains "admin"; SingleOrDefault
                // throws if more than one role name matches.
                int adminRoleID = Lookups.Roles.SingleOrDefault(m => m.RoleName.ToLower().Contains("admin")).RoleID;
                // Only the first admin user whose e-mail is null or empty is chosen; admins that
                // already have an address are left unchanged.
                User admin = context.Users.FirstOrDefault(m => m.UserRoles.Any(n => n.RoleID == adminRoleID) && (m.Email == null || m.Email == string.Empty));
                if (admin != null)
                {
                    // No change is submitted when no admin user without an address exists.
                    admin.Email = rtbDefaultToEmail.Text;
                    context.SubmitChanges();
                }
            }

            // This is reached only if every write above completed without throwing.
            lblMessage.Text = "Email configuration info has been updated";
            lblMessage.ForeColor = System.Drawing.Color.Green;
        }

        protected void cbNotSendNotifications_CheckedChanged(object sender, EventArgs e)
        {
            // The flag is saved at once and separately from Submit, with no key type passed.
            settings.SetSetting(SettingStructure.Application.Column.NoEmailNotifications, cbDisableNotifications.Checked);
            if (cbDisableNotifications.Checked)
            {
                lblMessage.Text = "Email notifications are disabled";
                lblMessage.ForeColor = System.Drawing.Color.Green;
            }
            else
            {
                // Unchecking only clears the flag; nothing here checks that the configuration is
                // complete.
                lblMessage.Text = "You have to complete email configuration and save it or disable";
                lblMessage.ForeColor = System.Drawing.Color.Red;
            }
        }
    }
}
