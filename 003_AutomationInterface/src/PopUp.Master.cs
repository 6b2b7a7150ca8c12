/*
 * Master page for pop-up windows. It runs the same access checks as the main master and applies
 * the configured skin, falling back to "Default" when the stored name is not an embedded skin.
 */
using Automation.Foundation.Data;
using System;
using Telerik.Web;
using Telerik.Web.UI;
using Automation.Foundation;
using System.Linq;
using System.Web.UI;

namespace Automation.Interface
{
	public partial class PopUp : System.Web.UI.MasterPage
	{
		protected void Page_Load(object sender, EventArgs e)
		{
			// The returned UserInfo is not used; only the redirects matter here.
			AccessException.Check();
			//  Set skin
			SettingsService lTmpSettingsService = new SettingsService();
			var lTmpSkins = SkinRegistrar.GetEmbeddedSkinNames(typeof(RadGrid));
			string lTmpSkin = lTmpSettingsService.GetSetting<string>(Foundation.Data.SettingStructure.Application.Column.DesignSkin, Foundation.Data.SettingStructure.Application.Default.DesignSkin);
			if (!lTmpSkins.Contains(lTmpSkin))
			{
				lTmpSkin = "Default";
			}
			RadSkinManager1.Skin = lTmpSkin;
		}
	}
}
