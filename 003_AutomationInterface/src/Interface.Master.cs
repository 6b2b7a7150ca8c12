/*
 * Master page for the main pages. OnInit runs the access checks and keeps the resulting UserInfo.
 * Page_Load then uses it to show or hide menu items by role, to show the user name with a setup
 * link when the profile is incomplete, and to apply the configured skin and title.
 */
using Automation.Foundation.Data;
using System;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using Telerik.Web.UI;
using Automation.Foundation;
using Telerik.Web;
namespace Automation.Interface
{
	public partial class Interface : System.Web.UI.MasterPage
	{
		private UserInfo userInfo;
		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);
			// Running the checks during Init means unauthorised or unconfigured requests are
			// redirected before any Load handler runs. It also ensures userInfo is set before
			// Page_Load reads it.
			userInfo = AccessException.Check();
		}

		protected void Page_Load(object sender, EventArgs e)
		{
			//  Set visiblity of admin menu (only if member of admin role)
			((RadMenu)FindControl("rmNavigate")).Items.First(m => m.Text == "Admin").Visible = userInfo.IsInRole(RoleID.Admin);

			//  Set visibility of tasks based on admin and developer
			((RadMenu)FindControl("rmNavigate")).Items.First(m => m.Text == "Tasks").Visible = userInfo.IsInRole(RoleID.Admin) || userInfo.IsInRole(RoleID.Developer);

			//  Set user name on header
			lblName.Text = UserInfo.AccountName;
			// Set when the first name, last name or email is missing, including for an admin
			// created automatically on first visit.
			if (userInfo.FillUserInfoFlag)
			{
				lblName.ForeColor = System.Drawing.Color.Red;
				hlFillUserInfo.Visible = true;
				hlFillUserInfo.Text = "finish up user setup";
				hlFillUserInfo.NavigateUrl = "/pages/admin/Users.aspx";
			}

			//  Set skin
			SettingsService lTmpSettingsService = new SettingsService();
			// Only skins embedded in the Telerik assembly are accepted. An unknown or mistyped
			// setting, for example "Foo", falls back to "Default".
			var lTmpSkins = SkinRegistrar.GetEmbeddedSkinNames(typeof(RadGrid));
			string lTmpSkin = lTmpSettingsService.GetSetting<string>(Foundation.Data.SettingStructure.Application.Column.DesignSkin, Foundation.Data.SettingStructure.Application.Default.DesignSkin);
			if (!lTmpSkins.Contains(lTmpSkin))
			{
				lTmpSkin = "Default";
			}
			RadSkinManager1.Skin = lTmpSkin;

			//  Set title
			lblTitle.Text = lTmpSettingsService.GetSetting<string>(Foundation.Data.SettingStructure.Application.Column.CustomTitle);

			//  Set title image
			ImageLogo.ImageUrl = "~/Design/handler/ShowTitleImage.ashx";
		}
	}
}
