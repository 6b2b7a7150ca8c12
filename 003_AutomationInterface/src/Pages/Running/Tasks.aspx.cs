/*
 * Hosts the running tasks control and, on every load, marks the master page menu item whose text
 * is Running as selected; First throws if no item matches.
 */
using System;
using System.Linq;
using Telerik.Web.UI;

namespace Automation.Interface.Pages.Running
{
    public class Tasks : System.Web.UI.Page
    {
        protected global::Automation.Interface.UserControls.Running.Tasks Tasks1;
        protected RadAjaxManagerProxy RadAjaxManagerProxy1;

        protected void Page_Load(object sender, EventArgs e)
        {
            RadMenu rmNavigate = (RadMenu)Page.Master.FindControl("rmNavigate");
            rmNavigate.Items.First(m => m.Text == "Running").Selected = true;
        }
    }
}
