/*
 * Loads the current Windows user's record and builds the flags that AccessException.Check reads:
 * database present, user exists, users exist, profile incomplete. When no admin exists yet, the
 * first account to visit is saved as an admin. The account name is stored per request in
 * HttpContext.Items, and in a static field when no request is active.
 */
using Automation.Foundation;
using System;
using System.Linq;
using System.Web;
using Automation.Foundation.Data;
namespace Automation.Interface
{
	public class UserInfo
	{
		#region Private fields
		private AutomationDataContext dataContext;
		/// <summary>
		/// A private object used as the Items key, so no other code can read or overwrite the value
		/// by accident.
		/// </summary>
		private static readonly object AccountNameKey = new object();
		/// <summary>
		/// One value shared by all threads. It is used only when HttpContext.Current is null.
		/// </summary>
		private static string accountNameOutsideRequest;
		#endregion

		#region Public properties
		public int UserID { get; set; }
		public string FullName { get; set; }
		public string UserName { get; set; }
		public static string AccountName
		{
			get
			{
				HttpContext lTmpContext = HttpContext.Current;
				if (lTmpContext == null)
				{
					return accountNameOutsideRequest;
				}
				return lTmpContext.Items[AccountNameKey] as string;
			}
			set
			{
				HttpContext lTmpContext = HttpContext.Current;
				if (lTmpContext == null)
				{
					accountNameOutsideRequest = value;
				}
				else
				{
					lTmpContext.Items[AccountNameKey] = value;
				}
			}
		}
		public string Email { get; set; }
		public bool UserExists { get; set; }
		public bool DatabaseExists { get; set; }
		public bool NoUsers { get; set; }
		public bool FillUserInfoFlag { get; set; }
		#endregion

		#region Static functions
		public static string GetUserName()
		{
			string[] lTmpName = HttpContext.Current.User.Identity.Name.Split('\\');
			if (lTmpName.Count() != 2)
			{
				AccountName = string.Empty;
			}
			else
			{
				AccountName = lTmpName[1];
			}
			return AccountName;
		}
		#endregion

		#region Constructors
		/// <summary>
		/// Also sets AccountName for the request as a side effect of GetUserName.
		/// </summary>
		public UserInfo() : this(GetUserName()) { }

		public UserInfo(string name)
		{
			dataContext = new AutomationDataContext();
			UserName = name;
			UserExists = false;
			DatabaseExists = false;
			// These defaults stand when the connection string is unset or the database is missing.
			NoUsers = true;

			//  If the connection string is not set or the database doesn't exist, we cannot do anything.
			if (ConnString.ConnenctionStringIsSet && dataContext.DatabaseExists())
			{
				DatabaseExists = true;

				//  Get the user with the specified name
				var lTmpUsers = dataContext.Users.Where(m => m.UserName == name);
				if (lTmpUsers.Any())
				{
					// Single throws if more than one user has this name.
					Foundation.Data.User lTmpUser = lTmpUsers.Single();

					//  Build the full name of the user
					FullName = lTmpUser.FirstName + " " + lTmpUser.LastName;
					Email = lTmpUser.Email;
					UserID = lTmpUser.UserID;
					UserExists = true;
					NoUsers = false;
					FillUserInfoFlag = lTmpUser.FirstName == null || lTmpUser.LastName == null || lTmpUser.Email == null || lTmpUser.Email.Trim().Length == 0;
				}
				else
				{
					//  Verify if any admin users are in the system
					if (dataContext.Users.Any(m => m.UserRoles.Any(n => n.RoleID == (int)RoleID.Admin)))
					{
						// Admins exist, so this account is unknown and must be added by an admin.
						UserExists = false;
						NoUsers = false;
					}
					else
					{
						// No admin exists yet, so the current account becomes the first admin. Its
						// empty email sets FillUserInfoFlag, which prompts the user to complete
						// the profile.
						Foundation.Data.User lTmpUser = new Foundation.Data.User();
						lTmpUser.UserName = name;
						lTmpUser.Email = string.Empty;
						lTmpUser.Active = true;
						lTmpUser.UserRoles.Add(new UserRole { RoleID = (int)RoleID.Admin });
						dataContext.Users.InsertOnSubmit(lTmpUser);
						dataContext.SubmitChanges();
						// SubmitChanges has filled in the database-generated UserID on the
						// inserted object.
						UserID = lTmpUser.UserID;
						UserExists = true;
						NoUsers = false;
						FillUserInfoFlag = true;
					}
				}
			}
		}

		public bool IsInRole(RoleID roleID)
		{
			if (UserExists)
			{
				// Queries the database on every call; nothing is cached.
				return dataContext.UserRoles.Any(m => m.RoleID == (int)roleID && m.UserID == this.UserID);
			}
			else
			{
				return false;
			}
		}
		#endregion
	}
}
