/*
 * Hosts the submit task control and selects its master page menu item on load, matching on
 * NavigateUrl instead of text; First throws if no item has that URL.
 */
using System;
using System.Linq;
using Telerik.Web.UI;

namespace Automation.Interface.Pages.New
{
    public class SubmitTask : System.Web.UI.Page
    {
        protected global::Automation.Interface.UserControls.New.SubmitTask SubmitTask1;
        protected RadAjaxManagerProxy RadAjaxManagerProxy1;

        protected void Page_Load(object sender, EventArgs e)
        {
            RadMenu rmNavigate = (RadMenu)Page.Master.FindControl("rmNavigate");
            rmNavigate.Items.First(m => m.NavigateUrl == "pages/New/SubmitTask.aspx").Selected = true;
        }
    }
}
