/*
 * Application-level handler. It mails an HTML error report for every unhandled error and then
 * sends the user to the error page. It also enables SQL Server Compact when the application
 * starts. The remaining event hooks are empty.
 */
using Automation.Foundation;
using System;
using System.Web;
using System.Web.Security;
using System.Web.SessionState;
using System.Data.Linq.SqlClient;
using System.Net.Mail;
using System.Data.Linq;
using System.Web.UI;
namespace Automation.Interface
{
	public class ApplicationEvents : HttpApplication
	{
		#region Public properties
		public string ErrorMsgSubject
		{
			// The subject comes from the application's settings file, not from the database
			// settings.
			get { return Properties.Settings.Default.ErrorMsgSubject; }
		}

		#endregion

		#region Events
		protected void Application_Error(object sender, EventArgs e)
		{
			try
			{
				ApplicationError lTmpAppError = new ApplicationError();
				SettingsService lTmpSettingsService = new SettingsService();
				// Uses the dedicated error address first. If that is blank, it falls back to the
				// general default recipient.
				string lTmpErrorEmail = lTmpSettingsService.GetSetting<string>(Foundation.Data.SettingStructure.Application.Column.EmailDefaultToError);
				if (lTmpErrorEmail.Trim().Length == 0)
				{
					lTmpErrorEmail = lTmpSettingsService.GetSetting<string>(Foundation.Data.SettingStructure.Application.Column.EmailDefaultTo);
				}

				Email.Send(lTmpErrorEmail, ErrorMsgSubject, lTmpAppError.Error);
			}
			catch(Exception lTmpE)
			{
				// Any failure while building or sending the mail is only written to the console,
				// so it never hides the original error.
				Console.Write(lTmpE);
			}
			// The error page is shown even when the error mail could not be made or sent.
			AccessException.ErrorRedirect("Automation Interface Error.");
		}

		protected void Application_Start(object sender, EventArgs e)
		{
			// Without this AppDomain flag, SQL Server Compact refuses to run inside an ASP.NET
			// host.
			AppDomain.CurrentDomain.SetData("SQLServerCompactEditionUnderWebHosting", true);
		}

		protected void Session_Start(object sender, EventArgs e)
		{
			
		}

		protected void Application_BeginRequest(object sender, EventArgs e)
		{

		}

		protected void Application_AuthenticateRequest(object sender, EventArgs e)
		{
			
		}


		protected void Session_End(object sender, EventArgs e)
		{

		}

		protected void Application_End(object sender, EventArgs e)
		{

		}
		#endregion
	}
}
