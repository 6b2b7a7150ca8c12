using System;
using System.Linq;
using Telerik.Web.UI;

namespace Automation.Interface.Pages.Admin
{
    /// <summary>
    /// Hosts the e-mail settings; highlights the "Admin" item in the master page's menu.
    /// </summary>
    public class ConfigEmail : System.Web.UI.Page
    {
        protected global::Automation.Interface.UserControls.Admin.ConfigEmail ConfigEmail1;

        protected void Page_Load(object sender, EventArgs e)
        {
            RadMenu rmNavigate = (RadMenu)Page.Master.FindControl("rmNavigate");
            // First throws if no menu item has this exact text.
            rmNavigate.Items.First(m => m.Text == "Admin").Selected = true;
        }
    }
}
