/*
 * Runs a fixed chain of access checks for the current request and sends the browser to a setup,
 * denied or error page when one fails. Check builds a UserInfo for the Windows account and tests,
 * in order, that the database exists, that an account name was found, that users exist, that this
 * user exists, that email is configured, and that the role fits the requested path.
 * Response.Redirect(string) ends the response, so once one check redirects, the later checks do
 * not run.
 */
using Automation.Foundation;
using System;
using System.Linq;
using System.Web;
using System.Data.Linq;
using Automation.Foundation.Data;

namespace Automation.Interface
{
	public class AccessException
	{
		#region Private fields
		private const string RedirectNoDbPage = "/pages/Setup/AddDbConnection.aspx";
		private const string RedirectAccessDenied = "/Pages/Setup/AccessDenied.aspx";
		private const string RedirectAddAdmin = "/Pages/Setup/AddAdmin.aspx";
		private const string RedirectConfigEmail = "/Pages/Admin/ConfigEmail.aspx";
		private const string ErrorMessagePage = "/Pages/Error/Message.aspx";
		private const string TaskRedirectPage = "/pages/Running/Tasks.aspx";
		#endregion

		#region Public methods
		public static void AccessDeniedRedirect(string message)
		{
			// Skips the redirect when the request is already for the denied page, so that page can
			// run these checks without redirecting to itself in a loop.
			if (!HttpContext.Current.Request.Path.Contains(RedirectAccessDenied))
			{
				HttpContext.Current.Response.Redirect(RedirectAccessDenied + "?errorMessage=" + HttpUtility.UrlEncode(message));
			}
		}

		public static void ErrorRedirect(string message)
		{
			// Same loop guard as above, here for the error message page.
			if (!HttpContext.Current.Request.Path.Contains(ErrorMessagePage))
			{
				HttpContext.Current.Response.Redirect(ErrorMessagePage + "?errorMessage=" + HttpUtility.UrlEncode(message));
			}
		}

		public static UserInfo Check()
		{
			UserInfo lTmpUserInfo = new UserInfo();
			Automation.Foundation.SettingsService lTmpSettingsService = new SettingsService();

			//  No database, ask to create one
			if (!lTmpUserInfo.DatabaseExists)
			{
				HttpContext.Current.Response.Redirect(RedirectNoDbPage);
			}

			// AccountName is set by the UserInfo constructor just above. It is empty when the
			// identity name does not split into exactly two parts on a backslash, as happens when
			// no Windows login reaches the site.
			if (UserInfo.AccountName == string.Empty)
			{
				AccessDeniedRedirect("Configure IIS security to use Windows authentication.");
			}

			//  First time, add an admin account
			if (lTmpUserInfo.NoUsers)
			{
				HttpContext.Current.Response.Redirect(RedirectAddAdmin);
			}

			//  User doesn't have an account, ask the admin to get access
			if (!lTmpUserInfo.UserExists)
			{
				AccessDeniedRedirect("Access is denied. User "  + UserInfo.AccountName +  " doesn't exist in the system. Please contact an admin.");
			}

			//  Check if email is setup, otherwise turn off email notifications
			if (!lTmpSettingsService.GetSetting<bool>(Foundation.Data.SettingStructure.Application.Column.NoEmailNotifications))
			{
				EmailSetting lTmpEmail = lTmpSettingsService.GetSetting<EmailSetting>(Foundation.Data.SettingStructure.Application.Column.EmailSettings);
				// Email counts as unconfigured if any of host, login, password, default To or
				// default From is null or only whitespace.
				if (lTmpEmail.Host == null || lTmpEmail.Host.Trim().Length == 0 || lTmpEmail.Login == null || lTmpEmail.Login.Trim().Length == 0 || lTmpEmail.Password == null || lTmpEmail.Password.Trim().Length == 0 ||
					lTmpSettingsService.GetSetting<string>(Foundation.Data.SettingStructure.Application.Column.EmailDefaultTo).Trim().Length == 0 ||
					lTmpSettingsService.GetSetting<string>(Foundation.Data.SettingStructure.Application.Column.EmailDefaultFrom).Trim().Length == 0)
				{
					// On the email configuration page the flag is left alone, so the admin can
					// finish the setup there.
					if (!HttpContext.Current.Request.Path.Contains(RedirectConfigEmail))
					{
						// Once stored as true, the whole email test is skipped on later requests.
						lTmpSettingsService.SetSetting(Foundation.Data.SettingStructure.Application.Column.NoEmailNotifications, true);
					}
				}
			}


			// ToLower makes the path match case-insensitive, so "/Pages/Admin/" is caught as well.
			if (!lTmpUserInfo.IsInRole(RoleID.Admin) && HttpContext.Current.Request.Path.ToLower().Contains("/pages/admin/"))
			{
				AccessDeniedRedirect("Access is denied for the current user role.");
			}

			// Develop pages accept either Developer or Admin.
			if (!lTmpUserInfo.IsInRole(RoleID.Developer) && !lTmpUserInfo.IsInRole(RoleID.Admin) && HttpContext.Current.Request.Path.ToLower().Contains("/pages/develop/"))
			{
				AccessDeniedRedirect("Access is denied for the current user role.");
			}

			// The returned UserInfo keeps its data context, which IsInRole uses on later calls.
			return lTmpUserInfo;
		}
		#endregion

		
	}
}
